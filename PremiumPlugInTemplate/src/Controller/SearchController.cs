/*
 * Answers navigation queries over the groups held by the injected database access. It lists a
 * group's elements, derives level-2 elements from one level-1 element's articles, and intersects
 * two elements' article lists for level 3. When the Regionalization setting is true and a region
 * is selected, listings keep only entries tied to an article whose Number appears in the region.
 * Results are ordered by SortNo, then Name.
 */
using System.Collections.Generic;
using System.Linq;
using Dial.PlugInComponents.Model;
using Ninject;
using PremiumPlugInTemplate.Resources;

namespace PremiumPlugInTemplate.Controller
{
    class SearchController : ISearchController
    {
        private readonly Repository.IDatabaseAccess _databaseAccess;

        /// <summary>
        /// Both group keys are copied from Configuration once, when the controller is constructed.
        /// </summary>
        private readonly string _level1Group = Configuration.Level1GroupKey;

        private readonly string _level2Group = Configuration.Level2GroupKey;

        /// <summary>
        /// Ninject sets these by property injection after the constructor runs, so the constructor
        /// cannot use them.
        /// </summary>
        [Inject]
        public QueryController Get { get; set; }

        [Inject]
        public FilterController FilterBy { get; set; }
    

        public SearchController(Repository.IDatabaseAccess databaseAccess)
        {
            _databaseAccess = databaseAccess;
        }

        public List<GroupElement> GetGroupElements(string group)
        {

            // bool.Parse throws if the setting is not "true" or "false" (in any case). Articles
            // are matched by Number, not by object identity. Example: an element used by articles
            // 100 and 200 is kept, once, when the region lists 200.
            if (bool.Parse(Configuration.Regionalization) && _databaseAccess.SelectedRegion != null)
            {
                var newElements = new List<GroupElement>();

                // The indexer throws KeyNotFoundException when the group key is unknown.
                foreach (var e in _databaseAccess.Groups[group].Elements.Values)
                {
                    foreach (var regionArticle in _databaseAccess.SelectedRegion.UsedInArticles)
                    {
                        e.UsedInArticles.ForEach((article) =>
                        {
                            if (article.Number == regionArticle.Number)
                            {
                                // This check stops an element from being added again when several
                                // of its articles, or repeated region entries, match.
                                if (!newElements.Contains(e))
                                {
                                    newElements.Add(e);
                                }
                            }

                        });
                    }
                }
                return newElements.OrderBy(x => x.SortNo).ThenBy(x => x.Name).ToList();
            }
      
            return _databaseAccess.Groups[group].Elements.Values.OrderBy(x => x.SortNo).ThenBy(x => x.Name).ToList();
        }

        public List<GroupElement> GetGroupElements(string group, List<Article> articles)
        {

            // Articles with no Groups map, or without this group, contribute nothing, so an empty
            // list gives an empty result. Distinct uses GroupElement equality to drop elements
            // that several articles share.
            return articles.SelectMany(a => a.Groups != null && a.Groups.ContainsKey(group) ? a.Groups[group].Elements.Values : new List<GroupElement>()).Distinct().OrderBy(x => x.SortNo).ThenBy(x => x.Name).ToList();
        }

        public List<GroupElement> GetLevel1Elements()
        {
            if (bool.Parse(Configuration.Regionalization) && _databaseAccess.SelectedRegion != null)
            {
                var newElements = new List<GroupElement>();

                foreach (var e in _databaseAccess.Groups[_level1Group].Elements.Values)
                {
                    foreach (var regionArticle in _databaseAccess.SelectedRegion.UsedInArticles)
                    {
                        e.UsedInArticles.ForEach((article) =>
                        {
                            if (article.Number == regionArticle.Number && !newElements.Contains(e))
                            {
                                newElements.Add(e);
                            }
                            
                        });
                    }
                }
                return newElements.OrderBy(x => x.SortNo).ThenBy(x => x.Name).ToList();
            }

            return _databaseAccess.Groups[_level1Group].Elements.Values.OrderBy(x => x.SortNo).ThenBy(x => x.Name).ToList();
        }

        /// <summary>
        /// First throws InvalidOperationException if no level-1 element has this name.
        /// </summary>
        public List<GroupElement> GetLevel2Elements(string groupNameLevel1)
        {
            // This First throws as described above. The level-2 elements come only from this
            // element's articles, and no region filter is applied.
            List<Article> articlesLevel1 = _databaseAccess.Groups[_level1Group].Elements.Values.First(e => e.Name.Equals(groupNameLevel1)).UsedInArticles.ToList();

            return GetGroupElements(_level2Group, articlesLevel1);
        }

        public List<Article> GetLevel3Articles(string groupNameLevel1, string groupNameLevel2)
        {
            var articles1 = new List<Article>();
            // In regional mode, a level-1 article is added once for each region entry with the
            // same Number. Intersect below removes any repeats.
            if (bool.Parse(Configuration.Regionalization) && _databaseAccess.SelectedRegion != null)
            {
                foreach (Article article in _databaseAccess.Groups[_level1Group].Elements.Values.First(e => e.Name.Equals(groupNameLevel1)).UsedInArticles)
                {
                    foreach (var regionArticle in _databaseAccess.SelectedRegion.UsedInArticles)
                    {
                        if (article.Number == regionArticle.Number)
                        {
                            articles1.Add(article);
                        }
                    }
                }
            }
            else
            {
                articles1 = _databaseAccess.Groups[_level1Group].Elements.Values.First(e => e.Name.Equals(groupNameLevel1)).UsedInArticles.ToList();
            }
            
            // Like the level-1 lookups, this First throws InvalidOperationException when no
            // element has the given name.
            var articles2 = _databaseAccess.Groups[_level2Group].Elements.Values.First(e => e.Name.Equals(groupNameLevel2)).UsedInArticles.ToList();
            // Intersect returns each level-1 article that also appears in the level-2 list, once,
            // using Article equality. Example: level-1 {A,B,C} and level-2 {B,C,D} give {B,C},
            // with Number breaking ties.
            return articles1.Intersect(articles2).OrderBy(x => x.SortNo).ThenBy(x => x.Name).ThenBy(x => x.Number).ToList();
        }
    }
}
