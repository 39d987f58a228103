using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using SearchTableWorksEnums;

namespace SearchTableWorks
{
    /// <summary>
    /// What the search tables of a catalogue hold: the languages (one table each), the criteria (one
    /// column each) and the settings of the multi-valued criteria. Its byte form is an XML document:
    /// &lt;SearchTableProfile&gt; with &lt;Language Id="2057"/&gt;, &lt;Criterion Part="Lamp" Category="Flux"/&gt;
    /// and &lt;Setting Part="Lamp" Category="Flux" Delimiter="|" MaxItems="0"/&gt; elements.
    /// </summary>
    public class SearchTableProfile
    {
        public List<int> Languages { get; } = new List<int>();
        public List<KeyValuePair<ProductParts, SearchCategories>> Criteria { get; } = new List<KeyValuePair<ProductParts, SearchCategories>>();
        public List<MultiValueInformation> Settings { get; } = new List<MultiValueInformation>();

        public static SearchTableProfile FromBytes(byte[] bytes)
        {
            XElement root;
            using (var stream = new MemoryStream(bytes))
                root = XDocument.Load(stream).Root;

            ProductParts Part(XElement e) => (ProductParts)Enum.Parse(typeof(ProductParts), (string)e.Attribute("Part"));
            SearchCategories Category(XElement e) => (SearchCategories)Enum.Parse(typeof(SearchCategories), (string)e.Attribute("Category"));

            var profile = new SearchTableProfile();
            profile.Languages.AddRange(root.Elements("Language").Select(e => (int)e.Attribute("Id")));
            profile.Criteria.AddRange(root.Elements("Criterion").Select(e => new KeyValuePair<ProductParts, SearchCategories>(Part(e), Category(e))));
            profile.Settings.AddRange(root.Elements("Setting").Select(e =>
                new MultiValueInformation(Part(e), Category(e), (string)e.Attribute("Delimiter"), (int?)e.Attribute("MaxItems") ?? 0)));
            return profile;
        }
    }
}
