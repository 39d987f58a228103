/*
 * Backs an article detail page by holding the shown article's name, description, light
 * distribution image, pictures and details, and by exposing commands that send it to DIALux,
 * export photometry, ULD, IFC or a data sheet, open it on a website or open a configurator. A
 * public ShowArticle overload must run before any command, because every command reads the stored
 * article. The catalogue overloads work from the article and an optional equipment id. The
 * structure overload also keeps a Structure.Article, which the send and photometry commands then
 * prefer. For single-LEO articles with several equipments, a list keyed by equipment NodeId is
 * built, and its selected pair drives the details, sending, photometry and data sheet.
 */
using Dial.PlugInComponents.Model;
using Force.DeepCloner;
using Ninject;
using Ninject.Parameters;
using PremiumPlugInTemplate.Controller;
using PremiumPlugInTemplate.Model;
using PremiumPlugInTemplate.Repository;
using PremiumPlugInTemplate.Resources;
using Structure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Article = Dial.PlugInComponents.Model.Article;
using Equipment = Dial.PlugInComponents.Model.Equipment;

namespace PremiumPlugInTemplate.ViewModel
{
    class ArticlePageViewModel :
        ViewModelBase,
        IArticleViewModel
    {
        private IDatabaseAccess _databaseAccess;
        private IPictureRepository _pictureRepository;
        private IDataSheetRepository _dataSheetRepository;
        private IWebsiteLinkController _websiteLinkController;
        private INavigationFrameViewModel _navigationFrameViewModel;
        private Dial.Infrastructure.Logging.ILogger _logger;
        private Article _article;
        /// <summary>
        /// Non-null only after the structure overload of ShowArticle; the catalogue overload resets
        /// it to null so that later commands take the catalogue path.
        /// </summary>
        private Structure.Article _structureArticle;
        /// <summary>
        /// Created and started in the constructor, then ticks for the life of this instance.
        /// </summary>
        private DispatcherTimer _timer;
        private IfcExport _ifcExport;
        private bool _dialuxButtonEnabled;
        private bool _ifcButtonEnabled;
        /// <summary>
        /// Holds a boxed KeyValuePair&lt;int, string&gt; taken from Equipment, or null when no
        /// equipment list is shown; commands unbox it to read the equipment NodeId.
        /// </summary>
        private object _selectedEquipment;
        private ArticleDetailsViewModel _articleDetails;

        public string ArticleName { get; set; }
        public string ArticleDescription { get; set; }
        public ImageSource Ldc { get; set; }
        public PictureViewerViewModel PictureViewer { get; set; }
        public ICommand SendToDialuxCommand { get; set; }
        public ICommand ExportPhotometryCommand { get; set; }
        public ICommand ExportUldCommand { get; set; }
        public ICommand ViewDataSheetCommand { get; set; }
        public ICommand OpenArticleOnWebsiteCommand { get; set; }
        public ICommand ExportIfcCommand { get; set; }
        public ICommand ConfigureProductCommand { get; set; }
        public ICommand EquipmentSelectionChangedCommand { get; set; }
        public Visibility WebsiteLinkVisibility { get; set; }
        public Visibility ConfiguratorButtonVisibility { get; set; }
        public Visibility RolfButtonVisibility { get; set; }
        public int ButtonHeight { get; set; }
        public Thickness ButtonMargin { get; set; }
        /// <summary>
        /// Key is the equipment NodeId; value is a label built from its first lamp, e.g. "3000K,
        /// 10W, CRI 80".
        /// </summary>
        public Dictionary<int, string> Equipment { get; set; }
        public Visibility EquipmentSelectionVisibility { get; set; }

        public bool DialuxButtonEnabled
        {
            get { return _dialuxButtonEnabled; }
            set
            {
                _dialuxButtonEnabled = value;
                RaisePropertyChanged(() => DialuxButtonEnabled);
            }
        }

        public bool IfcButtonEnabled
        {
            get { return _ifcButtonEnabled; }
            set
            {
                _ifcButtonEnabled = value;
                RaisePropertyChanged(() => IfcButtonEnabled);
            }
        }

        //Dictionary<int, string> requires a type; for WPF SelectedItem when Dictionary is bound as ItemsSource, should also be a <int, string> KeyValuePair - so we need to set SelectedItem to an object.
        public object SelectedEquipment
        {
            get { return _selectedEquipment; }
            set { _selectedEquipment = value; RaisePropertyChanged(() => SelectedEquipment); }
        }

        public ArticleDetailsViewModel ArticleDetails
        {
            get { return _articleDetails; }
            set { _articleDetails = value; RaisePropertyChanged(() => ArticleDetails); }
        }
        
        public ArticlePageViewModel(IDatabaseAccess databaseAccess, IPictureRepository pictureRepository, Controller.ILoggingController loggingController, IDataSheetRepository dataSheetRepository, IWebsiteLinkController websiteLinkController, INavigationFrameViewModel navigationFrameViewModel)
        {
            this._databaseAccess = databaseAccess;
            this._pictureRepository = pictureRepository;
            this._dataSheetRepository = dataSheetRepository;

            // The same logger is handed to IfcExport on the next step, so export messages are
            // logged under this type.
            this._logger = loggingController.Factory.CreateForType<ArticlePageViewModel>();
            this._websiteLinkController = websiteLinkController;
            this._navigationFrameViewModel = navigationFrameViewModel;
            this._ifcExport = new IfcExport(_logger);

            ConfigureButtons();

            SendToDialuxCommand = new RelayCommand(x => { SendToDialux(); });
            ExportPhotometryCommand = new RelayCommand(x => { ExportPhotometry(); });
            ExportUldCommand = new RelayCommand(x => { ExportUld(); });
            ViewDataSheetCommand = new RelayCommand(x => { ViewDataSheet(); });
            OpenArticleOnWebsiteCommand = new RelayCommand(x => { OpenArticleOnWebsite(); });
            ExportIfcCommand = new RelayCommand(x => { ExportIfc(); });
            ConfigureProductCommand = new RelayCommand(x => { ConfigureProduct(); });
            EquipmentSelectionChangedCommand = new RelayCommand(x => { EquipmentSelectionChanged(); });

            // Starting here lets the DIALux button state follow the process from the moment the
            // page exists, before any article is shown.
            StartDialuxTimer();

            // Boolean.Parse accepts "true" or "false" in any case and throws on any other text;
            // when the setting is false the button keeps its default of disabled.
            if (Boolean.Parse(Configuration.IfcExport))
            {
                IfcButtonEnabled = true;
            }
        }

        private void ConfigureButtons()
        {
            // Compared lower-cased, so "True" also selects the compact layout of 41 high with a 3
            // bottom margin; any other value gives 51 high with a 6 margin.
            if (Configuration.ShowSixArticleActionButtons.ToLower().Equals("true"))
            {
                ButtonHeight = 41;
                ButtonMargin = new Thickness(0, 0, 0, 3);
            }
            else
            {
                ButtonHeight = 51;
                ButtonMargin = new Thickness(0, 0, 0, 6);
            }
        }

        private void StartDialuxTimer()
        {
            _timer = new DispatcherTimer();
            _timer.Tick += delegate
            {
                // Runs on the UI thread because DispatcherTimer ticks through the dispatcher; any
                // running process with this exact name enables the button.
                DialuxButtonEnabled = System.Diagnostics.Process.GetProcessesByName("DIALux").Any();
            };
            // Arguments are days, hours, minutes, seconds and milliseconds, so the check repeats
            // every 100 ms, about ten times a second.
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            _timer.Start();
        }

        public void ShowArticle(Article article)
        {
            // An id of 0 makes LoadEquipment select the first list entry.
            ShowArticle(article, 0);
        }

        public void ShowArticle(Article article, int selectedEquipmentId)
        {
            _article = article;
            // Cleared so that SendToDialux and ExportPhotometry use the catalogue article instead
            // of a structure article left from an earlier call.
            _structureArticle = null;
            Ldc = _pictureRepository.GetLdc(_article.Ldc, 216);

            if (Configuration.LEDStripConfigurator.ToLower().Equals("true"))
            {
                // Shows the configurator only when the configured group holds an element whose
                // SortNo equals the configured number, which is parsed with Convert.ToInt32 for
                // each element tested.
                ConfiguratorButtonVisibility = _article.Groups[Configuration.LEDStripConfiguratorGroup].Elements.Any(e => e.Value.SortNo == Convert.ToInt32(Configuration.LEDStripConfiguratorGroupElementSortNumber)) ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                ConfiguratorButtonVisibility = Visibility.Collapsed;
            }

            ShowArticle(selectedEquipmentId);
        }

        public void ShowArticle(Article article, Structure.Article structureArticle)
        {
            _article = article;
            _structureArticle = structureArticle;
            // Takes the first geometry combination, its first geometry cast to
            // PhotometricGeometry, and that geometry's first file; an empty collection gives a
            // NullReferenceException, and a non-photometric geometry gives an
            // InvalidCastException.
            var firstFile = (((PhotometricGeometry)structureArticle.GeometryCombis.FirstOrDefault().Geometries.FirstOrDefault()).Files.FirstOrDefault());
            var image = _databaseAccess.GetLightDist(firstFile, 216);
            Ldc = _pictureRepository.GetImageSourceFromFile(image);
            // Set after the shared steps so that the configurator stays hidden for structure
            // articles in every case.
            ShowArticle(0);
            ConfiguratorButtonVisibility = Visibility.Collapsed;
        }

        private void ShowArticle(int selectedEquipmentId)
        {
            ArticleName = _article.Name;
            ArticleDescription = _article.DescriptionText;
            ArticleDetails = new ArticleDetailsViewModel(_article);
            // A new viewer is resolved from the kernel for each article shown, rather than reused.
            PictureViewer = Modules.Kernel.GetInstance().Get<PictureViewerViewModel>();
            PictureViewer.LoadArticlePictures(_article);

            // Hidden keeps the link's layout space, unlike the Collapsed used for the other
            // buttons.
            WebsiteLinkVisibility = _websiteLinkController.WebsiteLinkAvailable(_article) ? Visibility.Visible : Visibility.Hidden;
            // ContainsKey is tested first so that the indexer is only read when the key exists; a
            // blank value also hides the button.
            RolfButtonVisibility = _article.AdditionalInfos.ContainsKey("AdditionalFile1") && !string.IsNullOrWhiteSpace(_article.AdditionalInfos["AdditionalFile1"]) ? Visibility.Visible : Visibility.Collapsed;

            LoadEquipment(selectedEquipmentId);
        }

        private void LoadEquipment(int selectedEquipmentId)
        {
            // The list is offered only for exactly one LEO with at least two equipments; otherwise
            // the selection is null and every command acts on the whole article.
            if (_article.NrLeos == 1 && _article.Equipments.Count > 1)
            {
                Dictionary<int, string> equipments = new Dictionary<int, string>();
                // Sorted by the first lamp's colour temperature read as a number, then power, then
                // colour index; e.g. 4000/10, 3000/20 and 3000/10 become 3000K 10W, 3000K 20W,
                // 4000K 10W. Add throws if two equipments share a NodeId.
                foreach (Equipment e in _article.Equipments.OrderBy(e => Convert.ToDouble(e.Lamps.First().ColorTemperature)).ThenBy(e => e.Lamps.First().Power).ThenBy(e => e.Lamps.First().ColorIndex))
                {
                    equipments.Add(e.NodeId, string.Format("{0}K, {1}W, CRI {2}", e.Lamps.First().ColorTemperature, e.Lamps.First().Power, e.Lamps.First().ColorIndex));
                }
                Equipment = equipments;

                // First with a predicate throws InvalidOperationException when the requested id is
                // not in the list.
                SelectedEquipment = (selectedEquipmentId == 0) ? Equipment.First() : Equipment.First(e => e.Key == selectedEquipmentId);
                // Called directly because assigning SelectedEquipment does not run the command,
                // and the details must show the selected lamp right away.
                EquipmentSelectionChanged();
                EquipmentSelectionVisibility = Visibility.Visible;
            }
            else
            {
                SelectedEquipment = null;
                EquipmentSelectionVisibility = Visibility.Collapsed;
            }
        }

        private void SendToDialux()
        {
            // Structure articles are sent only when ULDEngine finds no invalid photometry;
            // otherwise the command does nothing.
            if (_structureArticle != null)
            {
                if (!ULDEngine.HasArticleInvalidPhotometries(_structureArticle))
                {
                    ULDEngine.CreateULDAndSendToProject(_structureArticle, false);
                }
            }
            else
            {
                if (SelectedEquipment != null)
                {
                    KeyValuePair<int, string> equipment = (KeyValuePair<int, string>)SelectedEquipment;
                    // Sends the equipment NodeId together with the name of that equipment's first
                    // lamp.
                    _databaseAccess.SendToDialux(_article, equipment.Key, _article.Equipments.First(e => e.NodeId == equipment.Key).Lamps.First().Name);
                }
                else
                    _databaseAccess.SendToDialux(_article);
            }
        }

        public event Action<IfcExportProgress> IfcExportProgressChanged;
        private void ExportIfc()
        {
            // Passes two callbacks to the export: the first raises a visible progress carrying the
            // connecting message, and the second hides it with an empty message. The
            // null-conditional call makes both safe to run when nobody listens.
            _ifcExport.ExportIfcFile(_article, _databaseAccess.Dba,
                () => { IfcExportProgressChanged?.Invoke(new IfcExportProgress { NumberOfArticles = 5, ProgressMessage = CatalogueResource.IfcExportConnectingMessage, IsVisible = System.Windows.Visibility.Visible }); },
                () => { IfcExportProgressChanged?.Invoke(new IfcExportProgress { NumberOfArticles = 5, ProgressMessage = string.Empty, IsVisible = System.Windows.Visibility.Hidden }); });
        }

        private void ExportPhotometry()
        {
            // Follows the same branches as SendToDialux: a valid structure article first, then the
            // selected equipment, then the whole article.
            if (_structureArticle != null)
            {
                if (!ULDEngine.HasArticleInvalidPhotometries(_structureArticle))
                {
                    _databaseAccess.ExportPhotometry(_structureArticle);
                }
            }
            else
            {
                if (SelectedEquipment != null)
                {
                    KeyValuePair<int, string> equipment = (KeyValuePair<int, string>)SelectedEquipment;
                    _databaseAccess.ExportPhotometry(_article, equipment.Key, _article.Equipments.First(e => e.NodeId == equipment.Key).Lamps.First().Name);
                }
                else
                    _databaseAccess.ExportPhotometry(_article);
            }
            
        }

        private void ExportUld()
        {
            // Always exports the whole article, whatever equipment is selected and whether a
            // structure article is set.
            _databaseAccess.ExportRolf(_article);
        }

        private void ViewDataSheet()
        {
            //To return data for a specific equipment, the clicked NodeId will be this parent article NodeId, not the equipment NodeId.
            //Therefore we must clone the article, search article equipment for the requested equipment nodeId, create a new article and replace its lamp with the selected one.

            if (SelectedEquipment != null)
            {
                Lamp selectedLamp = _article.Equipments.First(e => e.NodeId == ((KeyValuePair<int, string>)SelectedEquipment).Key).Lamps.First();
                // Clones the article held in _databaseAccess under the same NodeId, so the stored
                // article and _article are not changed when the number, flux, power and lamps are
                // replaced below.
                Article equipmentAsArticle = _databaseAccess.Articles[_article.NodeId].DeepClone();
                equipmentAsArticle.Number = selectedLamp.Name;
                equipmentAsArticle.TotalFlux = selectedLamp.Flux;
                equipmentAsArticle.Power = selectedLamp.Power;
                equipmentAsArticle.Lamps.Clear();
                equipmentAsArticle.Lamps.Add(selectedLamp.DeepClone());

                // The lamp's flux is passed again alongside the modified clone.
                _dataSheetRepository.ExportDataSheet(equipmentAsArticle, selectedLamp.Flux, true);
            }
            else
            {
                _dataSheetRepository.ExportDataSheet(_article);
            }
        }

        private void OpenArticleOnWebsite()
        {
            _websiteLinkController.OpenArticleOnWebsite(_article);
        }

        private void ConfigureProduct()
        {
            // The configurator is opened with the shown article's NodeId.
            _navigationFrameViewModel.LoadConfiguratorAndSelectStrip(_article.NodeId);
        }

        private void EquipmentSelectionChanged()
        {
            // With no list shown the selection is null and the details built in ShowArticle stay
            // unchanged.
            if (SelectedEquipment != null)
            {
                Lamp lamp = _article.Equipments.First(e => e.NodeId == ((KeyValuePair<int, string>)SelectedEquipment).Key).Lamps.First();
                // Builds the details from the article with the selected lamp's name, power, flux,
                // colour temperature and colour index, replacing the previous details object.
                ArticleDetails = new ArticleDetailsViewModel(_article, lamp.Name, lamp.Power, lamp.Flux, lamp.ColorTemperature, lamp.ColorIndex);
            }
        }
    }
}
