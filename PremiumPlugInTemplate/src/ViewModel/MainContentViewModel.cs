/*
 * Builds the plug-in's main window state: it takes the region list and window title from
 * configuration and the database access, creates the website, language and region commands, and
 * fills the navigation frame with its menu entries. The constructor calls
 * InitializeNavigationMenu, which resolves each child view model from the Ninject kernel, adds the
 * entries in menu order, builds the application-search submenu and then opens the start page or
 * first entry. A language or region switch subscribes ReloadGui to ArticlesRead before asking the
 * database access to change. When articles have been read, ReloadGui unsubscribes and rebuilds the
 * menu on the UI thread. Export progress from the specification search and the article page is
 * forwarded into the Ifc property.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using Dial.PlugInComponents.Model;
using Ninject;
using PremiumPlugInTemplate.Model;
using PremiumPlugInTemplate.Resources;
using PremiumPlugInTemplate.Controller;
using PremiumPlugInTemplate.Repository;

namespace PremiumPlugInTemplate.ViewModel
{
    /// <summary>
    /// This class is the ViewModel for the MainContentView. It contains all staff to use the MainContentView like Methods for Validation or Data conversion, Commands or Properties.
    /// Technically it inherits the PropertyChanged Event which enable properties to notify the view that the data changed.
    /// </summary>
    internal class MainContentViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Stays null unless regionalization is enabled and the database access reports at least
        /// one region.
        /// </summary>
        private List<Region> _regions;
        private Region _selectedRegion;
        private IDatabaseAccess _databaseAccess;
        private ISearchController _searchController;
        private IDataSheetRepository _dataSheetRepository;

        #endregion

        #region Properties

        public List<Region> Regions
        {
            get { return _regions; }
            set { _regions = value; }
        }

        /// <summary>
        /// Plain property without change notification; SwitchRegion passes whatever value the view
        /// last wrote here.
        /// </summary>
        public Region SelectedRegion
        {
            get { return _selectedRegion; }
            set { _selectedRegion = value; }
        }

        public ICommand OpenWebsiteCommand { get; set; }
        public ICommand SwitchLanguageCommand { get; set; }
        public ICommand SwitchRegionCommand { get; set; }

        public string WindowTitle { get; set; }

        public INavigationFrameViewModel NavigationFrame { get; set; }

        #endregion

        #region Constructors

        public MainContentViewModel(IDatabaseAccess databaseAccess, ISearchController searchController, INavigationFrameViewModel navigationFrameViewModel, IDataSheetRepository dataSheetRepository)
        {

            _databaseAccess = databaseAccess;
            _searchController = searchController;
            _dataSheetRepository = dataSheetRepository;

            // bool.Parse accepts only "true" or "false" in any casing and throws FormatException
            // for anything else, including null.
            if (bool.Parse(Configuration.Regionalization) && _databaseAccess.Regions != null && _databaseAccess.Regions.Any())
            {
                // The dictionary's values are copied into a new list, and the first one in
                // enumeration order becomes the initial selection.
                _regions = new List<Region>(_databaseAccess.Regions.Values.ToList());
                _selectedRegion = _regions.FirstOrDefault();
            }

            WindowTitle = Configuration.WindowTitle;
            OpenWebsiteCommand = new RelayCommand(x => OpenManufacturerWebsite());
            // SwitchLanguage receives the command parameter as the language id, while the other
            // two commands ignore their parameter.
            SwitchLanguageCommand = new RelayCommand(SwitchLanguage);
            SwitchRegionCommand = new RelayCommand(p => SwitchRegion());
            InitializeNavigationMenu(navigationFrameViewModel);
        }

        #endregion

        private void InitializeNavigationMenu(INavigationFrameViewModel navigationFrame)
        {
            // All child view models are resolved before any entry is added. The article page is
            // never put in the menu and is resolved here only so its export progress can be
            // observed.
            PictureSearchViewModel pictureSearchViewModel = Modules.Kernel.GetInstance().Get<PictureSearchViewModel>();
            ProductFamilySearchViewModel productFamilySearchViewModel = Modules.Kernel.GetInstance().Get<ProductFamilySearchViewModel>();
            SpecificationSearchViewModel specSearchViewModel = Modules.Kernel.GetInstance().Get<SpecificationSearchViewModel>();
            UpdateViewModel updateViewModel = Modules.Kernel.GetInstance().Get<UpdateViewModel>();
            ManufacturerViewModel manufacturerViewModel = Modules.Kernel.GetInstance().Get<ManufacturerViewModel>();
            ArticlePageViewModel articlePageViewModel = Modules.Kernel.GetInstance().Get<ArticlePageViewModel>();

            // Entries appear in the order of these calls. The application-search entry must exist
            // before LoadPictureSearchSubmenu, because GetPictureSearchNavigationFrameModel throws
            // when it is missing.
            navigationFrame.AddViewModel(pictureSearchViewModel, CatalogueResource.SearchByApplication);
            navigationFrame.AddViewModel(productFamilySearchViewModel, CatalogueResource.SearchByProductFamily);
            navigationFrame.AddViewModel(specSearchViewModel, CatalogueResource.SearchBySpecifications);

            // Case-insensitive comparison with "true", so a value such as "1" leaves the
            // configurator out of the menu.
            if (Configuration.LEDStripConfigurator.ToLower().Equals("true"))
            {
                LedStripConfiguratorViewModel ledStripConfiguratorViewModel = Modules.Kernel.GetInstance().Get<LedStripConfiguratorViewModel>();
                navigationFrame.AddViewModel(ledStripConfiguratorViewModel, CatalogueResource.Configurator);
            }

            navigationFrame.AddViewModel(updateViewModel, CatalogueResource.Update);
            navigationFrame.AddViewModel(manufacturerViewModel, CatalogueResource.Manufacturer);
            LoadPictureSearchSubmenu(navigationFrame);

            LoadStartPage(navigationFrame);

            this.NavigationFrame = navigationFrame;

            // Resets progress whenever the menu is built; the setter raises PropertyChanged.
            Ifc = new IfcExportProgress
            {
            	NumberOfArticles = 100
            };

            // Each progress event replaces Ifc, so the view sees every update through
            // PropertyChanged.
            specSearchViewModel.IfcExportProgressChanged += (args) => Ifc = args;
            articlePageViewModel.IfcExportProgressChanged += (args) => Ifc = args;
        }

        private void LoadStartPage(INavigationFrameViewModel navigationFrame)
        {
            // Convert.ToBoolean on a string accepts "true" or "false" in any casing and returns
            // false for null.
            if (Convert.ToBoolean(Configuration.ShowStartPage))
            {
                navigationFrame.LoadStartPage();
            } else
            {
                navigationFrame.LoadFirst();
            }
        }

        /// <summary>
        /// loads subitems(group elements/productfamilies) for the main menu item search by application and adds child models to the submenu
        /// </summary>
        /// <param name="navigationFrame">wich provides the model properties</param>
        private void LoadPictureSearchSubmenu(INavigationFrameViewModel navigationFrame)
        {
            NavigationFrameModel pictureSearchModel = navigationFrame.GetPictureSearchNavigationFrameModel();
            // Level-1 group elements become submenu items under application search. Each of those
            // items then gets its own level-2 children, looked up by the item's Name.
            List<GroupElement> mainNames = _searchController.GetLevel1Elements();
            navigationFrame.AddSubElementsToNavigationFrameModel(mainNames, pictureSearchModel);

            // An item whose level-2 list is null or empty stays a leaf; clicking it makes the
            // frame load articles by parent name and item name.
            foreach (NavigationFrameModel mainMenuItem in pictureSearchModel.SubElements)
            {
                List<GroupElement> subMenuElements = _searchController.GetLevel2Elements(mainMenuItem.Name);
                navigationFrame.AddSubElementsToNavigationFrameModel(subMenuElements, mainMenuItem);
            }
        }

        #region ICommand handler

        private void OpenManufacturerWebsite()
        {
            try
            {
                // Any exception from starting the URL is swallowed, so a failed browser launch
                // leaves the window running.
                Process.Start(new ProcessStartInfo(CatalogueResource.ManufacturerUrl));
            }
            catch
            {
                // ignored
            }
        }

        public void OnWindowClosing(object sender, CancelEventArgs e)
        {
        }

        private void SwitchLanguage(object value)
        {
            if (value != null)
            {
                // Convert.ToInt32 throws FormatException for a non-numeric string parameter.
                int languageId = Convert.ToInt32(value);

                // The handler is attached before ChangeLanguage, so the ArticlesRead raised after
                // the change reaches ReloadGui.
                _databaseAccess.ArticlesRead += ReloadGui;
                _databaseAccess.ChangeLanguage(languageId);

            }
        }

        private void SwitchRegion()
        {
            _databaseAccess.ArticlesRead += ReloadGui;
            _databaseAccess.ChangeRegion(_selectedRegion);
        }

        private void ReloadGui()
        {
            // Detaching first means each switch triggers a single rebuild.
            _databaseAccess.ArticlesRead -= ReloadGui;

            // dispatching needed, because this callback cames from another thread
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The frame is resolved from the kernel, then cleared and refilled.
                // InitializeNavigationMenu reassigns NavigationFrame and subscribes the Ifc
                // handlers again.
                INavigationFrameViewModel navigationFrameViewModel =
                    Modules.Kernel.GetInstance().Get<INavigationFrameViewModel>();

                navigationFrameViewModel.ClearViewModels();
                InitializeNavigationMenu(navigationFrameViewModel);
                // Refreshes the menu view and resets the back button and label after the rebuild.
                navigationFrameViewModel.RefreshViewModels();
            });

        }
        #endregion

        private IfcExportProgress _ifc;

        /// <summary>
        /// Every assignment raises PropertyChanged, even if the same object is assigned again.
        /// </summary>
        public IfcExportProgress Ifc
        {
            get { return _ifc; }
            set
            {
                _ifc = value;
                RaisePropertyChanged(nameof(Ifc));
            }
        }
    }
}
