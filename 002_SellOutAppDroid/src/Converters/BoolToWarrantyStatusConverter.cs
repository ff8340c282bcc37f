/*
 * Turns a nullable warranty flag into translated status text: null gives the
 * WarrantyCheck.NotActivated text, false gives Expired and true gives Active.
 */
using System;
using System.Globalization;
using MvvmCross.Converters;
using SellOutApp.Core.Helpers;

namespace SellOutApp.Droid.Converters
{
    public class BoolToWarrantyStatusConverter : MvxValueConverter<bool?, string>
    {
        protected override string Convert(bool? value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) 
            {
                return Utils.Translate("WarrantyCheck.NotActivated");
            }
            else if (value == false)
            {
                return Utils.Translate("WarrantyCheck.Expired");
            }

            return Utils.Translate("WarrantyCheck.Active");
        }
    }
}
