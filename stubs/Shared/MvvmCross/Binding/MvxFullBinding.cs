// Stand-in for MvvmCross's binding engine (MvvmCross.Binding): one binding between a target
// property and a dotted source path (or a literal). It follows INotifyPropertyChanged along the
// whole path (re-subscribing when an intermediate object changes), converts with the named
// converter, and for two-way targets writes user changes back to the source property.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MvvmCross.Converters;

namespace MvvmCross.Binding
{
    public class MvxFullBinding : IDisposable
    {
        readonly IMvxTargetBinding targetBinding;
        readonly IMvxValueConverter converter;
        readonly MvxBindingMode mode;
        readonly string[] segments;
        readonly List<(INotifyPropertyChanged source, PropertyChangedEventHandler handler)> subscriptions
            = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object dataContext;
        bool updatingTarget, updatingSource, disposed;

        /// <param name="converterLookup">Finds converters by name; MvxValueConverterRegistry.Find when null.</param>
        public MvxFullBinding(object target, MvxBindingDescription description, object source,
                              Func<string, IMvxValueConverter> converterLookup = null)
        {
            Target = target;
            Description = description;
            segments = string.IsNullOrEmpty(description.SourcePath)
                ? new string[0]
                : description.SourcePath.Split('.').Select(s => s.Trim()).ToArray();

            targetBinding = MvxTargetBindingFactoryRegistry.Create(target, description.TargetName);
            if (targetBinding == null)
            {
                Console.Error.WriteLine($"MvxBind: {target.GetType().Name} has no bindable '{description.TargetName}' ({description})");
                return;
            }

            if (description.ConverterName != null)
            {
                converter = (converterLookup ?? MvxValueConverterRegistry.Find)(description.ConverterName);
                if (converter == null)
                    Console.Error.WriteLine($"MvxBind: no converter named '{description.ConverterName}' ({description})");
            }

            mode = description.Mode == MvxBindingMode.Default ? targetBinding.DefaultMode : description.Mode;
            if (!description.HasLiteral && (mode == MvxBindingMode.TwoWay || mode == MvxBindingMode.OneWayToSource))
                targetBinding.ValueChanged += OnTargetValueChanged;

            DataContext = source;
        }

        public object Target { get; }

        public MvxBindingDescription Description { get; }

        /// <summary>The source object; setting it re-subscribes and pushes the value to the target.</summary>
        public object DataContext
        {
            get => dataContext;
            set
            {
                dataContext = value;
                if (targetBinding == null || disposed)
                    return;
                if (Description.HasLiteral)
                {
                    UpdateTarget(Description.Literal);
                    return;
                }
                Resubscribe();
                if (mode != MvxBindingMode.OneWayToSource)
                    UpdateTargetFromSource();
            }
        }

        void Resubscribe()
        {
            Unsubscribe();
            if (mode == MvxBindingMode.OneTime || mode == MvxBindingMode.OneWayToSource)
                return;
            var current = dataContext;
            for (var i = 0; i < segments.Length && current != null; i++)
            {
                if (current is INotifyPropertyChanged notifying)
                {
                    var name = segments[i];
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                            OnSourceChanged();
                    };
                    notifying.PropertyChanged += handler;
                    subscriptions.Add((notifying, handler));
                }
                if (!TryGetProperty(current, segments[i], out current))
                    break;
            }
        }

        void Unsubscribe()
        {
            foreach (var (source, handler) in subscriptions)
                source.PropertyChanged -= handler;
            subscriptions.Clear();
        }

        void OnSourceChanged()
        {
            if (disposed || updatingSource)
                return;
            Resubscribe();
            UpdateTargetFromSource();
        }

        void UpdateTargetFromSource()
        {
            // A null on the way gives the target null; a missing property leaves it as it is.
            var current = dataContext;
            foreach (var segment in segments)
            {
                if (current == null)
                    break;
                if (!TryGetProperty(current, segment, out current))
                    return;
            }
            UpdateTarget(current);
        }

        void UpdateTarget(object value)
        {
            try
            {
                if (converter != null)
                    value = converter.Convert(value, targetBinding.TargetValueType, Description.ConverterParameter, CultureInfo.CurrentUICulture);
                value = Coerce(value, targetBinding.TargetValueType);
                updatingTarget = true;
                targetBinding.SetValue(value);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"MvxBind: updating {Target.GetType().Name}.{Description.TargetName} ({Description}) failed: {e}");
            }
            finally
            {
                updatingTarget = false;
            }
        }

        void OnTargetValueChanged(object sender, MvxTargetValueChangedEventArgs e)
        {
            if (disposed || updatingTarget || segments.Length == 0)
                return;
            var owner = dataContext;
            for (var i = 0; i < segments.Length - 1; i++)
                if (owner == null || !TryGetProperty(owner, segments[i], out owner))
                    return;
            if (owner == null)
                return;
            var property = MvxPropertyFinder.Find(owner.GetType(), segments[segments.Length - 1]);
            if (property == null || !property.CanWrite || property.SetMethod?.IsPublic != true)
                return;
            try
            {
                var value = e.Value;
                if (converter != null)
                    value = converter.ConvertBack(value, property.PropertyType, Description.ConverterParameter, CultureInfo.CurrentUICulture);
                value = Coerce(value, property.PropertyType);
                updatingSource = true;
                property.SetValue(owner, value);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"MvxBind: updating source {Description.SourcePath} ({Description}) failed: {ex}");
            }
            finally
            {
                updatingSource = false;
            }
        }

        static bool TryGetProperty(object obj, string name, out object value)
        {
            var property = MvxPropertyFinder.Find(obj.GetType(), name);
            if (property == null || property.GetMethod?.IsPublic != true)
            {
                Console.Error.WriteLine($"MvxBind: {obj.GetType().Name} has no readable property '{name}'");
                value = null;
                return false;
            }
            try
            {
                value = property.GetValue(obj);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine($"MvxBind: reading {obj.GetType().Name}.{name} failed: {e.InnerException}");
                value = null;
                return false;
            }
            return true;
        }

        /// <summary>Makes the value fit the type: null to default, ToString for strings, enums and IConvertible converted.</summary>
        static object Coerce(object value, Type type)
        {
            if (type == null || type == typeof(object))
                return value;
            if (value == null)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            var plain = Nullable.GetUnderlyingType(type) ?? type;
            if (plain == typeof(string))
                return value.ToString();
            if (plain.IsEnum)
                return value is string s ? Enum.Parse(plain, s, true) : Enum.ToObject(plain, value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(plain))
                return Convert.ChangeType(value, plain, CultureInfo.InvariantCulture);
            return value;
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            Unsubscribe();
            if (targetBinding != null)
            {
                targetBinding.ValueChanged -= OnTargetValueChanged;
                targetBinding.Dispose();
            }
        }
    }
}
