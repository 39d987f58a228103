/*
 * Bundles the inputs for one build: article IDs, product part and search category pairs, language
 * IDs and the override flag. The lists are stored as passed, not copied, and the setters are
 * private, so the values are fixed after construction.
 */
using System.Collections.Generic;

using SearchTableWorksEnums;

namespace SearchTableWorks
{
    class BwArgument
    {
        public List<int> IDList { get; private set; }
        public List<KeyValuePair<ProductParts, SearchCategories>> InfoList { get; private set; }
        public List<int> LangIdList { get; private set; }

        public bool OverrideExisting { get; private set; }

        public BwArgument(List<int> ids, List<KeyValuePair<ProductParts, SearchCategories>> infos, List<int> langIds, bool overrideExisting)
        {
            IDList = ids;
            InfoList = infos;
            LangIdList = langIds;
            OverrideExisting = overrideExisting;
        }
    }
}
