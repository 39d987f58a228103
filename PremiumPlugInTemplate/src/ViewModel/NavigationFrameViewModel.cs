/*
 * Holds the plug-in's navigation menu and the view model shown in the content area. Menu entries
 * are NavigationFrameModel items. Main items click through to LoadViewModel and submenu items to
 * LoadSubMenuViewModel. Both recolour the selection, expand its submenu and pass group elements or
 * an article lookup to the application-search view model. A history of submenu items, restarted
 * whenever a main item loads, drives the Back command. Article pages return to the view stored
 * when the first of them opened. Menu colours are parsed once from configuration strings in the
 * constructor.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;
using PremiumPlugInTemplate.Resources;
using Ninject;
using PremiumPlugInTemplate.Model;
using System.Windows.Data;
using Dial.PlugInComponents.Model;
using Article = Structure.Article;

namespace PremiumPlugInTemplate.ViewModel
{
    internal class NavigationFrameViewModel : ViewModelBase, INavigationFrameViewModel
    {
        /// <summary>
        /// View shown before an article page opened; Back and LoadSubMenuViewModel restore it.
        /// </summary>
        private ViewModelBase _lastViewModel;
        private ViewModelBase _callSourceViewModel;
        private readonly Brush _colorDeselected;
        private readonly SolidColorBrush _colorSelected;
        private readonly SolidColorBrush _textColorDeselected;
        private readonly SolidColorBrush _textColorSelected;

        /// <summary>
        /// Path of selected submenu items, deepest last. LoadViewModel creates it, so submenu
        /// navigation and Back rely on a main item having been loaded first.
        /// </summary>
        private List<NavigationFrameModel> _history;

        public ICommand BackCommand { get; set; }

        private List<NavigationFrameModel> _viewModels;

        /// <summary>
        /// Top-level menu entries in the order AddViewModel was called.
        /// </summary>
        public List<NavigationFrameModel> ViewModels
        {
            get { return _viewModels; }
            set
            {
                _viewModels = value;
                RaisePropertyChanged(() => ViewModels);
            }
        }

        /// <summary>
        /// Base heights for main and submenu items; AddViewModelToSubMenu multiplies the submenu
        /// height for long names.
        /// </summary>
        private int _heightMenuItem=28;
        private int _heightSubMenuItem=18;

        private ViewModelBase _currentViewModel;

        public ViewModelBase CurrentViewModel
        {
            get { return _currentViewModel; }
            set
            {
                _currentViewModel = value;
                RaisePropertyChanged(() => CurrentViewModel);
            }
        }

        private Visibility _backButtonVisibility;

        public Visibility BackButtonVisibility
        {
            get { return _backButtonVisibility; }
            set
            {
                _backButtonVisibility = value;
                RaisePropertyChanged(() => BackButtonVisibility);
            }
        }

        private string _backLabel;
        public string BackLabel
        {
            get { return _backLabel; }
            set
            {
                _backLabel = value;
                RaisePropertyChanged(() => BackLabel);
            }
        }

        public NavigationFrameViewModel()
        {
            // ColorConverter.ConvertFromString throws when a configured colour string cannot be
            // parsed, which stops construction.
            _colorDeselected = new SolidColorBrush((Color)ColorConverter.ConvertFromString(Configuration.ColorMenuItemDeselected));
            _colorSelected = new SolidColorBrush((Color)ColorConverter.ConvertFromString(Configuration.ColorMenuItemSelected));
            _textColorDeselected = new SolidColorBrush((Color)ColorConverter.ConvertFromString(Configuration.ColorMenuItemTextDeselected));
            _textColorSelected = new SolidColorBrush((Color) ColorConverter.ConvertFromString(Configuration.ColorMenuItemTextSelected));

            BackCommand = new RelayCommand(x => Back());
            BackButtonVisibility = Visibility.Hidden;
            // RefreshViewModels sets the same label again after a menu rebuild.
            BackLabel = CatalogueResource.Back + " <";
            ViewModels = new List<NavigationFrameModel>();
        }

        private void LoadViewModel(ViewModelBase viewModel)
        {
            if (viewModel == null)
            {
                return;
            }

            BackButtonVisibility = Visibility.Hidden;
            // Selecting a main item starts a fresh submenu path, so Back cannot reach items of a
            // previously selected entry.
            _history = new List<NavigationFrameModel>();

            // Matches by reference and throws InvalidOperationException when the view model was
            // never added to the menu.
            var menuItem = ViewModels.First(x => x.ViewModel == viewModel);
            // SetColors collapses every main item's submenu, so after OpenSubMenu only the
            // selected item's submenu is open.
            SetColors(ViewModels, menuItem);

            // open submenu when menu item has subItems
            if (menuItem.SubElements.Any())
            {
                OpenSubMenu(menuItem);
            }

            // Refreshes the bound collection view so the items are shown with their new colours
            // and visibility.
            CollectionViewSource.GetDefaultView(ViewModels).Refresh();
            CurrentViewModel = viewModel;

            if (viewModel is PictureSearchViewModel)
            {
                var basePictureSearchViewModel =
                    ViewModels.First(x => x.ViewModel is PictureSearchViewModel).ViewModel;

                // Results load only when group elements were attached, which
                // AddSubElementsToNavigationFrameModel does only for a non-empty list.
                if (basePictureSearchViewModel != null & menuItem.GroupElements != null)
                {
                    ((PictureSearchViewModel) basePictureSearchViewModel).LoadResult(
                        menuItem.GroupElements.ToList(), menuItem);
                }
            }
            else
            {
                // The configurator is reset and the specification search initialised each time
                // their main item is clicked.
                if (viewModel is LedStripConfiguratorViewModel)
                {
                    ((LedStripConfiguratorViewModel) viewModel).Reset();
                }
                else
                {
                    if (viewModel is SpecificationSearchViewModel)
                    {
                        ((SpecificationSearchViewModel) viewModel).Initialize();
                    }
                }
            }
        }

        /// <summary>
        /// Handles a submenu click and also serves as Back's way to reopen an earlier submenu item.
        /// </summary>
        public void LoadSubMenuViewModel(NavigationFrameModel selectedItem)

        {
            BackButtonVisibility = Visibility.Visible;
            // The path is recorded before the view changes.
            AddToHistory(selectedItem);

            // When an article page or the configurator is showing, the content first returns to
            // _lastViewModel.
            if (CurrentViewModel is ArticlePageViewModel || CurrentViewModel is LedStripConfiguratorViewModel)
            {
                CurrentViewModel = _lastViewModel;
            }
            if (selectedItem != null)
            {
                // Only the siblings are recoloured and their submenus collapsed; higher levels
                // keep their selection colours.
                SetColors(selectedItem.Parent.SubElements, selectedItem);
                
                // open submenu when menu item has subItems
                if (selectedItem.SubElements.Any())
                {
                    OpenSubMenu(selectedItem);
                }

                CollectionViewSource.GetDefaultView(selectedItem.Parent.SubElements).Refresh();

                // Results always go to the application-search entry's view model, whichever view
                // was current before.
                var basePictureSearchViewModel =
                   ViewModels.First(x => x.ViewModel is PictureSearchViewModel).ViewModel;

                if (basePictureSearchViewModel != null)
                {    
                    // A level-1 item with a non-empty level-2 list shows those elements. A level-2
                    // item has none, so it loads articles by its parent's name and its own name.
                    if (selectedItem.GroupElements != null)
                    {
                        ((PictureSearchViewModel) basePictureSearchViewModel).LoadResult(
                            selectedItem.GroupElements.ToList(), selectedItem);
                    }
                    else
                    {
                        ((PictureSearchViewModel) basePictureSearchViewModel).LoadArticles(
                            selectedItem.Parent.Name, selectedItem.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Deselects all given items and collapses their submenus, then highlights the chosen one;
        /// the chosen item need not be in the list.
        /// </summary>
        private void SetColors(List<NavigationFrameModel> items, NavigationFrameModel selectedMenuItem)
        {
            foreach (NavigationFrameModel item in items)
            {
                item.Color = _colorDeselected;
                item.TextColor = _textColorDeselected;
                item.SubMenuVisibility = Visibility.Collapsed;
            }

            selectedMenuItem.Color = _colorSelected;
            selectedMenuItem.TextColor = _textColorSelected;
        }

        /// <summary>
        /// generates a new navigationFrameModell and adds it to the main menu
        /// </summary>
        /// <param name="view">the click command will load this viewModel</param>
        /// <param name="name">the label of the menu item</param>
        public NavigationFrameModel AddViewModel(ViewModelBase view, string name)
        {
            // The click command captures view, so clicking calls LoadViewModel with this exact
            // instance.
            var navigationFrameModel = new NavigationFrameModel(view, name, new RelayCommand(param => LoadViewModel(view)));
            navigationFrameModel.Height = _heightMenuItem;
            ViewModels.Add(navigationFrameModel);
            return navigationFrameModel;
        }

        /// <summary>
        /// adds submenu elements to a navigationFrameModel
        /// </summary>
        public void AddSubElementsToNavigationFrameModel(List<GroupElement> subMenuElements, NavigationFrameModel navigationFrameModel)
        {
            // A null or empty list leaves the model unchanged, so a new item keeps null
            // GroupElements and stays a leaf.
            if (subMenuElements != null && subMenuElements.Any())
            {
                navigationFrameModel.GroupElements = subMenuElements;
                foreach (var element in subMenuElements)
                {
                    AddViewModelToSubMenu(element, navigationFrameModel);
                }
            }
        }

        /// <summary>
        /// adds PictureSearchViewModel as subViewModel to the given navigationFrameModel
        /// </summary>
        /// <param name="element">contents the data for a subMenuItem</param>
        /// <param name="navigationFrameModel">the route to the main menu item</param>
        private void AddViewModelToSubMenu(GroupElement element, NavigationFrameModel navigationFrameModel)
        {
            // A submenu item has no view model. Its click command is set afterwards because the
            // lambda must refer to the created item.
            var navigationFrameModelSubMenuItem = new NavigationFrameModel(null, element.Name, null)
            {
                Parent = navigationFrameModel,
                Height = _heightSubMenuItem
            };
            navigationFrameModelSubMenuItem.ClickCommand = new RelayCommand(param => LoadSubMenuViewModel(navigationFrameModelSubMenuItem));
            
            // Taller rows for long names: 50 characters gives 18*3 = 54, 30 characters gives 18*2
            // = 36, and 27 or fewer stays 18.
            if (element.Name.Length > 45)
            {
                navigationFrameModelSubMenuItem.Height *= 3;
            }
            else
            {
                if (element.Name.Length > 27)
                {
                    navigationFrameModelSubMenuItem.Height *= 2;
                }
            }
            navigationFrameModel.SubElements.Add(navigationFrameModelSubMenuItem);
        }

        public void LoadFirst()
        {
            // Throws InvalidOperationException when no entry has a view model.
            ViewModelBase first = ViewModels.First(x => x.ViewModel != null).ViewModel;
            LoadViewModel(first);
        }

        /// <summary>
        /// Deselects every main item without touching history and shows a new StartPageViewModel
        /// created directly, not from the kernel.
        /// </summary>
        public void LoadStartPage()
        {
            foreach (NavigationFrameModel item in ViewModels)
            {
                item.Color = _colorDeselected;
                item.TextColor = _textColorDeselected;
                item.SubMenuVisibility = Visibility.Collapsed;
            }
            CurrentViewModel = new StartPageViewModel();
        }

        /// <summary>
        /// opens submenu from the selected menu item
        /// </summary>
        private void OpenSubMenu(NavigationFrameModel navigationFrameModel)
        {
            navigationFrameModel.SubMenuVisibility = System.Windows.Visibility.Visible;
            foreach (var item in navigationFrameModel.SubElements)
            {
                item.Color = _colorDeselected;
                item.TextColor = _textColorDeselected;
                item.SubMenuVisibility = Visibility.Collapsed;
            }
            // Refreshes the submenu's collection view so the reset colours appear.
            CollectionViewSource.GetDefaultView(navigationFrameModel.SubElements).Refresh();
        }

        public NavigationFrameModel GetPictureSearchNavigationFrameModel()
        {
            // Throws InvalidOperationException when no application-search entry was added.
            return ViewModels.First(x => (x.ViewModel is PictureSearchViewModel));

        }

        public void ClearViewModels()
        {
            // Does not refresh the view; the caller rebuilds the menu and then calls
            // RefreshViewModels.
            ViewModels.Clear();
        }

        public void RefreshViewModels()
        {
            CollectionViewSource.GetDefaultView(ViewModels).Refresh();
            BackButtonVisibility = Visibility.Hidden;
            BackLabel = CatalogueResource.Back + " <";
        }

        /// <summary>
        /// Truncates the path at the first entry sharing the new item's parent, then appends the
        /// item. With [A, B], where B is under A, selecting D under A leaves [A, D]. Selecting
        /// another level-1 item C, which shares A's parent, leaves [C].
        /// </summary>
        private void AddToHistory(NavigationFrameModel selectedItem)
        {
            if (_history.Any(h => h.Parent == selectedItem.Parent))
            {
                int index = _history.IndexOf(_history.First(h => h.Parent == selectedItem.Parent));
                // Removes from the end until the last remaining entry lies before the matched
                // index.
                while (_history.Any() && _history.IndexOf(_history.Last()) >= index)
                {
                    _history.Remove(_history.Last());
                }
            }
            _history.Add(selectedItem);
        }

        private void Back()
        {
            // Returning from an article page leaves the history untouched and hides the button
            // only when no path remains.
            if (CurrentViewModel is ArticlePageViewModel)
            {
                CurrentViewModel = _lastViewModel;

                if (!_history.Any())
                {
                    BackButtonVisibility = Visibility.Hidden;
                }
                return;
            }
            if (CurrentViewModel is LedStripConfiguratorViewModel)
            {
                CurrentViewModel = _callSourceViewModel;
                if (!_history.Any())
                {
                    BackButtonVisibility = Visibility.Hidden;
                }
                return;
            }
            // With several entries, the last is dropped and the previous item reloaded;
            // AddToHistory then replaces that same entry. With one entry, its parent main item is
            // loaded, which restarts history and hides the button.
            if (_history.Any())
            {
                if (_history.Count > 1)
                {
                    _history.Remove(_history.Last());
                    LoadSubMenuViewModel(_history.Last());
                }
                else
                {
                    LoadViewModel(_history.First().Parent.ViewModel);
                }
            }
        }

        /// <summary>
        /// Each call resolves a new article page from the kernel and shows the article in it.
        /// </summary>
        public void LoadArticlePageViewModel(Dial.PlugInComponents.Model.Article article)
        {
            BackButtonVisibility = Visibility.Visible;
            var newModel = Modules.Kernel.GetInstance().Get<ArticlePageViewModel>();
            newModel.ShowArticle(article);
            // Opening an article from an article page keeps the view before it as the Back target.
            if (!(CurrentViewModel is ArticlePageViewModel))
                _lastViewModel = CurrentViewModel;
            CurrentViewModel = newModel;
        }

        public void LoadArticlePageViewModel(Dial.PlugInComponents.Model.Article article, int selectedEquipmentId)
        {
            BackButtonVisibility = Visibility.Visible;
            var newModel = Modules.Kernel.GetInstance().Get<ArticlePageViewModel>();
            newModel.ShowArticle(article, selectedEquipmentId);
            if (!(CurrentViewModel is ArticlePageViewModel))
                _lastViewModel = CurrentViewModel;
            CurrentViewModel = newModel;
        }

        public void LoadArticlePageViewModel(Dial.PlugInComponents.Model.Article article, Article structureArticle)
        {
            BackButtonVisibility = Visibility.Visible;
            var newModel = Modules.Kernel.GetInstance().Get<ArticlePageViewModel>();
            newModel.ShowArticle(article, structureArticle);
            if (!(CurrentViewModel is ArticlePageViewModel))
                _lastViewModel = CurrentViewModel;
            CurrentViewModel = newModel;
        }

        
        /// <summary>
        /// Shows the given articles in a view model resolved from the kernel. The history entry is
        /// tied to the current view's menu item, and First throws if the current view is not a menu
        /// entry.
        /// </summary>
        public void ShowArticles(List<Dial.PlugInComponents.Model.Article> articles)
        {
            BackButtonVisibility = Visibility.Visible;

            var newModel = Modules.Kernel.GetInstance().Get<PictureSearchViewModel>();
            newModel.LoadArticles(articles);

            var parent = ViewModels.First(x => x.ViewModel == CurrentViewModel);
            _history.Add(new NavigationFrameModel(newModel, parent));

            CurrentViewModel = newModel;
        }

        /// <summary>
        /// LoadViewModel runs Reset on the configurator, so PreselectStrip is called after it.
        /// </summary>
        public void LoadConfiguratorAndSelectStrip(int articleId)
        {
            var configuratorMenu = ViewModels.FirstOrDefault(v => v.ViewModel is LedStripConfiguratorViewModel);
            var configurator = (LedStripConfiguratorViewModel)configuratorMenu.ViewModel;

            LoadViewModel(configurator);
            configurator.PreselectStrip(articleId);
        }
    }
}
