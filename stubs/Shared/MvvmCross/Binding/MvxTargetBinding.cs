// Stand-in for MvvmCross's target bindings (MvvmCross.Binding): the seam through which a binding
// sets a target property and learns of user changes to it (two-way), a typed base class for the
// platform's adapters, and the reflection fallback for plain writable properties.
using System;
using System.Reflection;

namespace MvvmCross.Binding
{
    public class MvxTargetValueChangedEventArgs : EventArgs
    {
        public MvxTargetValueChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public interface IMvxTargetBinding : IDisposable
    {
        /// <summary>The value type the target takes (converters get it as targetType).</summary>
        Type TargetValueType { get; }

        /// <summary>OneWay, or TwoWay for targets the user edits (text fields, checks, ...).</summary>
        MvxBindingMode DefaultMode { get; }

        void SetValue(object value);

        /// <summary>Raised when the target's value changes from the user's side.</summary>
        event EventHandler<MvxTargetValueChangedEventArgs> ValueChanged;
    }

    public abstract class MvxTargetBinding<TTarget, TValue> : IMvxTargetBinding where TTarget : class
    {
        protected MvxTargetBinding(TTarget target)
        {
            Target = target;
        }

        public TTarget Target { get; }

        public virtual Type TargetValueType => typeof(TValue);

        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public event EventHandler<MvxTargetValueChangedEventArgs> ValueChanged;

        public void SetValue(object value) => SetValueImpl(value == null ? default(TValue) : (TValue)value);

        protected abstract void SetValueImpl(TValue value);

        protected void FireValueChanged(TValue value) => ValueChanged?.Invoke(this, new MvxTargetValueChangedEventArgs(value));

        /// <summary>Unhook target events here.</summary>
        public virtual void Dispose() { }
    }

    /// <summary>One-way binding to a public writable property, set by reflection.</summary>
    public class MvxPropertyInfoTargetBinding : IMvxTargetBinding
    {
        readonly object target;
        readonly PropertyInfo property;

        public MvxPropertyInfoTargetBinding(object target, PropertyInfo property)
        {
            this.target = target;
            this.property = property;
        }

        public Type TargetValueType => property.PropertyType;

        public MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public void SetValue(object value) => property.SetValue(target, value);

        public event EventHandler<MvxTargetValueChangedEventArgs> ValueChanged { add { } remove { } }

        public void Dispose() { }
    }
}
