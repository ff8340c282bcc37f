// Stand-in for MvvmCross's MvxNotifyPropertyChanged (MvvmCross.ViewModels): INotifyPropertyChanged
// with SetProperty and RaisePropertyChanged (a Task, raised on the main thread when one is known).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Base;

namespace MvvmCross.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
            => RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression u ? u.Operand : property.Body;
            var name = (body as MemberExpression)?.Member.Name
                       ?? throw new ArgumentException("Expected a property expression", nameof(property));
            return RaisePropertyChanged(name);
        }

        public virtual Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
            => MvxMainThread.RunAsync(() => PropertyChanged?.Invoke(this, changedArgs));

        /// <summary>Raises PropertyChanged with an empty name: every property may have changed.</summary>
        public Task RaiseAllPropertiesChanged() => RaisePropertyChanged(new PropertyChangedEventArgs(string.Empty));

        /// <summary>
        /// This stub has no PropertyChanging event. MvvmCross's SetProperty also raises
        /// PropertyChanging before storing the value.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }
}
