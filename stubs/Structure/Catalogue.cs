// Replacement for the maker's catalogue model library (namespace Structure), called members only:
// manufacturer information and the modifications of an article by an accessory combination.
using System.Collections.Generic;
using System.Linq;

namespace Structure
{
    public class ManufacturerInfo
    {
        public string Name { get; set; }
        public string Website { get; set; }
        public List<File> Pictures { get; set; } = new List<File>();

        public File GetPicture(int index) => index < Pictures.Count ? Pictures[index] : null;
    }

    /// <summary>
    /// A change of an article by an accessory combination: new light distributions (files of
    /// NodeSubType 3) for the light emitting object ReferenceNodeId, new texts, or, with
    /// ReferenceNodeId -1, the changes of its member modifications (see ModificationCombi).
    /// </summary>
    public class Modification
    {
        public int ID { get; set; }
        public int ReferenceNodeId { get; set; }
        public List<File> Files { get; set; } = new List<File>();
        public List<LangDepInfo> LangDepInfos { get; set; } = new List<LangDepInfo>();
    }

    public class ModificationCombi
    {
        public List<Modification> Modifications { get; set; } = new List<Modification>();
    }

    /// <summary>A text of one information type (0 name, 1 number, 2 description) in its languages.</summary>
    public class LangDepInfo
    {
        public int InformationTypeID { get; set; }
        public Dictionary<int, string> Contents { get; set; } = new Dictionary<int, string>();

        /// <summary>The language's text, else the default text of language 0.</summary>
        public string GetContent(int langId) => Article.Text(Contents, langId);
    }
}
