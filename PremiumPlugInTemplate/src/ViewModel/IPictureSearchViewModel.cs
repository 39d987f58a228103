/*
 * Contract for picture search: it shows group elements for a navigation entry, or articles given
 * directly or by level-1 and level-2 names.
 */
using System.Collections.Generic;

using Dial.PlugInComponents.Model;
using PremiumPlugInTemplate.Model;

namespace PremiumPlugInTemplate.ViewModel
{
    public interface IPictureSearchViewModel
    {

        void LoadResult(List<GroupElement> result, NavigationFrameModel navigationFrameModel);
        void LoadArticles(string groupNameLevel1, string groupNameLevel2);
        void LoadArticles(List<Article> articles);
    }
}
