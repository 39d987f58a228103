/*
 * Builds the tile lists shown for a picture search. LoadResult turns group elements into tiles
 * that open a submenu, and LoadArticles turns articles into tiles that open an article page. Each
 * tile gets a thumbnail from the picture repository and a RelayCommand that calls back into the
 * navigation frame view model. Every non-empty load swaps in a fresh Result collection and raises
 * a change notification, while null or empty input leaves the previous Result shown. Group tiles
 * are built synchronously, but article tiles are built on a background task and added through the
 * UI dispatcher.
 */
namespace PremiumPlugInTemplate.ViewModel
{
    using PremiumPlugInTemplate.Controller;
    using PremiumPlugInTemplate.Model;
    using PremiumPlugInTemplate.Repository;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;

    public class PictureSearchViewModel : ViewModelBase, IPictureSearchViewModel
    {
        private readonly ISearchController _searchController;
        private readonly IPictureRepository _pictureRepository;
        private readonly INavigationFrameViewModel _navigationFrameViewModel;
        /// <summary>
        /// Replaced as a whole on each load rather than cleared, so a view bound to Result sees the
        /// new collection through the property-changed event.
        /// </summary>
        private ObservableCollection<PictureSearchResultListItem> _result;

        public ObservableCollection<PictureSearchResultListItem> Result
        {
            get
            {
                return _result;
            }
            set
            {
                _result = value;
                RaisePropertyChanged(() => Result);
            }
        }

        public PictureSearchViewModel(ISearchController searchController, IPictureRepository pictureRepository, INavigationFrameViewModel navigationFrameViewModel)
        {
            _searchController = searchController;
            _pictureRepository = pictureRepository;
            _navigationFrameViewModel = navigationFrameViewModel;
        }

        /// <summary>
        /// The navigation frame model must have a SubElements entry for each group element, because
        /// each tile's command navigates to that entry.
        /// </summary>
        public void LoadResult(List<Dial.PlugInComponents.Model.GroupElement> result, NavigationFrameModel navigationFrameModel)
        {
            // Suchergebnis ist null oder leer.
            if (result == null || !result.Any())
                return;

            // Alle geladen Artikel auflisten.
            Result = new ObservableCollection<PictureSearchResultListItem>();

                foreach (Dial.PlugInComponents.Model.GroupElement groupElement in result)
                {
                    //Wenn für GroupElement kein Bild vorhanden ist dann wird Bild aus den Artikel entnommen die zu der Gruppe gehören.
                    int pictureId = groupElement.Picture;

                    // A picture id of 0 means the group has no picture of its own, so the first
                    // article of the group supplies one.
                    if (pictureId == 0)
                    {
                        //Wird auf der Dritten Ebene direkt verwendet
                        if (navigationFrameModel.Parent != null)
                        {
                            // When the frame has a parent, the article comes from the level-3
                            // query for the pair (frame name, group name). First throws if that
                            // query returns no articles.
                            pictureId = _searchController.GetLevel3Articles(navigationFrameModel.Name, groupElement.Name).First().Picture;
                        }
                        else
                        {
                            // At the top level, the picture comes from the first article listed in
                            // UsedInArticles. First throws if that list is empty.
                            pictureId = groupElement.UsedInArticles.First().Picture;
                        }
                    }

                    //Artikel Thumbnail laden.
                    ImageSource groupElementPicture = _pictureRepository.LoadPicture(pictureId);

                    // This is resolved before the tile is built, so a group element with no
                    // same-named sub element throws here instead of when the tile is clicked.
                    NavigationFrameModel navigationFrameItem = navigationFrameModel.SubElements.First(x => x.Name.Equals(groupElement.Name));

                    //Dialog für das Suchergebnis.
                    var resultItem = new PictureSearchResultListItem(groupElement.Name, groupElementPicture,
                        //Auf dem Listeneintrag drücken.
                        new RelayCommand((x) =>
                        {
                            // Each iteration captures its own navigationFrameItem, so every tile
                            // opens its own submenu.
                            _navigationFrameViewModel.LoadSubMenuViewModel(navigationFrameItem);
                        })
                    );

                    //Suchergebnis für GUI hinzufügen.
                    Result.Add(resultItem);
                }
        }
        /// <summary>
        /// Fetches the level-3 articles under the two group names and shows them. A null or empty
        /// result leaves the current tiles untouched.
        /// </summary>
        public void LoadArticles(string groupNameLevel1, string groupNameLevel2)
        {
            List<Dial.PlugInComponents.Model.Article> articles = _searchController.GetLevel3Articles(groupNameLevel1, groupNameLevel2);

            LoadArticles(articles);
        }

        public void LoadArticles(List<Dial.PlugInComponents.Model.Article> articles)
        {
            if (articles == null || !articles.Any())
                return;

            // Each worker fills its own collection, so tiles of an earlier search stay out of a newer one.
            var result = Result = new ObservableCollection<PictureSearchResultListItem>();

            // Thumbnails load on a thread-pool thread, so LoadArticles returns before any tile has
            // been added.
            Task.Run(() =>
            {
                foreach (Dial.PlugInComponents.Model.Article article in articles)
                {
                    //Artikel Thumbnail laden.
                    ImageSource articlePicture = _pictureRepository.LoadPicture(article.Picture);

                    //Dialog für das Suchergebnis.
                    var resultItem = new PictureSearchResultListItem(article.Number + " - " + article.Name, articlePicture,
                        //Auf dem Listeneintrag drücken.
                        new RelayCommand((x) =>
                        {
                            // Each iteration captures its own article, so each tile opens the page
                            // of the article it shows.
                            _navigationFrameViewModel.LoadArticlePageViewModel(article);
                        })
                    );

                    // A WPF-bound ObservableCollection must be changed on the UI thread.
                    // InvokeAsync queues the adds at the same priority, so tiles appear in article
                    // order.
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        //Suchergebnis für GUI hinzufügen.
                        result.Add(resultItem);
                    });
                }
            });
        }
    }
}
