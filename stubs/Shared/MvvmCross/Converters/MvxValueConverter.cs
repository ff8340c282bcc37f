// Stand-in for MvvmCross's value converters (MvvmCross.Converters): IMvxValueConverter and the
// typed base MvxValueConverter<TFrom, TTo> the app's converters derive from.
using System;
using System.Globalization;

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter : IMvxValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException($"{GetType().Name} does not convert");

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException($"{GetType().Name} does not convert back");
    }

    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Convert(Cast<TFrom>(value), targetType, parameter, culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => ConvertBack(Cast<TTo>(value), targetType, parameter, culture);

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException($"{GetType().Name} does not convert");

        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException($"{GetType().Name} does not convert back");

        static T Cast<T>(object value)
        {
            if (value == null)
                return default(T);
            if (value is T t)
                return t;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target == typeof(string))
                return (T)(object)value.ToString();
            // Values are converted with ChangeType here, and a failure throws; MvvmCross's typed
            // converter casts inside a try and returns MvxBindingConstant.UnsetValue when that
            // fails.
            return (T)System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
