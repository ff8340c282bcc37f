using System.Net.Http;
using System.Threading.Tasks;
using I18NPortable;
using MvvmCross;
using Newtonsoft.Json;
using SellOutApp.Core.Model;
using Xamarin.Essentials;

namespace SellOutApp.Core.Helpers
{
    public static class Utils
    {
        /// <summary>
        /// The text of a translation key through the registered II18N (so brand overrides apply),
        /// with string.Format arguments. Also usable as "Key".Translate().
        /// </summary>
        public static string Translate(this string key, params object[] args)
        {
            return Mvx.IoCProvider.Resolve<II18N>().Translate(key, args);
        }

        /// <summary>
        /// Reads a JSON response body as T.
        /// </summary>
        public static async Task<T> ReadAs<T>(this HttpResponseMessage response)
        {
            var content = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<T>(content);
        }

        /// <summary>
        /// Asks for the camera and location permissions the app needs, each only if not yet
        /// granted.
        /// </summary>
        public static async Task AskForPermissions()
        {
            if (await Permissions.CheckStatusAsync<Permissions.Camera>() != PermissionStatus.Granted)
            {
                await Permissions.RequestAsync<Permissions.Camera>();
            }

            if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted)
            {
                await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            }
        }

        /// <summary>
        /// True for the statuses an upload attempt leaves when it failed.
        /// </summary>
        public static bool IsSyncStatusError(SyncStatus status)
        {
            switch (status)
            {
                case SyncStatus.ErrorNotAuthorized:
                case SyncStatus.ErrorNotResolvable:
                case SyncStatus.ErrorConflict:
                case SyncStatus.ErrorGeneric:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Turns a sale into a return and a return into a sale.
        /// </summary>
        public static void InvertSellOutType(SellOutData sellOut)
        {
            sellOut.Quantity = -sellOut.Quantity;
        }
    }
}
