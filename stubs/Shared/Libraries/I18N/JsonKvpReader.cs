// Stand-in for I18NPortable.JsonReader: reads a flat {"key": "text"} JSON locale file.
using System.Collections.Generic;
using System.IO;
using I18NPortable;
using Newtonsoft.Json;

namespace I18NPortable.JsonReader
{
    public class JsonKvpReader : ILocaleReader
    {
        public Dictionary<string, string> Read(Stream stream)
        {
            using (var reader = new StreamReader(stream))
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd());
        }
    }
}
