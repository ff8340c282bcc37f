// Stand-in for MvvmCross's Android presenter (MvxAndroidViewPresenter) and its activity attribute:
// finds the activity of a view model in the view assemblies, starts it with an Intent that carries a
// key to the request (the loaded view model), and finishes a view model's activity on Close.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    /// <summary>Marks an activity as the view of a view model (the one of its MvxActivity&lt;T&gt; base, or ViewModelType).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxActivityPresentationAttribute : Attribute
    {
        public Type ViewModelType { get; set; }
    }
}

namespace MvvmCross.Platforms.Android.Presenters
{
    using MvvmCross.Platforms.Android.Presenters.Attributes;

    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        /// <summary>Intent extra holding the key of the request the new activity takes its view model from.</summary>
        public const string RequestKeyExtra = "MvxLaunchData";

        static readonly Dictionary<string, MvxViewModelRequest> requests = new Dictionary<string, MvxViewModelRequest>();
        static int lastKey;

        readonly IEnumerable<Assembly> androidViewAssemblies;
        Dictionary<Type, Type> activityByViewModel;

        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
            this.androidViewAssemblies = androidViewAssemblies;
        }

        protected Activity CurrentActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            var intent = CreateIntentForRequest(request);
            var from = (Context)CurrentActivity ?? Application.Context;
            from.StartActivity(intent);
            return Task.FromResult(true);
        }

        /// <summary>Finishes the activity showing the view model.</summary>
        public virtual Task<bool> Close(IMvxViewModel viewModel)
        {
            var activity = MvxActivity.Live.LastOrDefault(a => ReferenceEquals(a.ViewModel, viewModel));
            activity?.Finish();
            return Task.FromResult(activity != null);
        }

        /// <summary>An Intent for the view model's activity with the request's key; NewTask as MvvmCross sets it.</summary>
        protected virtual Intent CreateIntentForRequest(MvxViewModelRequest request)
        {
            var activityType = FindActivityType(request.ViewModelType)
                ?? throw new KeyNotFoundException($"No activity shows {request.ViewModelType.FullName}");
            var intent = new Intent(Application.Context, activityType);
            string key;
            lock (requests)
            {
                key = (++lastKey).ToString();
                requests[key] = request;
            }
            intent.PutExtra(RequestKeyExtra, key);
            intent.AddFlags(ActivityFlags.NewTask);
            return intent;
        }

        /// <summary>Removes and returns the request stored under the key (null if none).</summary>
        public static MvxViewModelRequest TakeRequest(string key)
        {
            if (key == null)
                return null;
            lock (requests)
            {
                requests.Remove(key, out var request);
                return request;
            }
        }

        protected Type FindActivityType(Type viewModelType)
        {
            activityByViewModel ??= androidViewAssemblies
                .SelectMany(a => a.GetTypes())
                .Where(t => !t.IsAbstract && typeof(Activity).IsAssignableFrom(t))
                .Select(t => (Activity: t, ViewModel: t.GetCustomAttribute<MvxActivityPresentationAttribute>()?.ViewModelType ?? ViewModelOf(t)))
                .Where(p => p.ViewModel != null)
                .GroupBy(p => p.ViewModel)
                .ToDictionary(g => g.Key, g => g.First().Activity);
            for (var t = viewModelType; t != null; t = t.BaseType)
                if (activityByViewModel.TryGetValue(t, out var activity))
                    return activity;
            return null;
        }

        static Type ViewModelOf(Type activityType)
        {
            for (var t = activityType; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(MvxActivity<>))
                    return t.GetGenericArguments()[0];
            return null;
        }
    }
}
