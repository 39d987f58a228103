/*
 * Contract for browsing a two-level group hierarchy: it lists a group's elements, narrows level-2
 * elements by a level-1 name, and narrows level-3 articles by both names. Query and filter helpers
 * are exposed as settable properties.
 */
using System.Collections.Generic;
using Dial.PlugInComponents.Model;

namespace PremiumPlugInTemplate.Controller
{
    public interface ISearchController
    {
        List<GroupElement> GetGroupElements(string group);

        List<GroupElement> GetGroupElements(string group, List<Article> articles);

        List<GroupElement> GetLevel1Elements();

        List<GroupElement> GetLevel2Elements(string groupNameLevel1);

        List<Article> GetLevel3Articles(string groupNameLevel1, string groupNameLevel2);

        QueryController Get { get; set; }

        FilterController FilterBy { get; set; }
    }
}
