// Stand-in format of a ULD luminaire file, shared by the stand-ins that write it (ULDEngine) and
// read it (IfcService): a plain JSON document. The real format belongs to the lighting design
// program and is not rebuilt.
using System.IO;
using Newtonsoft.Json;

namespace Stubs
{
    public class UldDocument
    {
        public string Manufacturer { get; set; }
        public string ArticleNumber { get; set; }
        public string ArticleName { get; set; }

        public void Save(string path)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(this, Formatting.Indented));
        }

        public static UldDocument Parse(string json)
        {
            return JsonConvert.DeserializeObject<UldDocument>(json);
        }
    }
}
