// Stand-in for MvvmCross's binding context (MvvmCross.Binding.BindingContext): holds a view's
// data context (its view model) and the bindings made against it; changing the data context
// re-sources every binding.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    /// <summary>
    /// Unlike MvvmCross's own IMvxBindingContext, this interface has no DelayBind, so there is no
    /// way to queue binding work until a data context is first set.
    /// </summary>
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }
        event EventHandler DataContextChanged;

        /// <summary>Parses an MvxBind text and binds each entry of it to the target.</summary>
        void AddBindings(object target, string bindingText);

        void AddBinding(object target, MvxBindingDescription description);

        void ClearBindings(object target);
        void ClearAllBindings();
    }

    public class MvxBindingContext : IMvxBindingContext
    {
        readonly List<MvxFullBinding> bindings = new List<MvxFullBinding>();
        object dataContext;

        public MvxBindingContext() { }

        public MvxBindingContext(object dataContext)
        {
            this.dataContext = dataContext;
        }

        public event EventHandler DataContextChanged;

        public object DataContext
        {
            get => dataContext;
            set
            {
                if (ReferenceEquals(dataContext, value))
                    return;
                dataContext = value;
                foreach (var binding in bindings.ToList())
                    binding.DataContext = value;
                DataContextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void AddBindings(object target, string bindingText)
        {
            foreach (var description in MvxBindingParser.Parse(bindingText))
                AddBinding(target, description);
        }

        public void AddBinding(object target, MvxBindingDescription description)
            => bindings.Add(new MvxFullBinding(target, description, dataContext));

        public void ClearBindings(object target)
        {
            foreach (var binding in bindings.Where(b => ReferenceEquals(b.Target, target)).ToList())
            {
                binding.Dispose();
                bindings.Remove(binding);
            }
        }

        public void ClearAllBindings()
        {
            foreach (var binding in bindings)
                binding.Dispose();
            bindings.Clear();
        }
    }
}
