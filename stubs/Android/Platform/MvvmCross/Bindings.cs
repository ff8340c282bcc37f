// Stand-in for MvvmCross's Android layout bindings: BindingInflate (inflate a layout, then bind each
// view's local:MvxBind through the binding engine with the owner's view model as source) and the
// Android target properties the layouts bind: Click, Text (two-way on EditText), TextColor, Enabled,
// Visibility.
using System;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public static class MvxAndroidBindingContextHelpers
    {
        /// <summary>Inflates the layout (not attached to the parent) and binds its views to the owner's binding context.</summary>
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
        {
            var context = owner as Context ?? (owner as Views.Fragments.MvxFragment)?.Activity ?? Application.Context;
            var view = LayoutInflater.From(context).Inflate(resourceId, viewGroup, false);
            BindTree(owner.BindingContext, view);
            return view;
        }

        /// <summary>Applies the MvxBind attribute of the view and of every view under it.</summary>
        public static void BindTree(IMvxBindingContext context, View view)
        {
            if (view.XmlAttributes != null && view.XmlAttributes.TryGetValue("MvxBind", out var text) && !string.IsNullOrWhiteSpace(text))
                context.AddBindings(view, text);
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    BindTree(context, group.GetChildAt(i));
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding
{
    public static class MvxAndroidBindings
    {
        static bool registered;

        public static void Register()
        {
            if (registered)
                return;
            registered = true;
            MvxTargetBindingFactoryRegistry.Register(typeof(View), "Click", t => new ClickBinding((View)t));
            MvxTargetBindingFactoryRegistry.Register(typeof(View), "Enabled", t => new SetBinding<View, bool>((View)t, (v, on) => v.Enabled = on));
            MvxTargetBindingFactoryRegistry.Register(typeof(View), "Visibility", t => new SetBinding<View, object>((View)t, (v, value) =>
                v.Visibility = value is ViewStates state ? state : IsTrue(value) ? ViewStates.Visible : ViewStates.Gone));
            MvxTargetBindingFactoryRegistry.Register(typeof(TextView), "Text", t => new SetBinding<TextView, string>((TextView)t, (v, text) =>
            {
                if (v.Text != (text ?? ""))
                    v.Text = text;
            }));
            MvxTargetBindingFactoryRegistry.Register(typeof(EditText), "Text", t => new EditTextBinding((EditText)t));
            MvxTargetBindingFactoryRegistry.Register(typeof(TextView), "TextColor", t => new TextColorBinding((TextView)t));
        }

        static bool IsTrue(object value) => value is bool b ? b : value != null;
    }

    /// <summary>A one-way target property set by an action.</summary>
    public class SetBinding<TView, TValue> : MvxTargetBinding<TView, TValue> where TView : class
    {
        readonly Action<TView, TValue> set;

        public SetBinding(TView target, Action<TView, TValue> set) : base(target)
        {
            this.set = set;
        }

        protected override void SetValueImpl(TValue value) => set(Target, value);
    }

    /// <summary>Text of an EditText, two-way: what the person types goes back to the source.</summary>
    public class EditTextBinding : MvxTargetBinding<EditText, string>
    {
        public EditTextBinding(EditText target) : base(target)
        {
            target.TextChanged += OnTextChanged;
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        protected override void SetValueImpl(string value)
        {
            if (Target.Text != (value ?? ""))
                Target.Text = value;
        }

        void OnTextChanged(object sender, EventArgs e) => FireValueChanged(Target.Text);

        public override void Dispose() => Target.TextChanged -= OnTextChanged;
    }

    /// <summary>Text colour from a Color, an ARGB int or a colour string ("#RRGGBB").</summary>
    public class TextColorBinding : MvxTargetBinding<TextView, object>
    {
        public TextColorBinding(TextView target) : base(target) { }

        public override Type TargetValueType => typeof(Color);

        protected override void SetValueImpl(object value)
        {
            switch (value)
            {
                case Color color: Target.SetTextColor(color); break;
                case int argb: Target.SetTextColor(new Color(argb)); break;
                case string text when text.Length > 0: Target.SetTextColor(Color.ParseColor(text)); break;
            }
        }
    }

    /// <summary>Click runs the bound command when it can execute; Enabled follows its CanExecuteChanged.</summary>
    public class ClickBinding : MvxTargetBinding<View, ICommand>
    {
        ICommand command;

        public ClickBinding(View target) : base(target)
        {
            target.Click += OnClick;
        }

        protected override void SetValueImpl(ICommand value)
        {
            if (command != null)
                command.CanExecuteChanged -= OnCanExecuteChanged;
            command = value;
            if (command != null)
                command.CanExecuteChanged += OnCanExecuteChanged;
        }

        void OnClick(object sender, EventArgs e)
        {
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }

        void OnCanExecuteChanged(object sender, EventArgs e) => Target.Enabled = command?.CanExecute(null) ?? true;

        public override void Dispose()
        {
            Target.Click -= OnClick;
            if (command != null)
                command.CanExecuteChanged -= OnCanExecuteChanged;
        }
    }
}
