/*
 * Vibrates the device once for 200 milliseconds through Xamarin.Essentials.
 */
using System;
using Xamarin.Essentials;

namespace SellOutApp.Core.Services.Vibration
{
    public class VibrateService : IVibrateService
    {
        public void VibrateShortly()
        {
            Xamarin.Essentials.Vibration.Vibrate(TimeSpan.FromMilliseconds(200));
        }
    }
}
