/*
 * Drives a product search screen: it keeps the search inputs (two text boxes and nine combo
 * boxes), filters the catalogue articles through the search controller, and exposes the result
 * list, the selected article's pictures and the toolbar state for binding. Any change to a combo
 * box or text search runs OnSearchCriteriaChanged. That method filters the articles, splits
 * articles with several equipments into one row per equipment in EnhanceArticles, and refills the
 * combo lists so they offer only values still present in the result. Initialize resets every
 * input, and a shared _fireSearchEvents flag stops the setters it calls from starting nested
 * searches. The toolbar commands act on SelectedArticle or SelectedArticles: sending to an
 * external application, photometry, IFC, ULD and data-sheet export, and navigation to the article
 * page, website or configurator.
 */
using Dial.PlugInComponents.Model;
using Force.DeepCloner;
using Microsoft.Win32;
using Ninject;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using PremiumPlugInTemplate.Controller;
using PremiumPlugInTemplate.Model;
using PremiumPlugInTemplate.Repository;
using PremiumPlugInTemplate.Resources;
using PremiumPlugInTemplate.Services;
using Stimulsoft.Report.Dictionary;

namespace PremiumPlugInTemplate.ViewModel
{
     /// <summary>
     /// Commands and inputs are bound by the view; the view model only reacts to property setters
     /// and command execution.
     /// </summary>
     public class SpecificationSearchViewModel : ViewModelBase
     {
          private readonly IDatabaseAccess _databaseAccess;
          private readonly ISearchController _searchController;
          private readonly IPictureRepository _pictureRepository;
          private readonly IDataSheetRepository _dataSheetRepository;
          private readonly INavigationFrameViewModel _navigationFrameViewModel;
          /// <summary>
          /// Asked both whether the selected article has a website link and to open it.
          /// </summary>
          private IWebsiteLinkController _websiteLinkController;
          /// <summary>
          /// Created in the constructor and reused for every IFC export started from
          /// ExportIfcCommand.
          /// </summary>
          private IfcExport _ifcExport;
          /// <summary>
          /// Polls every 100 ms for a running process and updates DialuxButtonEnabled; it is never
          /// stopped in the code shown.
          /// </summary>
          private System.Windows.Threading.DispatcherTimer _timer;
          /// <summary>
          /// Set in OnArticleSelected with the same rule EnhanceArticles uses to split an article
          /// into per-equipment rows: NrLeos equal to 1 and more than one equipment.
          /// </summary>
          private bool _isConfigurableProduct;

          #region Commands

          /// <summary>
          /// Bound to the text boxes' key input; TextSearch1 and TextSearch2 search only while
          /// Return is held down.
          /// </summary>
          public ICommand TextSearch1Command { get; set; }
          public ICommand TextSearch2Command { get; set; }
          /// <summary>
          /// Runs the text search unconditionally when the box loses focus, so leaving the box also
          /// applies its text.
          /// </summary>
          public ICommand TextSearch1LostFocusCommand { get; set; }
          public ICommand TextSearch2LostFocusCommand { get; set; }
          /// <summary>
          /// Opens the configurator for the selected article; ConfiguratorButtonEnabled decides in
          /// OnArticleSelected whether the button can be used.
          /// </summary>
          public ICommand ConfigureProductCommand { get; set; }
    
          #endregion

          #region Public Members:

          /// <summary>
          /// Has no change notification, so it only takes effect because ConfigureButtons sets it
          /// in the constructor, before the view binds.
          /// </summary>
          public int ButtonHeight { get; set; }
          public Thickness ButtonMargin { get; set; }

          #region  Collections: 
          /// <summary>
          /// Always replaced as a whole, sorted by base article name, by Initialize or
          /// OnSearchCriteriaChanged; rows for split articles share one BaseArticle and differ by
          /// EquipmentId.
          /// </summary>
          public IEnumerable<SpecSearchArticle> Articles
          {
               get
               {
                    return _articles;
               }
               set
          {
                    _articles = value;
                    RaisePropertyChanged("Articles");
          }
          }
        
          /// <summary>
          /// Holds at most ten rows taken from the list's selection by SelectionChanged; Initialize
          /// sets it to a one-element array holding SelectedArticle, which may be null.
          /// </summary>
          public IEnumerable<SpecSearchArticle> SelectedArticles 
          { 
               get 
               { 
                    return _selectedArticles; 
               } 
               set 
          { 
                    _selectedArticles = value;
                    RaisePropertyChanged("SelectedArticles");
          } 
          }

          private IEnumerable<SpecSearchArticle> _articles;
          
        

          private IEnumerable<SpecSearchArticle> _selectedArticles;
          #endregion

          #region Search Results

          /// <summary>
          /// Setting this also runs OnArticleSelected, so every assignment, including those from a
          /// new search, reloads the pictures and toolbar state.
          /// </summary>
          public SpecSearchArticle SelectedArticle
          {
               get { return _selectedArticle; }
               set
               {
                    _selectedArticle = value;
                    RaisePropertyChanged("SelectedArticle");
                    OnArticleSelected();
               }
          }

          #endregion

          #region  TextBox Values:

          /// <summary>
          /// Filter for the article name; the setter does not start a search, SearchForText1 does
          /// that after setting it.
          /// </summary>
          public string TextBox1Value
          {
               get { return _textBox1Value; }
               set
               {
                    _textBox1Value = value;
                    RaisePropertyChanged("TextBox1Value");
               }
          }

          /// <summary>
          /// Filter for the article number, applied in OnSearchCriteriaChanged only when not blank.
          /// </summary>
          public string TextBox2Value
          {
               get { return _textBox2Value; }
               set
               {
                    _textBox2Value = value;
                    RaisePropertyChanged("TextBox2Value");
               }
          }

          #endregion

          #region  ComboBox Values:

          /// <summary>
          /// Each combo list holds the values found in the current result plus the placeholder text
          /// from CatalogueResource added by AddDefault; FillComboBoxes rebuilds them after each
          /// search.
          /// </summary>
          public IList<string> ComboBox1Values
          {
               get { return _comboBox1Values; }
               set
               {
                    _comboBox1Values = value;
                    RaisePropertyChanged("ComboBox1Values");
               }
          }

          public IList<string> ComboBox2Values
          {
               get { return _comboBox2Values; }
               set
               {
                    _comboBox2Values = value;
                    RaisePropertyChanged("ComboBox2Values");
               }
          }

          public IList<string> ComboBox3Values
          {
               get { return _comboBox3Values; }
               set
               {
                    _comboBox3Values = value;
                    RaisePropertyChanged("ComboBox3Values");
               }
          }

          public IList<string> ComboBox4Values
          {
               get { return _comboBox4Values; }
               set
               {
                    _comboBox4Values = value;
                    RaisePropertyChanged("ComboBox4Values");
               }
          }

          public IList<string> ComboBox5Values
          {
               get { return _comboBox5Values; }
               set
               {
                    _comboBox5Values = value;
                    RaisePropertyChanged("ComboBox5Values");
               }
          }

          public IList<string> ComboBox6Values
          {
               get { return _comboBox6Values; }
               set
               {
                    _comboBox6Values = value;
                    RaisePropertyChanged("ComboBox6Values");
               }
          }

          public IList<string> ComboBox7Values
          {
               get { return _comboBox7Values; }
               set
               {
                    _comboBox7Values = value;
                    RaisePropertyChanged("ComboBox7Values");
               }
          }

          public IList<string> ComboBox8Values
          {
               get { return _comboBox8Values; }
               set
               {
                    _comboBox8Values = value;
                    RaisePropertyChanged("ComboBox8Values");
               }
          }

          public IList<string> ComboBox9Values
          {
               get { return _comboBox9Values; }
               set
               {
                    _comboBox9Values = value;
                    RaisePropertyChanged("ComboBox9Values");
               }
          }

          /// <summary>
          /// Each of the nine selection setters passes its own box name to OnSearchCriteriaChanged,
          /// so FillComboBoxes can keep that box's list intact while the other lists narrow; the
          /// call returns at once while _fireSearchEvents is false.
          /// </summary>
          public string SelectedComboBox1Value
          {
               get { return _selectedComboBox1Value; }
               set
               {
                    _selectedComboBox1Value = value;
                    RaisePropertyChanged("SelectedComboBox1Value");
                    OnSearchCriteriaChanged("ComboBox1");
               }
          }

          public string SelectedComboBox2Value
          {
               get { return _selectedComboBox2Value; }
               set
               {
                    _selectedComboBox2Value = value;
                    RaisePropertyChanged("SelectedComboBox2Value");
                    OnSearchCriteriaChanged("ComboBox2");
               }
          }

          public string SelectedComboBox3Value
          {
               get { return _selectedComboBox3Value; }
               set
               {
                    _selectedComboBox3Value = value;
                    // Box 3 feeds the group filter with key 3, while box 2 uses key 5; the box
                    // numbers do not match the group keys.
                    RaisePropertyChanged("SelectedComboBox3Value");
                    OnSearchCriteriaChanged("ComboBox3");
               }
          }

          public string SelectedComboBox4Value
          {
               get { return _selectedComboBox4Value; }
               set
               {
                    _selectedComboBox4Value = value;
                    RaisePropertyChanged("SelectedComboBox4Value");
                    OnSearchCriteriaChanged("ComboBox4");
               }
          }

          public string SelectedComboBox5Value
          {
               get { return _selectedComboBox5Value; }
               set
               {
                    _selectedComboBox5Value = value;
                    RaisePropertyChanged("SelectedComboBox5Value");
                    OnSearchCriteriaChanged("ComboBox5");
               }
          }

          public string SelectedComboBox6Value
          {
               get { return _selectedComboBox6Value; }
               set
               {
                    _selectedComboBox6Value = value;
                    RaisePropertyChanged("SelectedComboBox6Value");
                    OnSearchCriteriaChanged("ComboBox6");
               }
          }

          public string SelectedComboBox7Value
          {
               get { return _selectedComboBox7Value; }
               set
               {
                    _selectedComboBox7Value = value;
                    RaisePropertyChanged("SelectedComboBox7Value");
                    OnSearchCriteriaChanged("ComboBox7");
               }
          }

          public string SelectedComboBox8Value
          {
               get { return _selectedComboBox8Value; }
               set
               {
                    _selectedComboBox8Value = value;
                    RaisePropertyChanged("SelectedComboBox8Value");
                    OnSearchCriteriaChanged("ComboBox8");
               }
          }

          public string SelectedComboBox9Value
          {
               get { return _selectedComboBox9Value; }
               set
               {
                    _selectedComboBox9Value = value;
                    RaisePropertyChanged("SelectedComboBox9Value");
                    OnSearchCriteriaChanged("ComboBox9");
               }
          }

          #endregion

          #region  Picture Sources:

          /// <summary>
          /// Image of the selected article's light distribution curve, loaded in OnArticleSelected
          /// and cleared when no article is selected.
          /// </summary>
          public ImageSource LightDistCurve
          {
               get { return _lightDistCurve; }
               set
               {
                    _lightDistCurve = value;
                    RaisePropertyChanged("LightDistCurve");
               }
          }

          public ImageSource ProductPicture
          {
               get { return _productPicture; }
               set
               {
                    _productPicture = value;
                    RaisePropertyChanged("ProductPicture");
               }
          }

          #endregion

          #region  ToolBar

          /// <summary>
          /// Updated only by the timer tick, so it follows whether the target process is running
          /// with at most about 100 ms delay.
          /// </summary>
          public bool DialuxButtonEnabled
          {
               get { return _dialuxButtonEnabled; }
               set
               {
                    _dialuxButtonEnabled = value;
                    RaisePropertyChanged(() => DialuxButtonEnabled);
               }
          }

          /// <summary>
          /// Turned on in the constructor when configured; the IFC progress handler turns it off
          /// while a multi-file export reports progress and back on when it ends.
          /// </summary>
          public bool IfcButtonEnabled
          {
               get { return _ifcButtonEnabled; }
               set
               {
                    _ifcButtonEnabled = value;
                    RaisePropertyChanged(() => IfcButtonEnabled);
               }
          }

          /// <summary>
          /// Hidden rather than collapsed when the article has no website link, so the layout keeps
          /// its space.
          /// </summary>
          public Visibility WebsiteLinkVisibility
          {
               get { return _websiteLinkVisibility; }
               set
               {
                    _websiteLinkVisibility = value;
                    RaisePropertyChanged(() => WebsiteLinkVisibility);
               }
          }

          public string IfcExportProgress
          {
               get
               {
                    return _ifcExportProgress;
               }
               set
               {
                    _ifcExportProgress = value;
                    RaisePropertyChanged("IfcExportProgress");
               }
          }

          /// <summary>
          /// Fixed once in ConfigureButtons from configuration; ConfiguratorButtonEnabled then
          /// changes per selected article.
          /// </summary>
          public Visibility ConfiguratorButtonVisibility
          {
               get
               {
                    return _configuratorButtonVisibility;
               }
               set
               {
                    _configuratorButtonVisibility = value;
                    RaisePropertyChanged("ConfiguratorButtonVisibility");
               }
          }

          public bool ConfiguratorButtonEnabled
          {
               get
               {
                    return _configuratorButtonEnabled;
               }
               set
               {
                    _configuratorButtonEnabled = value;
                    RaisePropertyChanged("ConfiguratorButtonEnabled");
               }
          }

          /// <summary>
          /// Visible only when the selected article has a non-blank "AdditionalFile1" entry in
          /// AdditionalInfos.
          /// </summary>
          public Visibility RolfButtonVisibility
          {
               get { return _rolfButtonVisibility; }
               set
               {
                    _rolfButtonVisibility = value;
                    RaisePropertyChanged(() => RolfButtonVisibility);
               }
          }
     

          #endregion

          #endregion

          private string _textBox1Value;
          private string _textBox2Value;
          private string _ifcExportProgress;
          private ImageSource _lightDistCurve;
          private ImageSource _productPicture;
          private bool _dialuxButtonEnabled;
          private bool _ifcButtonEnabled;
          private Visibility _websiteLinkVisibility;
          private Visibility _configuratorButtonVisibility;
          private bool _configuratorButtonEnabled;
          private Visibility _rolfButtonVisibility;

          /// <summary>
          /// Dependencies are supplied by the caller, presumably the Ninject container that the
          /// file imports; the constructor also configures the buttons, wires the commands and
          /// starts the process-polling timer.
          /// </summary>
          public SpecificationSearchViewModel(IDatabaseAccess databaseAccess, ISearchController searchController,
               IPictureRepository pictureRepository, IDataSheetRepository dataSheetRepository, INavigationFrameViewModel navigationFrame, IWebsiteLinkController websiteLinkController)
          {
               _databaseAccess = databaseAccess;
               _searchController = searchController;
               _pictureRepository = pictureRepository;
               _dataSheetRepository = dataSheetRepository;
               _navigationFrameViewModel = navigationFrame;
               _websiteLinkController = websiteLinkController;
               // Passed null; the exports receive the database handle and callbacks per call
               // instead.
               _ifcExport = new IfcExport(null);

               ConfigureButtons();

               TextSearch1Command = new RelayCommand(TextSearch1);
               TextSearch2Command = new RelayCommand(TextSearch2);
               // Lost-focus commands skip the Return check and search right away with the text
               // passed as parameter.
               TextSearch1LostFocusCommand = new RelayCommand(SearchForText1);
               TextSearch2LostFocusCommand = new RelayCommand(SearchForText2);
               ConfigureProductCommand = new RelayCommand((x) => ConfigureProduct());
              

               StartDialuxTimer();

               // bool.Parse accepts only "true" or "false" (case-insensitive), so
               // Configuration.IfcExport must hold one of them; when false the IFC button keeps
               // its default disabled state.
               if (bool.Parse(Configuration.IfcExport))
               {
                    IfcButtonEnabled = true;
               }
          }

          /// <summary>
          /// Reads two configuration strings, compared case-insensitively with "true", to size the
          /// action buttons and show or hide the configurator button.
          /// </summary>
          private void ConfigureButtons()
          {
               
                // Smaller buttons when six action buttons are shown: 41 instead of 51 units high.
                if (Configuration.ShowSixArticleActionButtons.ToLower().Equals("true"))
               {
                    ButtonHeight = 41;    
               }
               else
               {
                    ButtonHeight = 51;  
               }
               ConfiguratorButtonVisibility = Configuration.LEDStripConfigurator.ToLower().Equals("true") ? Visibility.Visible : Visibility.Collapsed;
          }
         
          /// <summary>
          /// Uses a DispatcherTimer so the tick runs on the UI thread and can set the bound
          /// property directly.
          /// </summary>
          private void StartDialuxTimer()
          {
              
              _timer = new System.Windows.Threading.DispatcherTimer();
              _timer.Tick += (sender, args) =>
                    {
                         // Any process whose name matches the literal enables the button; with
                         // none running it is disabled.
                         DialuxButtonEnabled = Process.GetProcessesByName("DIALux").Any();
                    };
               // TimeSpan(days, hours, minutes, seconds, milliseconds), here 100 ms.
               _timer.Interval = new TimeSpan(0,0,0,0,100);
               _timer.Start();
          }

          #region ICommands

          /// <summary>
          /// Each read of this property builds a new RelayCommand; executing it runs Initialize,
          /// which resets every input and shows the full article list.
          /// </summary>
          public ICommand ResetSearchCommand
          {
               get
               {
                    return new RelayCommand((o) =>
                    {
                         Initialize();
                    });
               }
          }

          /// <summary>
          /// The command parameter is the list control's selected items; the rows are cast to
          /// SpecSearchArticle and capped at ten, so selecting 15 rows keeps only the first 10.
          /// </summary>
          public ICommand SelectionChanged
          {
               get
               {
                    return new RelayCommand(o =>
                    {
                         SelectedArticles = ((System.Collections.IList)o).Cast<SpecSearchArticle>().Take(10);
                    });
               }
          }

          /// <summary>
          /// Sends every selected row; like the other export commands it is enabled only when
          /// SelectedArticle is not null.
          /// </summary>
          public ICommand SendToDialuxCommand
          {
               get
               {
                    return new RelayCommand(delegate
                    {
                         if (SelectedArticles.Any())
                         {
                              foreach (var article in SelectedArticles)
                              {
                                   // EquipmentId 0 marks an unsplit article; rows made by
                                   // EnhanceArticles also pass their equipment id and the lamp
                                   // name shown as article number.
                                   if (article.EquipmentId == 0)
                                   {
                                        _databaseAccess.SendToDialux(article.BaseArticle);
                                   }
                                   else
                                   {
                                        _databaseAccess.SendToDialux(article.BaseArticle, article.EquipmentId, article.DisplayedArticleNumber);
                                   }
                              }
                         }

                    }, _ => SelectedArticle != null);

               }
          }

          /// <summary>
          /// Hands the whole selection to the database layer in one call rather than row by row.
          /// </summary>
          public ICommand ExportPhotometryCommand
          {
               get
               {
                    return new RelayCommand(delegate
                    {
                         if (SelectedArticles.Any())
                         {
                              _databaseAccess.ExportPhotometry(SelectedArticles);
                         }
                         
                    }, _ => SelectedArticle != null);
               }
          }

        /// <summary>
        /// Raised with progress objects for the view's IFC progress display: first a visible
        /// connecting message, then counts from the background worker, and finally a hidden state.
        /// </summary>
        public event Action<IfcExportProgress> IfcExportProgressChanged;
          /// <summary>
          /// Picks the export by selection size: 2 to 5 rows export as several files at once, more
          /// than 5 ask the user first, and 0 or 1 row exports only SelectedArticle.
          /// </summary>
          public ICommand ExportIfcCommand
          {
               get
               {
                    return
                         new RelayCommand(
                              delegate
                              {
                                   // The Any check is already implied by Count greater than 1; for
                                   // example 3 selected rows take this branch.
                                   if (SelectedArticles.Any() && SelectedArticles.Count()>1 && SelectedArticles.Count()<= 5)
                                   {
                                        // The worker reports progress to
                                        // backgroundWorker_ProgressChanged; the last argument is a
                                        // callback that shows the connecting message with
                                        // NumberOfArticles 5.
                                        var backgroundWorker = new BackgroundWorker();
                                        backgroundWorker.WorkerReportsProgress = true;
                                        using (backgroundWorker)
                                        {
                                            backgroundWorker.ProgressChanged += backgroundWorker_ProgressChanged;
                                                _ifcExport.ExportMultipleIfcFiles(SelectedArticles, _databaseAccess.Dba, backgroundWorker,()=> { IfcExportProgressChanged?.Invoke(new IfcExportProgress(){ NumberOfArticles = 5, ProgressMessage = CatalogueResource.IfcExportConnectingMessage, IsVisible = Visibility.Visible}); });
                                        }
                                   }
                                   else if (SelectedArticles.Count() >5 )
                                   {

                                        // For 6 or more rows the same multi-file export runs only
                                        // after the user answers Yes; No shows an aborted message
                                        // instead.
                                        if (MessageBox.Show(CatalogueResource.IfcMultipleExportMessage,
                                            CatalogueResource.IfcExportText, MessageBoxButton.YesNo,
                                            MessageBoxImage.Question) == MessageBoxResult.Yes)
                                        {
                                             var backgroundWorker = new BackgroundWorker();
                                             backgroundWorker.WorkerReportsProgress = true;
                                             using (backgroundWorker)
                                             {
                                                  backgroundWorker.ProgressChanged +=
                                                       backgroundWorker_ProgressChanged;
                                                  _ifcExport.ExportMultipleIfcFiles(SelectedArticles, _databaseAccess.Dba,
                                                       backgroundWorker, () => { IfcExportProgressChanged?.Invoke(new IfcExportProgress() { NumberOfArticles = 5, ProgressMessage = CatalogueResource.IfcExportConnectingMessage, IsVisible = Visibility.Visible }); });
                                             }
                                        }
                                        else
                                        {
                                             MessageBox.Show(CatalogueResource.IfcExportAbortedMessage,
                                            CatalogueResource.IfcExportText, MessageBoxButton.OK,
                                            MessageBoxImage.Information);
                                        }
                                   }
                                   else
                                   {
                                        // The single-file export takes two callbacks: the first
                                        // shows the connecting message, the second hides the
                                        // progress display again with an empty message.
                                        _ifcExport.ExportIfcFile(SelectedArticle.BaseArticle, _databaseAccess.Dba, () => { IfcExportProgressChanged?.Invoke(new IfcExportProgress() { NumberOfArticles = 5, ProgressMessage = CatalogueResource.IfcExportConnectingMessage, IsVisible = Visibility.Visible }); }, () => { IfcExportProgressChanged?.Invoke(new IfcExportProgress() { NumberOfArticles = 5, ProgressMessage = string.Empty, IsVisible = Visibility.Hidden }); });
                                   }
                              }, _ => SelectedArticle != null);
               }
          }

          /// <summary>
          /// Expects ProgressPercentage to be the number of files done so far and UserState to be
          /// the total article count as a boxed int.
          /// </summary>
          private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
          {
                var currentProgress = e.ProgressPercentage;
                var numberOfArticles = (int)e.UserState;
            
               // While the done count has not passed the total, the button is disabled and the
               // message reads like "IfcExportText: 2\3" for 2 of 3; a count above the total marks
               // the end.
               if (currentProgress <= numberOfArticles)
               {
                   IfcButtonEnabled = false;
                IfcExportProgressChanged?.Invoke(new IfcExportProgress(){CurrentProgress = currentProgress, NumberOfArticles = numberOfArticles, IsVisible = Visibility.Visible, ProgressMessage = CatalogueResource.IfcExportText + String.Format(": {0}\\{1}",currentProgress,numberOfArticles)});
               }
               else
               {
                   // Resets the display to hidden with 0 of 100 and enables the button again so a
                   // new export can start.
                   IfcButtonEnabled = true;
                IfcExportProgressChanged?.Invoke(new IfcExportProgress() { CurrentProgress = 0, NumberOfArticles = 100, IsVisible = Visibility.Hidden, ProgressMessage = string.Empty });
               } 
          }

               /// <summary>
               /// With more than one row selected, the base articles of all rows go out in a single
               /// list export; otherwise only SelectedArticle is exported.
               /// </summary>
               public ICommand ExportUldCommand
          {
               get
               {
                    return new RelayCommand(delegate
                    {
                         // Rows split from one article share a BaseArticle, so the list can hold
                         // the same article more than once.
                         if (SelectedArticles.Any() && SelectedArticles.Count() > 1)
                         {
                              _databaseAccess.ExportRolf(SelectedArticles.Select(a => a.BaseArticle).ToList());
                         }
                         else
                         {
                              _databaseAccess.ExportRolf(SelectedArticle.BaseArticle);
                         }
                        
                    }, _ => SelectedArticle != null);
               }
          }

          /// <summary>
          /// Builds one data sheet per selected row; unsplit rows use the base article as it is.
          /// </summary>
          public ICommand ViewDataSheetCommand
          {
               get
               {
                    return new RelayCommand(delegate
                    {
                         if (SelectedArticles.Any())
                         {
                              foreach (var specSearchArticle in SelectedArticles)
                              {
                                   if (specSearchArticle.EquipmentId == 0)
                                   {
                                        _dataSheetRepository.ExportDataSheet(specSearchArticle.BaseArticle);
                                    }
                                   else
                                   {
                                        // The deep clone lets the copy's number, flux, power and
                                        // lamps be changed for the sheet without altering the
                                        // shared catalogue article.
                                        var articleCopy = specSearchArticle.BaseArticle.DeepClone();
                                        // Finds the row's equipment by NodeId and uses its first
                                        // lamp, the same lamp EnhanceArticles took for the row's
                                        // number and flux.
                                        var lamp =
                                             specSearchArticle.BaseArticle.Equipments.First(
                                                  e => e.NodeId == specSearchArticle.EquipmentId)
                                                  .Lamps.First();

                                        articleCopy.Number = lamp.Name;
                                        articleCopy.TotalFlux = lamp.Flux;
                                        articleCopy.Power = lamp.Power;
                                        articleCopy.Lamps.Clear();
                                        articleCopy.Lamps.Add(lamp.DeepClone());
                                        // Passes the lamp flux and true as extra arguments, unlike
                                        // the unsplit call above.
                                        _dataSheetRepository.ExportDataSheet(articleCopy, lamp.Flux, true);
                                   }
                              }
                         }
                    }, _ => SelectedArticle != null);
               }
          }

          /// <summary>
          /// Enabled only with a selected article and at most one selected row; the equipment id
          /// lets the article page open on that equipment.
          /// </summary>
          public ICommand ViewOnArticlePageCommand
          {
               get
               {
                    return new RelayCommand(delegate
                    {
                         _navigationFrameViewModel.LoadArticlePageViewModel(SelectedArticle.BaseArticle, SelectedArticle.EquipmentId);
                    }, _ => SelectedArticle != null && !(SelectedArticles.Count() > 1));
               }
          }

          /// <summary>
          /// Same enable rule as ViewOnArticlePageCommand: exactly one article in view, none in a
          /// multi-selection.
          /// </summary>
          public ICommand OpenArticleOnWebsiteCommand
          {
               get
               {
                    return new RelayCommand(delegate
                    {
                         _websiteLinkController.OpenArticleOnWebsite(SelectedArticle.BaseArticle);
                    }, _ => SelectedArticle != null && !(SelectedArticles.Count() > 1));
               }
          }

          #endregion

          #region  Methods

          /// <summary>
          /// Resets the screen to all articles with no filters; returns at once if a search or
          /// reset is already running, since _fireSearchEvents is false then.
          /// </summary>
          public void Initialize()
          {
               if (!_fireSearchEvents)
               {
                    return;
               }
               // Clearing the flag here keeps the nine combo setters below from each running
               // OnSearchCriteriaChanged.
               _fireSearchEvents = false;
               
               // With regionalization on and a region chosen, only that region's articles are
               // offered; otherwise all articles from the database.
               var specificationArticles = bool.Parse(Configuration.Regionalization) && _databaseAccess.SelectedRegion != null
                    ? _databaseAccess.SelectedRegion.UsedInArticles.ToList().ConvertAll(x => new SpecSearchArticle(x))
                    : _databaseAccess.Articles.Values.ToList().ConvertAll(x => new SpecSearchArticle(x));

               // reset is true, so every split article yields a row for each equipment, ignoring
               // any combo selection still set from before.
               var enhancedSpecificationArticles = EnhanceArticles(specificationArticles, true);
               Articles = enhancedSpecificationArticles.OrderBy(a => a.BaseArticle.Name);
               // Null when there are no articles at all; the commands need a selected article.
               SelectedArticle = Articles.FirstOrDefault();
               // Replaces any earlier multi-selection with the new first row.
               SelectedArticles = new[] {SelectedArticle};
           
               // Empty box name rebuilds every combo list from the full article set.
               FillComboBoxes(Articles.Select(x=>x.BaseArticle).ToList(), string.Empty);

               // Each box is set to its placeholder text, which FillComboBoxes and EnhanceArticles
               // treat as no selection.
               SelectedComboBox1Value = CatalogueResource.ComboBox1Text;
               SelectedComboBox2Value = CatalogueResource.ComboBox2Text;
               SelectedComboBox3Value = CatalogueResource.ComboBox3Text;
               SelectedComboBox4Value = CatalogueResource.ComboBox4Text;
               SelectedComboBox5Value = CatalogueResource.ComboBox5Text;
               SelectedComboBox6Value = CatalogueResource.ComboBox6Text;
               SelectedComboBox7Value = CatalogueResource.ComboBox7Text;
               SelectedComboBox8Value = CatalogueResource.ComboBox8Text;
               SelectedComboBox9Value = CatalogueResource.ComboBox9Text;

               TextBox1Value = string.Empty;
               TextBox2Value = string.Empty;
               // Searching is allowed again only after all inputs are reset.
               _fireSearchEvents = true;
          }

          /// <summary>
          /// Rebuilds the combo lists from the given articles; comboBox names the box the user just
          /// changed, or is empty to rebuild all lists without colour or CRI cross-filtering.
          /// </summary>
          private void FillComboBoxes(IList<Article> articles, string comboBox)
          {
               var colorTemperature = string.Empty;
               // A chosen colour temperature loses its "K" and spaces, so "3000 K" becomes "3000",
               // and then narrows the CRI list below.
               if (SelectedComboBox4Value != null && SelectedComboBox4Value != CatalogueResource.ComboBox4Text && !string.IsNullOrEmpty(comboBox))
               {
                    colorTemperature = SelectedComboBox4Value.Replace("K", "").Trim();
               }

               var cri = string.Empty;
               // A chosen CRI value narrows the colour temperature list, so boxes 4 and 5 each
               // offer only values that combine with the other's choice.
               if (SelectedComboBox5Value != null  && SelectedComboBox5Value != CatalogueResource.ComboBox5Text && !string.IsNullOrEmpty(comboBox))
               {
                    cri = SelectedComboBox5Value;
               }

               // The box just changed keeps its list while it holds a real value, so the user can
               // still switch to another option; its list is rebuilt only if it was set back to
               // the placeholder.
               if (!comboBox.Equals("ComboBox1") || SelectedComboBox1Value == CatalogueResource.ComboBox1Text)
               {

                    // The number after the articles is the group key; the boxes map to keys 2, 5,
                    // 3, 4, 6 and 1, with boxes 4, 5 and 8 using their own lookups.
                    ComboBox1Values = _searchController.Get.GroupNames(articles, 2).AddDefault(CatalogueResource.ComboBox1Text);
               }

               if (!comboBox.Equals("ComboBox2") || SelectedComboBox2Value == CatalogueResource.ComboBox2Text)
               {
                    ComboBox2Values = _searchController.Get.GroupNames(articles, 5).AddDefault(CatalogueResource.ComboBox2Text);
               }

               if (!comboBox.Equals("ComboBox3") || SelectedComboBox3Value == CatalogueResource.ComboBox3Text)
               {
                    ComboBox3Values = _searchController.Get.GroupNames(articles, 3).AddDefault(CatalogueResource.ComboBox3Text);
               }

               if (!comboBox.Equals("ComboBox4") || SelectedComboBox4Value == CatalogueResource.ComboBox4Text)
               {
                    ComboBox4Values = _searchController.Get.ColorTemperature(articles, cri).AddDefault(CatalogueResource.ComboBox4Text);
               }

               if (!comboBox.Equals("ComboBox5") || SelectedComboBox5Value == CatalogueResource.ComboBox5Text)
               {
                    ComboBox5Values = _searchController.Get.Cri(articles, colorTemperature).AddDefault(CatalogueResource.ComboBox5Text);
               }

               if (!comboBox.Equals("ComboBox6") || SelectedComboBox6Value == CatalogueResource.ComboBox6Text)
               {
                    ComboBox6Values = _searchController.Get.GroupNames(articles, 4).AddDefault(CatalogueResource.ComboBox6Text);
               }

               if (!comboBox.Equals("ComboBox7") || SelectedComboBox7Value == CatalogueResource.ComboBox7Text)
               {
                    ComboBox7Values = _searchController.Get.GroupNames(articles, 6).AddDefault(CatalogueResource.ComboBox7Text);
               }

               if (!comboBox.Equals("ComboBox8") || SelectedComboBox8Value == CatalogueResource.ComboBox8Text)
               {
                    ComboBox8Values = _searchController.Get.Protection(articles).AddDefault(CatalogueResource.ComboBox8Text);
               }

               if (!comboBox.Equals("ComboBox9") || SelectedComboBox9Value == CatalogueResource.ComboBox9Text)
               {
                    ComboBox9Values = _searchController.Get.GroupNames(articles, 1).AddDefault(CatalogueResource.ComboBox9Text);
               }
          }

          /// <summary>
          /// Used by the text searches, which pass no box name, so FillComboBoxes rebuilds every
          /// list.
          /// </summary>
          private void OnSearchCriteriaChanged()
          {
               OnSearchCriteriaChanged(string.Empty);
          }

          /// <summary>
          /// Runs a full search from the current inputs: text filters, then all nine combo filters
          /// in box order, per-equipment splitting, sorting, and refilling the combo lists.
          /// </summary>
          private void OnSearchCriteriaChanged(string comboBox)
          {
               if (!_fireSearchEvents)
               {
                    return;
               }
               // Guards against re-entry, since setting SelectedArticle and the lists below can
               // run code that would start another search.
               _fireSearchEvents = false;

               // Same article source as Initialize, here ordered by article number before
               // filtering.
               IList<Article> articles = bool.Parse(Configuration.Regionalization) && _databaseAccess.SelectedRegion != null
                    ? _databaseAccess.SelectedRegion.UsedInArticles.OrderBy(a => a.Number).ToList()
                    : _databaseAccess.Articles.Values.OrderBy(a => a.Number).ToList();

               // Blank or whitespace text skips the filter, so an empty text box matches every
               // article.
               if (!string.IsNullOrWhiteSpace(TextBox1Value))
               {
                    articles = _searchController.FilterBy.ArticleName(articles, TextBox1Value);
               }
               if (!string.IsNullOrWhiteSpace(TextBox2Value))
               {
                    articles = _searchController.FilterBy.ArticleNumber(articles, TextBox2Value);
               }
               // Each filter gets the box's current list and selection; the group keys match those
               // used in FillComboBoxes for the same box.
               articles = _searchController.FilterBy.GroupName(articles, 2, ComboBox1Values, SelectedComboBox1Value);
               articles = _searchController.FilterBy.GroupName(articles, 5, ComboBox2Values, SelectedComboBox2Value);
               articles = _searchController.FilterBy.GroupName(articles, 3, ComboBox3Values, SelectedComboBox3Value);
               articles = _searchController.FilterBy.ColorTemperature(articles, ComboBox4Values, SelectedComboBox4Value);
               articles = _searchController.FilterBy.Cri(articles, ComboBox5Values, SelectedComboBox5Value);
               articles = _searchController.FilterBy.GroupName(articles, 4, ComboBox6Values, SelectedComboBox6Value);
               articles = _searchController.FilterBy.GroupName(articles, 6, ComboBox7Values, SelectedComboBox7Value);
               articles = _searchController.FilterBy.Protection(articles, ComboBox8Values, SelectedComboBox8Value);
               articles = _searchController.FilterBy.GroupName(articles, 1, ComboBox9Values, SelectedComboBox9Value);

               // Every call builds new row objects, so the previous rows and their displayed
               // values are not reused.
               var specificationSearchArticles = articles.ToList().ConvertAll(x => new SpecSearchArticle(x));

               // reset is false, so split articles yield rows only for equipments whose lamps
               // match the chosen colour temperature and CRI.
               var enhancedSpecificationSearchArticles = EnhanceArticles(specificationSearchArticles, false);

               Articles = enhancedSpecificationSearchArticles.OrderBy(a => a.BaseArticle.Name);

               // The lists are rebuilt from the filtered base articles, not from the split rows.
               FillComboBoxes(articles, comboBox);

               // Selecting the first row reloads pictures and toolbar state; SelectedArticles is
               // not changed here.
               SelectedArticle = Articles.FirstOrDefault();
               _fireSearchEvents = true;
          }

          /// <summary>
          /// Turns articles with NrLeos 1 and more than one equipment into one row per equipment,
          /// shown with the first lamp's name and flux; other articles stay single rows with
          /// EquipmentId 0.
          /// </summary>
          private List<SpecSearchArticle> EnhanceArticles(List<SpecSearchArticle> specSearchArticles,bool reset)
          {
               //Reset
               foreach (var specSearchArticle in specSearchArticles)
               {
                    // Rows start with the base article's number and flux, so unsplit rows show
                    // catalogue values.
                    specSearchArticle.DisplayedArticleNumber = specSearchArticle.BaseArticle.Number;
                    specSearchArticle.DisplayedFlux = specSearchArticle.BaseArticle.Flux;
               }


               var articleIds = new List<int>();
                foreach (var specSearchArticle in specSearchArticles)
                {
                    // Only this case is split; an article with a single equipment, or with NrLeos
                    // other than 1, stays one row.
                    if (specSearchArticle.BaseArticle.NrLeos == 1 && specSearchArticle.BaseArticle.Equipments.Count > 1)
                    {
                         articleIds.Add(specSearchArticle.BaseArticle.NodeId);
                    }
                }


                foreach (int id in articleIds)
                {
                    var specSearchArticlesForThisArticle = new List<SpecSearchArticle>();

                    // Finds the article's original row; rows added in earlier loop passes come
                    // after it in the list.
                    var articleForThisArticle =
                         specSearchArticles.FirstOrDefault(a => a.BaseArticle.NodeId == id);

                    var equipments = articleForThisArticle.BaseArticle.Equipments;

                    
                    // Outside a reset, a chosen colour temperature keeps only equipments with a
                    // lamp of that value after removing "K" and spaces, as in FillComboBoxes.
                    if (SelectedComboBox4Value != null && SelectedComboBox4Value != CatalogueResource.ComboBox4Text &&
                        !reset)
                    {
                         equipments =
                              equipments.Where(e => e.Lamps.Any(l => l.ColorTemperature == SelectedComboBox4Value.Replace("K","").Trim())).ToList();
                    }


                    if (SelectedComboBox5Value != null && SelectedComboBox5Value != CatalogueResource.ComboBox5Text &&
                        !reset)
                    {
                         // The CRI choice is compared as text with each lamp's ColorIndex; if no
                         // equipment matches either filter, the article gets no row at all.
                         equipments = equipments.Where(e => e.Lamps.Any(l => l.ColorIndex.ToString() == SelectedComboBox5Value)).ToList();
                         
                    }

                    // Each equipment needs at least one lamp, since its first lamp supplies the
                    // shown number and flux; EquipmentId holds the equipment's NodeId.
                    foreach (var equipment in equipments)
                    {
                         var specSearchArticle = new SpecSearchArticle(articleForThisArticle.BaseArticle);
                         specSearchArticle.DisplayedArticleNumber = equipment.Lamps.First().Name;
                         specSearchArticle.DisplayedFlux = equipment.Lamps.First().Flux;
                         specSearchArticle.EquipmentId = equipment.NodeId;
                         specSearchArticlesForThisArticle.Add(specSearchArticle);
                    }
                    // The original row is replaced by the per-equipment rows, appended at the end;
                    // callers sort by name afterwards, so their position does not matter. For
                    // example, an article with 3 matching equipments becomes 3 rows.
                    specSearchArticles.Remove(articleForThisArticle);
                    specSearchArticles.AddRange(specSearchArticlesForThisArticle);
                }
               return specSearchArticles;
          }

          /// <summary>
          /// Runs from the SelectedArticle setter; with no article only the two pictures are
          /// cleared, and the toolbar states keep their last values.
          /// </summary>
          private void OnArticleSelected()
          {
               if (_selectedArticle != null)
               {
                    // Loads the curve image for the article's Ldc data; 103 is passed as given.
                    LightDistCurve = _pictureRepository.GetLdc(_selectedArticle.BaseArticle.Ldc, 103);
                    ProductPicture = _pictureRepository.LoadPicture(_selectedArticle.BaseArticle.Picture);
                    WebsiteLinkVisibility = _websiteLinkController.WebsiteLinkAvailable(_selectedArticle.BaseArticle) ? Visibility.Visible : Visibility.Hidden;
                    // Both the key check and a non-blank value are needed; a missing key collapses
                    // the button rather than failing the lookup.
                    RolfButtonVisibility = _selectedArticle.BaseArticle.AdditionalInfos.ContainsKey("AdditionalFile1") && !string.IsNullOrWhiteSpace(_selectedArticle.BaseArticle.AdditionalInfos["AdditionalFile1"]) ? Visibility.Visible : Visibility.Collapsed;
                    // True only for articles that EnhanceArticles would split into per-equipment
                    // rows.
                    _isConfigurableProduct = _selectedArticle.BaseArticle.NrLeos == 1 && _selectedArticle.BaseArticle.Equipments.Count > 1;
                    if (Configuration.LEDStripConfigurator.ToLower().Equals("true"))
                    {
                        // With the strip configurator enabled, the button is active when the
                        // article's configured group has an element whose SortNo equals the
                        // configured number, parsed with Convert.ToInt32.
                        ConfiguratorButtonEnabled = _selectedArticle.BaseArticle.Groups[Configuration.LEDStripConfiguratorGroup].Elements
                            .Any(e => e.Value.SortNo == Convert.ToInt32(Configuration.LEDStripConfiguratorGroupElementSortNumber));
                     }
               }
               else
               {
                    // Clears both images with one chained assignment.
                    LightDistCurve = ProductPicture = null;
               }
          }

          /// <summary>
          /// Called on key input; the search runs only when Return is down at that moment, so other
          /// keys only edit the text.
          /// </summary>
          public void TextSearch1(object param)
          {
               if (Keyboard.IsKeyDown(Key.Return))
               {
                    SearchForText1(param);
               }
          }

          /// <summary>
          /// Non-string parameters turn into null via the as cast, which then skips the name
          /// filter.
          /// </summary>
          public void SearchForText1(object param)
          {
               string searchText = param as string;
               // Resetting first means a name search discards the number text and all combo
               // selections.
               Initialize();
               TextBox1Value = searchText;
               // Runs the search with no box name, so every combo list is rebuilt from the result.
               OnSearchCriteriaChanged();
          }

          public void TextSearch2(object param)
          {
               if (Keyboard.IsKeyDown(Key.Return))
               {
                    SearchForText2(param);
               }
          }

          /// <summary>
          /// Same as SearchForText1, but for the article-number box; the name text is cleared by
          /// the reset.
          /// </summary>
          public void SearchForText2(object param)
          {
               string searchText = param as string;
               Initialize();
               TextBox2Value = searchText;
               OnSearchCriteriaChanged();
          }
          #endregion
          /// <summary>
          /// Starts true so the first Initialize or search can run; Initialize and
          /// OnSearchCriteriaChanged clear it while they work and set it again when they finish.
          /// </summary>
          private bool _fireSearchEvents = true;
          private SpecSearchArticle _selectedArticle;
          private IList<string> _comboBox1Values;
          private IList<string> _comboBox2Values;
          private IList<string> _comboBox3Values;
          private IList<string> _comboBox4Values;
          private IList<string> _comboBox5Values;
          private IList<string> _comboBox6Values;
          private IList<string> _comboBox7Values;
          private IList<string> _comboBox8Values;
          private IList<string> _comboBox9Values;
          private string _selectedComboBox1Value;
          private string _selectedComboBox2Value;
          private string _selectedComboBox3Value;
          private string _selectedComboBox4Value;
          private string _selectedComboBox5Value;
          private string _selectedComboBox6Value;
          private string _selectedComboBox7Value;
          private string _selectedComboBox8Value;
          private string _selectedComboBox9Value;

          /// <summary>
          /// Passes the selected article's NodeId to the navigation frame; it relies on an article
          /// being selected.
          /// </summary>
          private void ConfigureProduct()
          {
              _navigationFrameViewModel.LoadConfiguratorAndSelectStrip(_selectedArticle.BaseArticle.NodeId);
          }
     }

}
