/*
 * Theme values deserialized by Newtonsoft.Json under the camelCase names in the JsonProperty
 * attributes; the attribute lets the deserializer use the private setters.
 */
using Newtonsoft.Json;

namespace SellOutApp.Core.Themes
{
    public class WscTheme : IWscTheme
    {
        [JsonProperty("fontColor")]
        public string FontColor { get; private set; }

        [JsonProperty("fontName")]
        public string FontName { get; private set; }

        [JsonProperty("disabledFontColor")]
        public string DisabledFontColor { get; private set; }

        [JsonProperty("backgroundColorSplashAndroid")]
        public string BackgroundColorSplashAndroid { get; private set; }


        public WscTheme()
        {
        }
    }
}
