/*
 * Builds a three-column alphabetical index of product families. Group elements under the
 * configured group key become clickable items. One heading item is added for each distinct
 * upper-cased first letter, and everything is sorted so each heading sits before the names that
 * start with it. The sorted list is then split into the three columns Items1 to Items3. Clicking a
 * family item passes the articles that use that group to the navigation frame view model. The
 * whole list is built on the UI dispatcher during construction.
 */
using PremiumPlugInTemplate.Controller;
using PremiumPlugInTemplate.Model;
using PremiumPlugInTemplate.Repository;
using PremiumPlugInTemplate.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PremiumPlugInTemplate.ViewModel
{
    class ProductFamilySearchViewModel : ViewModelBase, IProductFamilySearchViewModel
    {
        #region Private properties

        private ISearchController _searchController;
        private INavigationFrameViewModel _navigationFrameViewModel; 

        #endregion

        #region Public, bindable properties
        public List<ProductFamilySearchItem> Items1 { get; set; }
        public List<ProductFamilySearchItem> Items2 { get; set; }
        public List<ProductFamilySearchItem> Items3 { get; set; } 
        #endregion

        #region Constructor

        public ProductFamilySearchViewModel(ISearchController searchController, INavigationFrameViewModel navigationFrameViewModel, ILanguageController languageController)
        {
            _searchController = searchController;
            _navigationFrameViewModel = navigationFrameViewModel;
            Application.Current.Dispatcher.Invoke(() =>
            {
                List<ProductFamilySearchItem> items = new List<ProductFamilySearchItem>();

                foreach (Dial.PlugInComponents.Model.GroupElement groupElement in _searchController.GetGroupElements(Configuration.ProductFamilySearchGroupKey))
                {
                    // Each iteration captures its own groupElement, so each item opens its own
                    // family.
                    items.Add(new ProductFamilySearchItem(groupElement.Name, new RelayCommand((x) => { OpenProductFamilyPage(groupElement); })));
                }
                items.AddRange(GetLetters(items));
                // Items are sorted by first character, then by full name. A single-letter heading
                // such as "B" is a prefix of "Ball", so it sorts ahead of the names under it.
                items = items.OrderBy(x => x.Name, new CharComparer()).ThenBy(x=>x.Name).ToList();

                // Column size is count/3 + 1. For example, 10 items give 4, 4 and 2 per column,
                // and 9 items give 4, 4 and 1.
                int commonCount = items.Count/3 + 1;
                
                Items1 = items.Take(commonCount).ToList();
                Items2 = items.Skip(commonCount).Take(commonCount).ToList();
                Items3 = items.Skip(2*commonCount).Take(commonCount).ToList();
            });
        }
        #endregion

        #region Private members
        private void OpenProductFamilyPage(Dial.PlugInComponents.Model.GroupElement groupElement)
        {
            _navigationFrameViewModel.ShowArticles(groupElement.UsedInArticles.ToList());
        }

        private List<ProductFamilySearchItem> GetLetters(List<ProductFamilySearchItem> items)
        {
            // Reads the first character of each name after upper-casing, so an empty name throws
            // in Substring.
            IEnumerable<string> letters = items.Select(x => x.Name.ToUpper().Substring(0, 1)).Distinct();

            List<ProductFamilySearchItem> letterItems = new List<ProductFamilySearchItem>();

            foreach (var letter in letters)
            {
                // Heading items get a null command, so they act as labels only.
                letterItems.Add(new ProductFamilySearchItem(letter, null));
            }

            return letterItems;
        } 
        #endregion
    }
}
