/*
 * Drives a three-step LED strip configurator. The user picks a strip, then optionally a profile
 * for it, then a cover that fits that profile, and chooses a length from the strip's allowed
 * steps. The single Result collection is refilled for each step by the Load*Content methods, and
 * _currentArticleType records which step is shown so SelectionChanged and double clicks know what
 * a selection means. Each selection updates shared fields (ids, flux reduction factors,
 * dimensions, length), and CalculateFlux and CalculatePower use them to scale the strip's per-lamp
 * values. The send, export and article-page commands load the strip article and pass a copy
 * reshaped by ConfigureArticle from those same fields.
 */
using Force.DeepCloner;
using PremiumPlugInTemplate.Controller;
using PremiumPlugInTemplate.Model;
using PremiumPlugInTemplate.Repository;
using PremiumPlugInTemplate.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Dial.PlugInComponents.Model;
using Structure;

namespace PremiumPlugInTemplate.ViewModel
{
    internal class LedStripConfiguratorViewModel : ViewModelBase
    {
        /// <summary>
        /// Used only by MouseEnterLdc to turn the data returned by GetLightDist into an ImageSource
        /// for the preview.
        /// </summary>
        private ImageSourceConverter _converter = new ImageSourceConverter();
        private IDatabaseAccess _databaseAccess;

        /// <summary>
        /// Multiplier applied to the strip flux while the profile or cover step is shown; 1 means
        /// no reduction, and every path that clears the profile choice sets it back to 1.
        /// </summary>
        private double _fluxReductionFactorProfile = 1;

        /// <summary>
        /// Multiplier applied on top of the profile factor, but only while the cover step is shown;
        /// reset to 1 whenever the cover choice is dropped.
        /// </summary>
        private double _fluxReductionFactorCover = 1;

        private ILanguageController _languageController;

        private INavigationFrameViewModel _navigationFrame;

        /// <summary>
        /// Polls for the external program every 100 ms so DialuxButtonEnabled tracks whether it is
        /// running.
        /// </summary>
        private DispatcherTimer _timer;

        /// <summary>
        /// The step currently shown; as an enum field it starts at Strip, which matches the list
        /// LoadStrips fills in the constructor.
        /// </summary>
        private ArticleType _currentArticleType;
        /// <summary>
        /// Node id of the chosen strip article; 0 means no strip yet, which makes LoadProfiles,
        /// CalculateFlux, CalculatePower and ViewArticlePage return early.
        /// </summary>
        public int _currentArticleId;
        private int _selectedProfileId;
        private int _selectedCoverId;
        /// <summary>
        /// Accessory combination node id of the chosen profile or cover; 0 stands for the bare
        /// strip and makes ConfigureArticle skip the modification lookup.
        /// </summary>
        private int _selectedAccessoryCombinationId;
        /// <summary>
        /// Length in mm of the strip's first LEO (its SizeY times 1000); the divisor when per-lamp
        /// flux and power are scaled to _length.
        /// </summary>
        private double _leoLength;
        /// <summary>
        /// Profile and cover sizes in mm, parsed from accessory additional infos; ConfigureArticle
        /// divides them by 1000 when writing geometry sizes.
        /// </summary>
        private double _profileWidth;
        private double _profileHeight;
        private double _coverWidth;
        private double _coverHeight;
        /// <summary>
        /// Chosen strip length in mm, parsed from SelectedLength by LengthChanged.
        /// </summary>
        private double _length;
        /// <summary>
        /// Set while Result is replaced or reselected in code, so SelectionChanged ignores the
        /// selection events that causes.
        /// </summary>
        private bool _loading;
        private string _selectedStripArticleNumber;
        private string _selectedProfileArticleNumber;
        /// <summary>
        /// Per-lamp flux keyed by lamp node id, rebuilt by CalculateFlux; SetModifiedFluxAndPower
        /// looks up every lamp of the configured article here, so each must have an entry.
        /// </summary>
        private Dictionary<int, double> _currentFlux;
        /// <summary>
        /// Per-lamp power keyed by lamp node id, rebuilt by CalculatePower and read by
        /// SetModifiedFluxAndPower and SetModifiedTotalLoad.
        /// </summary>
        private Dictionary<int, double> _currentPower;

        private ObservableCollection<ConfigurationItem> _result;
        private ConfigurationItem _selectedItem;
        private int _stripImageId;
        private int _profileImageId;
        private int _coverImageId;
        private bool _lengthBoxEnabled;
        private List<string> _availableLengths;
        private string _selectedLength;
        private string _totalFlux;
        private string _totalPower;
        private string _articleNumber;
        private ImageSource _bigImage;
        private ICommand _lengthChangedCommand;
        private ICommand _doubleClickCommand;
        private ICommand _stripClickCommand;
        private ICommand _profileClickCommand;
        private ICommand _coverClickCommand;
        private bool _dialuxButtonEnabled;
        private bool _coverButtonEnabled;

        public ICommand SelectionChangedCommand { get; set; }

        public ICommand SendToDialuxCommand { get; set; }

        public ICommand ExportPhotometryCommand { get; set; }

        public ICommand ExportUldCommand { get; set; }

        public ICommand ViewArticlePageCommand { get; set; }

        /// <summary>
        /// Items for the current step; always replaced as a whole collection, never edited in
        /// place.
        /// </summary>
        public ObservableCollection<ConfigurationItem> Result
        {
            get => _result;
            set
            {
                _result = value;
                RaisePropertyChanged("Result");
            }
        }

        public ConfigurationItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                RaisePropertyChanged("SelectedItem");
            }
        }

        public int StripImageId
        {
            get => _stripImageId;
            set
            {
                _stripImageId = value;
                RaisePropertyChanged("StripImageId");
            }
        }

        public int ProfileImageId
        {
            get => _profileImageId;
            set
            {
                _profileImageId = value;
                RaisePropertyChanged("ProfileImageId");
            }
        }

        public int CoverImageId
        {
            get => _coverImageId;
            set
            {
                _coverImageId = value;
                RaisePropertyChanged("CoverImageId");
            }
        }

        public bool LengthBoxEnabled
        {
            get => _lengthBoxEnabled;
            set
            {
                _lengthBoxEnabled = value;
                RaisePropertyChanged("LengthBoxEnabled");
            }
        }

        /// <summary>
        /// Entries such as "500 mm" built by GetAvailableLengths; LengthChanged parses the chosen
        /// one back into _length.
        /// </summary>
        public List<string> AvailableLengths
        {
            get => _availableLengths;
            set
            {
                _availableLengths = value;
                RaisePropertyChanged("AvailableLengths");
            }
        }

        public string SelectedLength
        {
            get => _selectedLength;
            set
            {
                _selectedLength = value;
                RaisePropertyChanged("SelectedLength");
            }
        }
        public string TotalFlux
        {
            get => _totalFlux;
            set
            {
                _totalFlux = value;
                RaisePropertyChanged("TotalFlux");
            }
        }
        public string TotalPower
        {
            get => _totalPower;
            set
            {
                _totalPower = value;
                RaisePropertyChanged("TotalPower");
            }
        }
        public string ArticleNumber
        {
            get => _articleNumber;
            set
            {
                _articleNumber = value;
                RaisePropertyChanged("ArticleNumber");
            }
        }
        /// <summary>
        /// Hover preview: either an item picture or a rendered light distribution; null clears it.
        /// </summary>
        public ImageSource BigImage
        {
            get => _bigImage;
            set
            {
                _bigImage = value;
                RaisePropertyChanged("BigImage");
            }
        }

        public ICommand LengthChangedCommand
        {
            get => _lengthChangedCommand;
            set
            {
                _lengthChangedCommand = value;
                RaisePropertyChanged("LengthChangedCommand");
            }
        }

        public ICommand DoubleClickCommand
        {
            get => _doubleClickCommand;
            set
            {
                _doubleClickCommand = value;
                RaisePropertyChanged("DoubleClickCommand");
            }
        }

        public ICommand StripClickCommand
        {
            get => _stripClickCommand;
            set
            {
                _stripClickCommand = value;
                RaisePropertyChanged("StripClickCommand");
            }
        }

        public ICommand ProfileClickCommand
        {
            get => _profileClickCommand;
            set
            {
                _profileClickCommand = value;
                RaisePropertyChanged("ProfileClickCommand");
            }
        }

        public ICommand CoverClickCommand
        {
            get => _coverClickCommand;
            set
            {
                _coverClickCommand = value;
                RaisePropertyChanged("CoverClickCommand");
            }
        }
        /// <summary>
        /// Written by the timer tick, so it follows whether a matching process exists.
        /// </summary>
        public bool DialuxButtonEnabled
        {
            get => _dialuxButtonEnabled;
            set
            {
                _dialuxButtonEnabled = value;
                RaisePropertyChanged(() => DialuxButtonEnabled);
            }
        }
        /// <summary>
        /// Set true by ProfileSelected and false by ResetProfilesAndCovers, so covers can be opened
        /// only after a profile is chosen.
        /// </summary>
        public bool CoverButtonEnabled
        {
            get => _coverButtonEnabled;
            set
            {
                _coverButtonEnabled = value;
                RaisePropertyChanged(() => CoverButtonEnabled);
            }
        }

        /// <summary>
        /// Wires the commands, sets the three image ids to the same negative start values that
        /// ResetProfilesAndCovers restores, starts polling and shows the strip list. With
        /// _currentArticleId still 0, the flux and power calculations in LoadStrips return without
        /// effect.
        /// </summary>
        public LedStripConfiguratorViewModel(IDatabaseAccess databaseAccess, ILanguageController languageController,
            INavigationFrameViewModel navigationFrame)
        {
            _databaseAccess = databaseAccess;
            _languageController = languageController;
            _navigationFrame = navigationFrame;

            SelectionChangedCommand = new RelayCommand(SelectionChanged);
            SendToDialuxCommand = new RelayCommand(param => SendToDialux());
            ExportPhotometryCommand = new RelayCommand(param => ExportPhotometry());
            ExportUldCommand = new RelayCommand(param => ExportUld());
            ViewArticlePageCommand = new RelayCommand(param => ViewArticlePage());

            LengthChangedCommand = new RelayCommand(LengthChanged);
            DoubleClickCommand = new RelayCommand(param => DataGridDoubleClick());
            StripClickCommand = new RelayCommand(param => LoadStrips());
            ProfileClickCommand = new RelayCommand(param => LoadProfiles());
            CoverClickCommand = new RelayCommand(param => LoadCovers());

            StripImageId = -1000;
            ProfileImageId = -2000;
            CoverImageId = -3000;
            LengthBoxEnabled = false;

            StartDialuxTimer();
            LoadStrips();
        }
        /// <summary>
        /// Creates a dispatcher timer, so the tick runs on the UI thread and may set the bound
        /// property directly.
        /// </summary>
        private void StartDialuxTimer()
        {
            _timer = new DispatcherTimer();
            _timer.Tick += (sender, args) =>
            {
                // Checked on every tick; the property is set and raised every 100 ms even when the
                // value is unchanged.
                DialuxButtonEnabled = Process.GetProcessesByName("DIALux").Any();
            };
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 100);

            _timer.Start();
        }

        /// <summary>
        /// Shows the strip step and drops any profile or cover choice. The chosen strip id is kept,
        /// so totals are recalculated for the bare strip.
        /// </summary>
        public void LoadStrips()
        {
            // Suppresses SelectionChanged while Result is replaced and SelectedItem is set below.
            _loading = true;
            ResetProfilesAndCovers();
            _fluxReductionFactorProfile = 1;
            _fluxReductionFactorCover = 1;

            LoadStripsContent();
            _selectedAccessoryCombinationId = 0;
            // Returning from the profile or cover step reselects the strip chosen earlier and
            // restores its article number alone.
            if (_currentArticleType == ArticleType.Profile || _currentArticleType == ArticleType.Cover)
            {
                SelectedItem = _currentArticleId != 0 ?
                    Result.FirstOrDefault(x => x.ArticleId == _currentArticleId) : null;
                ArticleNumber = _selectedStripArticleNumber ?? "";
            }
            _currentArticleType = ArticleType.Strip;
            _loading = false;
            // Runs after _loading is cleared and the type set to Strip, so the totals drop the
            // reduction factors.
            CalculateFlux();
            CalculatePower();
        }

        /// <summary>
        /// Selects the given strip as if the user had clicked it; First throws if the id is not in
        /// the strip list.
        /// </summary>
        public void PreselectStrip(int articleId)
        {
            LoadStrips();

            SelectedItem = Result.First(x => x.ArticleId == articleId);
            SelectionChanged(SelectedItem);
        }
        /// <summary>
        /// Goes back to the strip step and selects the first strip; First throws if the list is
        /// empty.
        /// </summary>
        public void Reset()
        {
            LoadStrips();
            SelectedItem = Result.First();
            SelectionChanged(SelectedItem);
        }

        /// <summary>
        /// Builds one item per article that belongs to the configurator group with the configured
        /// sort number, reading each strip's allowed length range from its additional infos.
        /// </summary>
        private void LoadStripsContent()
        {
            var result = new ObservableCollection<ConfigurationItem>();
            // The Groups indexer is applied to every article, so each must carry the configurator
            // group or the lookup fails.
            var strips = _databaseAccess.Articles.Values.Where(a =>
                a.Groups[Configuration.LEDStripConfiguratorGroup].Elements.Any(e =>
                    e.Value.SortNo == Convert.ToInt32(Configuration.LEDStripConfiguratorGroupElementSortNumber)))
                .ToList();

            foreach (var strip in strips)
            {
                // The light color comes from the strip's first lamp, so First needs at least one
                // lamp.
                var confItem = new ConfigurationItem(strip.NodeId, strip.Name, strip.Number, strip.Picture, strip.Ldc, strip.Lamps.First().Color);

                string additionalInfo = null;

                if (strip.AdditionalInfos.ContainsKey(Configuration.LedStripConfiguratorMinLengthAdditionalTextArticle))
                {
                    additionalInfo = strip.AdditionalInfos[Configuration.LedStripConfiguratorMinLengthAdditionalTextArticle];
                }
                // TryParse sets minLength to 0 when the text is not a number; commas are replaced
                // first, so "12,5" reads as 12.5.
                double minLength = 0;
                if (additionalInfo != null)
                    double.TryParse(additionalInfo.Replace(',', '.'), NumberStyles.Any,
                        CultureInfo.InvariantCulture, out minLength);
                // A MinLength below 1 later makes GetAvailableLengths leave the length list as it
                // was.
                confItem.MinLength = minLength;
                additionalInfo = null;
                if (strip.AdditionalInfos.ContainsKey(Configuration.LedStripConfiguratorMaxLengthAdditionalTextArticle))
                {
                    additionalInfo = strip.AdditionalInfos[Configuration.LedStripConfiguratorMaxLengthAdditionalTextArticle];
                }
                double maxLength = 0;
                if (additionalInfo != null)
                    double.TryParse(additionalInfo.Replace(',', '.'), NumberStyles.Any,
                        CultureInfo.InvariantCulture, out maxLength);
                confItem.MaxLength = maxLength;
                confItem.IsLedStrip = true;
                confItem.MouseEnterCommand = new RelayCommand(MouseEnter);
                confItem.MouseEnterLdcCommand = new RelayCommand(MouseEnterLdc);
                confItem.MouseLeaveCommand = new RelayCommand(param => MouseLeave());
                // In the strip step IdForLdc is the article id, which MouseEnterLdc reads as such.
                confItem.IdForLdc = strip.NodeId;
                result.Add(confItem);
            }
            Result = result;
        }
        /// <summary>
        /// Clears the profile and cover choices and their images; the sizes and flux factors are
        /// reset by the callers.
        /// </summary>
        private void ResetProfilesAndCovers()
        {
            _selectedProfileId = 0;
            _selectedCoverId = 0;
            ProfileImageId = -2000;
            CoverImageId = -3000;
            CoverButtonEnabled = false;
        }

        /// <summary>
        /// Moves to the profile step, from the strip step after a strip is chosen or back from the
        /// cover step.
        /// </summary>
        private void LoadProfiles()
        {
            // Does nothing if profiles are already shown or no strip has been chosen.
            if (_currentArticleType == ArticleType.Profile || _currentArticleId == 0)
                return;
            _loading = true;
            // Coming back from covers keeps the profile sizes because the profile stays chosen;
            // from strips they are cleared.
            if (_currentArticleType != ArticleType.Cover)
            {
                _profileHeight = 0;
                _profileWidth = 0;
            }
            // The cover choice is always dropped here, even when returning from the cover step.
            CoverImageId = -3000;
            _selectedCoverId = 0;
            _coverHeight = 0;
            _fluxReductionFactorCover = 1;
            LoadProfilesContent();
            // From covers, the earlier profile is reselected; from strips, nothing is selected and
            // the profile factor goes back to 1.
            if (_currentArticleType == ArticleType.Cover)
            {
                SelectedItem = _selectedProfileId != 0 ? Result.FirstOrDefault(x => x.ArticleId == _selectedProfileId) : null;
            }
            else
            {
                SelectedItem = null;
                ProfileImageId = -2000;
                _fluxReductionFactorProfile = 1;
            }
            _currentArticleType = ArticleType.Profile;
            // A reselected profile restores its combination id and the article number "strip +
            // profile".
            if (SelectedItem != null)
            {
                _selectedAccessoryCombinationId = SelectedItem.AccessoryCombinationId;
                ArticleNumber = _selectedStripArticleNumber + " + " + SelectedItem.ArticleNumber;
                CalculateFlux();
            }
            _loading = false;
            CalculateFlux();
            CalculatePower();
        }

        /// <summary>
        /// Lists the profiles that can go on the chosen strip, one per accessory combination that
        /// holds exactly one accessory of type "Profile".
        /// </summary>
        private void LoadProfilesContent()
        {
            var configurationItems = new ObservableCollection<ConfigurationItem>();
            var accessoryCombis = _databaseAccess.Articles[_currentArticleId].AccessoryCombis
                .Where(c => c.Accessories.Count == 1).ToList();
            foreach (var accCombi in accessoryCombis)
            {
                var accessory = accCombi.Accessories.FirstOrDefault(a => a.AccessoryType == "Profile");
                if (accessory == null)
                    continue;
                // Uses the modified LDC registered for this strip in the combination; if none
                // exists, or its file id is 0, falls back to the strip's own LDC.
                var modLdc = accCombi.ModifiedLdcs.Any(x => x.UsedInArticle.NodeId == _currentArticleId) ?
                    accCombi.ModifiedLdcs
                        .First(x => x.UsedInArticle.NodeId == _currentArticleId).ModifiedLdcFileId
                    : 0;
                if (modLdc == 0)
                    modLdc = _databaseAccess.Articles[_currentArticleId].Ldc;
                // IdForLdc holds the combination id here, which MouseEnterLdc expects outside the
                // strip step.
                var confItem = new ConfigurationItem(accessory.NodeId, accessory.Name, accessory.Number, accessory.Picture, modLdc)
                {
                    LightColor = "-", 
                    MouseEnterCommand = new RelayCommand(MouseEnter),
                    MouseEnterLdcCommand = new RelayCommand(MouseEnterLdc),
                    MouseLeaveCommand = new RelayCommand(param => MouseLeave()),
                    AccessoryCombinationId = accCombi.NodeId,
                    IdForLdc = accCombi.NodeId
                };
                configurationItems.Add(confItem);
            }
            Result = configurationItems;
        }

        /// <summary>
        /// Moves to the cover step; only allowed from the profile step with a profile chosen.
        /// </summary>
        private void LoadCovers()
        {
            if (_currentArticleType == ArticleType.Cover || _currentArticleType == ArticleType.Strip || _selectedProfileId == 0)
                return;
            _loading = true;
            _currentArticleType = ArticleType.Cover;
            _fluxReductionFactorCover = 1;
            _coverHeight = 0;
            _coverWidth = 0;
            LoadCoversContent();
            // No cover is selected after loading, and the totals are not recalculated until
            // SelectionChanged runs for a cover.
            SelectedItem = null;
            _loading = false;
        }

        /// <summary>
        /// Lists covers from the combinations that contain the chosen profile and at least one
        /// other accessory.
        /// </summary>
        private void LoadCoversContent()
        {
            var result = new ObservableCollection<ConfigurationItem>();
            var accessoryCombis = _databaseAccess.Articles[_currentArticleId].AccessoryCombis;
            foreach (var accessoryCombi in accessoryCombis)
            {
                var accessories = accessoryCombi.Accessories;
                if (accessories.Count <= 1 || !accessories.Any(a => 
                        a.NodeId == _selectedProfileId)) continue;
                // The cover is the first accessory in the combination that is not the profile.
                var cover = accessories.FirstOrDefault(a => !(a.NodeId == _selectedProfileId));
                // A cover found in several combinations is listed once, with the LDC and
                // combination id of the first one met.
                if (cover == null || result.Any(x => x.ArticleId == cover.NodeId)) continue;
                var modLdc = accessoryCombi.ModifiedLdcs.Any(x => x.UsedInArticle.NodeId == _currentArticleId) ?
                    accessoryCombi.ModifiedLdcs
                        .First(x => x.UsedInArticle.NodeId == _currentArticleId).ModifiedLdcFileId
                    : 0;
                if (modLdc == 0)
                    modLdc = _databaseAccess.Articles[_currentArticleId].Ldc;
                var confItem = new ConfigurationItem(cover.NodeId, cover.Name, cover.Number, cover.Picture, modLdc)
                {
                    LightColor = "-", 
                    MouseEnterCommand = new RelayCommand(MouseEnter),
                    MouseEnterLdcCommand = new RelayCommand(MouseEnterLdc),
                    MouseLeaveCommand = new RelayCommand(param => MouseLeave()),
                    AccessoryCombinationId = accessoryCombi.NodeId,
                    IdForLdc = accessoryCombi.NodeId
                };
                result.Add(confItem);
            }
            Result = result;
        }

        /// <summary>
        /// Handles a grid selection according to the current step, then recalculates the totals. A
        /// null or non-item parameter only recalculates them.
        /// </summary>
        private void SelectionChanged(object param)
        {
            if (_loading)
                return;
            var selectedItem = param as ConfigurationItem;
            if (selectedItem != null)
            {
                LengthBoxEnabled = true;
                switch (_currentArticleType)
                {
                    case ArticleType.Strip:
                        StripSelected(selectedItem);
                        break;
                    case ArticleType.Profile:
                        ProfileSelected(selectedItem);
                        break;
                    case ArticleType.Cover:
                        CoverSelected(selectedItem);
                        break;
                }
            }
            CalculateFlux();
            CalculatePower();
        }
        /// <summary>
        /// Makes the clicked strip the current article and clears any profile or cover, then
        /// derives the LEO length and the length choices.
        /// </summary>
        private void StripSelected(ConfigurationItem selectedItem)
        {
            StripImageId = selectedItem.PictureId;
            ArticleNumber = _selectedStripArticleNumber = selectedItem.ArticleNumber;
            _fluxReductionFactorProfile = 1;
            _fluxReductionFactorCover = 1;
            _currentArticleId = selectedItem.ArticleId;
            _selectedProfileId = 0;
            _selectedCoverId = 0;
            _selectedAccessoryCombinationId = 0;

            // The scaling base is the first LEO of the strip article.
            var leo = _databaseAccess.Articles[_currentArticleId].Leos.FirstOrDefault();
            var leoLength = leo.SizeY;
            // A SizeY of -1 shows an error box and asks the application to shut down.
            if (leoLength == -1)
            {
                MessageBox.Show("Invalid data. The application has to be closed.", CatalogueResource.Manufacturer, MessageBoxButton.OK, MessageBoxImage.Hand);
                Application.Current.Shutdown();
            }

            // SizeY is multiplied by 1000 to match the mm lengths; for example 1.0 becomes 1000
            // mm.
            _leoLength = leoLength * 1000;
            // Rebuilds the length list, selects its first entry and through LengthChanged sets
            // _length and the totals.
            GetAvailableLengths(selectedItem);
        }

        /// <summary>
        /// Records the chosen profile, its flux correction factor and its sizes, and enables the
        /// cover button.
        /// </summary>
        private void ProfileSelected(ConfigurationItem selectedItem)
        {
            // Items without a positive picture id get -4000 instead.
            ProfileImageId = selectedItem.PictureId > 0 ? selectedItem.PictureId : -4000;
            ArticleNumber = _selectedStripArticleNumber + " + " + selectedItem.ArticleNumber;
            _selectedProfileArticleNumber = selectedItem.ArticleNumber;
            _selectedProfileId = selectedItem.ArticleId;
            _selectedCoverId = 0;
            // The profile must be one of the strip article's accessories, or First throws.
            var profile =
                _databaseAccess.Articles[_currentArticleId].Accessories.First(a => a.NodeId == _selectedProfileId);
            _fluxReductionFactorProfile = profile.FluxCorrectionFactor;
            _selectedAccessoryCombinationId = selectedItem.AccessoryCombinationId;
            if (profile.AdditionalInfos.ContainsKey(Configuration.LedStripConfiguratorProfileCoverHeigthAdditionalTextAccessory))
            {
                _profileHeight = Convert.ToDouble(profile.AdditionalInfos[
                    Configuration.LedStripConfiguratorProfileCoverHeigthAdditionalTextAccessory].Replace(",", "."),
                    CultureInfo.InvariantCulture);
            }
            if (profile.AdditionalInfos.ContainsKey(Configuration.LedStripConfiguratorProfileCoverWidthAdditionalTextAccessory))
            {
                _profileWidth = Convert.ToDouble(profile.AdditionalInfos[
                    Configuration.LedStripConfiguratorProfileCoverWidthAdditionalTextAccessory].Replace(",", "."),
                    CultureInfo.InvariantCulture);
            }
            CoverButtonEnabled = true;
        }

        /// <summary>
        /// Records the chosen cover, its flux correction factor and its sizes; the article number
        /// lists strip, profile and cover.
        /// </summary>
        private void CoverSelected(ConfigurationItem selectedItem)
        {
            CoverImageId = selectedItem.PictureId > 0 ? selectedItem.PictureId : -4000;
            ArticleNumber = _selectedStripArticleNumber + " + " + _selectedProfileArticleNumber + " + " + selectedItem.ArticleNumber;
            _selectedCoverId = selectedItem.ArticleId;
            var cover = _databaseAccess.Articles[_currentArticleId].Accessories.First(a => a.NodeId == _selectedCoverId);
            _fluxReductionFactorCover = cover.FluxCorrectionFactor;
            _selectedAccessoryCombinationId = selectedItem.AccessoryCombinationId;
            // Cleared first so a cover without size infos counts as 0 instead of keeping the
            // previous cover's size.
            _coverHeight = 0;
            _coverWidth = 0;
            if (cover.AdditionalInfos.ContainsKey(Configuration.LedStripConfiguratorProfileCoverHeigthAdditionalTextAccessory))
            {
                _coverHeight = Convert.ToDouble(cover.AdditionalInfos[
                    Configuration.LedStripConfiguratorProfileCoverHeigthAdditionalTextAccessory].Replace(",", "."),
                    CultureInfo.InvariantCulture);
            }
            if (cover.AdditionalInfos.ContainsKey(Configuration.LedStripConfiguratorProfileCoverWidthAdditionalTextAccessory))
            {
                _coverWidth = Convert.ToDouble(cover.AdditionalInfos[
                    Configuration.LedStripConfiguratorProfileCoverWidthAdditionalTextAccessory].Replace(",", "."),
                    CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Builds the allowed lengths as multiples of MinLength up to MaxLength. For example, min
        /// 50 and max 200 give "50 mm", "100 mm", "150 mm" and "200 mm".
        /// </summary>
        public void GetAvailableLengths(ConfigurationItem article)
        {
            var min = article.MinLength;
            var max = article.MaxLength;
            // A MinLength below 1, including the 0 left by a failed parse, leaves
            // AvailableLengths, SelectedLength and _length unchanged.
            if (min < 1)
                return;

            var result = new List<string>();

            // The step is summed repeatedly, so rounding to three decimals hides floating drift in
            // the labels.
            for (var i = min; i <= max; i += min)
                result.Add(Math.Round(i, 3) + " mm");

            AvailableLengths = result;
            // If MaxLength is below MinLength the list is empty, SelectedLength becomes null and
            // LengthChanged returns at once.
            SelectedLength = result.FirstOrDefault();
            LengthChanged(SelectedLength);
        }

        /// <summary>
        /// Scales each lamp's flux from the LEO length to the chosen length and applies the
        /// reduction factors of the current step. For example, 1000 lm per 1000 mm LEO at 500 mm
        /// gives 500 lm; with a profile factor of 0.8 it gives 400 lm, and in the cover step with a
        /// cover factor of 0.9 it gives 360 lm.
        /// </summary>
        private void CalculateFlux()
        {
            if (_currentArticleId == 0)
                return;
            _currentFlux = new Dictionary<int, double>();
            var lampFluxes = _databaseAccess.Articles[_currentArticleId].Lamps.Select(l => new KeyValuePair<int, double>(l.NodeId, l.Flux));
            foreach (var lampFlux in lampFluxes)
            {
                var newFlux = 0.0;
                var divFlux = lampFlux.Value;
                divFlux /= _leoLength;
                divFlux *= _length;
                if (_currentArticleType == ArticleType.Strip)
                    newFlux = divFlux;
                else if (_currentArticleType == ArticleType.Profile)
                    newFlux = divFlux * _fluxReductionFactorProfile;
                else if (_currentArticleType == ArticleType.Cover)
                    newFlux = divFlux * _fluxReductionFactorProfile * _fluxReductionFactorCover;

                _currentFlux.Add(lampFlux.Key, newFlux);
            }
            // The total is rounded to whole lumens for display, while _currentFlux keeps the
            // unrounded values.
            var totalFlux = _currentFlux.Sum(x => x.Value);
            TotalFlux = Math.Round(totalFlux) + " lm";
        }
        /// <summary>
        /// Scales each lamp's power by _length / _leoLength, with no reduction factors. For
        /// example, 10 W per 1000 mm at 1500 mm gives 15 W; the total is shown to two decimals.
        /// </summary>
        private void CalculatePower()
        {
            if (_currentArticleId == 0)
                return;
            _currentPower = new Dictionary<int, double>();
            var lampPowers = _databaseAccess.Articles[_currentArticleId].Lamps.
                Select(l => new KeyValuePair<int, double>(l.NodeId, l.Power));
            foreach (var lampPower in lampPowers)
            {
                var divPower = lampPower.Value;
                divPower /= _leoLength;
                divPower *= _length;
                _currentPower.Add(lampPower.Key, divPower);
            }
            var totalPower = _currentPower.Sum(x => x.Value);
            TotalPower = Math.Round(totalPower, 2) + " W";
        }

        /// <summary>
        /// Takes a label such as "1500 mm", removes "mm" and parses the rest with the current
        /// culture, which is also the culture that formatted the label in GetAvailableLengths.
        /// </summary>
        private void LengthChanged(object param)
        {
            if (param == null)
                return;
            _length = Convert.ToDouble(param.ToString().Replace("mm", "").Trim());
            CalculateFlux();
            CalculatePower();
        }

        /// <summary>
        /// Shows the hovered picture when the parameter is an ImageSource, otherwise keeps the
        /// current preview.
        /// </summary>
        public void MouseEnter(object param)
        {
            var bitmap = param as ImageSource;
            if (bitmap != null)
                BigImage = bitmap;
        }

        /// <summary>
        /// Renders the light distribution of the hovered item. In the strip step the parameter is
        /// an article id, and in the other steps it is an accessory combination id.
        /// </summary>
        public void MouseEnterLdc(object param)
        {
            if (_currentArticleType == ArticleType.Strip)
            {
                var id = (int) param;
                if (id > 0)
                {
                    ImageSource bitmap = null;
                    var modLdc = _databaseAccess.Articles[id].Ldc;
                    // A strip whose LDC is not positive clears the preview.
                    if (modLdc > 0)
                    {
                        bitmap = (ImageSource) _converter.ConvertFrom(_databaseAccess.GetLightDist(modLdc, 300));
                    }
                    BigImage = bitmap;
                    return;
                }
            }
            else
            {
                var combiId = (int) param;
                if (combiId > 0)
                {
                    // The LDC is chosen as in LoadProfilesContent and LoadCoversContent, falling
                    // back to the strip's own LDC.
                    var combi = _databaseAccess.Articles[_currentArticleId].AccessoryCombis.FirstOrDefault(ac => ac.NodeId== combiId);
                    var modLdc = combi.ModifiedLdcs.Any(x => x.UsedInArticle.NodeId == _currentArticleId)
                        ? combi.ModifiedLdcs.FirstOrDefault(x => x.UsedInArticle.NodeId == _currentArticleId).ModifiedLdcFileId
                        : 0;
                    if (modLdc == 0)
                        modLdc = _databaseAccess.Articles[_currentArticleId].Ldc;
                    BigImage = (ImageSource) _converter.ConvertFrom(_databaseAccess.GetLightDist(modLdc, 300));
                }
            }
        }

        public void MouseLeave()
        {
            BigImage = null;
        }

        /// <summary>
        /// Profile is tested before Strip because LoadProfiles switches the step to Profile, so one
        /// double click advances at most one level.
        /// </summary>
        private void DataGridDoubleClick()
        {
            if (_currentArticleType == ArticleType.Profile)
                LoadCovers();
            if (_currentArticleType == ArticleType.Strip)
                LoadProfiles();
        }

        /// <summary>
        /// Builds the article handed to export or send: the accessory modification's LDCs, number,
        /// name and description, the profile and cover sizes, the chosen length, the scaled flux
        /// and power, and a derived id, all written to the object returned by Clone.
        /// </summary>
        private Structure.Article ConfigureArticle(Structure.Article article)
        {
            var modifiedArticle = (Structure.Article)article.Clone();
            var luminaireGeometry = modifiedArticle.Geometries.FirstOrDefault();
            var luminaireGeometryCombis = modifiedArticle.GeometryCombis;
            // Skipped for the bare strip or when the article has no geometry; then only length,
            // flux, power and id are set.
            if (_selectedAccessoryCombinationId > 0 && luminaireGeometry != null)
            {
                var modId = _databaseAccess.Dba.GetModificationNodeId(_currentArticleId, _selectedAccessoryCombinationId);
                var mod = _databaseAccess.Dba.GetModification(modId);
                var ldcs = new Dictionary<int, Structure.File>();
                // When the modification's ReferenceNodeId is -1, its data is read from the
                // modification combination with the same id, one modification at a time.
                if (mod.ReferenceNodeId == -1)
                {
                    var modCombi = _databaseAccess.Dba.GetModificationCombi(modId);
                    foreach (var m in modCombi.Modifications)
                    {
                        foreach (var f in m.Files)
                        {
                            if (f.NodeSubType == 3)
                            {
                                // Only the first file with subtype 3 is kept per modification; Add
                                // throws if two modifications share a ReferenceNodeId.
                                ldcs.Add(m.ReferenceNodeId, f);
                                break;
                            }
                        }
                    }
                    SetArticleNumber(modCombi, modifiedArticle);
                    SetArticleName(modCombi, modifiedArticle);
                    SetArticleDescription(modCombi, modifiedArticle);
                }
                else
                {
                    if (mod.Files.FirstOrDefault(x => x.NodeSubType == 3) != null)
                    {
                        ldcs.Add(mod.ReferenceNodeId, mod.Files.FirstOrDefault(x => x.NodeSubType == 3));
                    }
                    SetArticleNumber(mod, modifiedArticle);
                    SetArticleName(mod, modifiedArticle);
                    SetArticleDescription(mod, modifiedArticle);
                }

                // Each geometry combination gets the LDC file keyed by its first geometry's ID; a
                // photometric geometry without a matching key gets null.
                if (ldcs.Any())
                {
                    foreach (var luminousGeometryCombi in luminaireGeometryCombis)
                    {
                        var leoPhotometry = luminousGeometryCombi.Geometries.FirstOrDefault();
                        if (leoPhotometry is PhotometricGeometry photometricGeometry)
                            photometricGeometry.LDC = ldcs.FirstOrDefault(x => x.Key == leoPhotometry?.ID).Value;
                    }
                }

                // A profile sets the body width and height and raises each first geometry by the
                // profile height; for example, a 20 mm profile adds 0.02 to the displacement.
                if (_currentArticleType == ArticleType.Profile)
                {
                    luminaireGeometry.SizeX = _profileWidth / 1000;
                    luminaireGeometry.SizeZ = _profileHeight / 1000;
                    foreach (var luminousGeometryCombi in luminaireGeometryCombis)
                    {
                        var leoPhotometry = luminousGeometryCombi.Geometries.FirstOrDefault();
                        if (leoPhotometry != null)
                            leoPhotometry.ModZ.Displacement += (_profileHeight / 1000);
                    }
                }
                else if (_currentArticleType == ArticleType.Cover)
                {
                    luminaireGeometry.SizeX = _profileWidth / 1000;
                    // With a cover, the body height is the profile height plus the cover height.
                    // For example, 20 mm + 5 mm gives 0.025 m; the emitting width becomes the
                    // cover width where the cover gives one.
                    luminaireGeometry.SizeZ = _profileHeight / 1000 + _coverHeight / 1000;
                    foreach (var luminousGeometryCombi in luminaireGeometryCombis)
                    {
                        var leoPhotometry = luminousGeometryCombi.Geometries.FirstOrDefault();
                        if (leoPhotometry != null)
                        {
                            if (_coverWidth > 0)
                                leoPhotometry.SizeX = _coverWidth / 1000;
                            // The first geometry of each combination is raised above the profile
                            // and cover together.
                            leoPhotometry.ModZ.Displacement += (_profileHeight / 1000 + _coverHeight / 1000);
                        }
                    }
                }
            }

            // Runs for every configuration: the body and each first geometry take the chosen
            // length in metres, for example 1500 mm as 1.5.
            if (luminaireGeometry != null)
            {
                luminaireGeometry.SizeY = _length / 1000;
            }
            foreach (var luminousGeometryCombi in luminaireGeometryCombis)
            {
                var leoPhotometry = luminousGeometryCombi.Geometries.FirstOrDefault();
                if (leoPhotometry != null)
                    leoPhotometry.SizeY = _length / 1000;
            }
            // Depends on CalculateFlux and CalculatePower having run for this strip, since the
            // lamp lookups use First on their results.
            SetModifiedFluxAndPower(modifiedArticle);
            SetModifiedTotalLoad(modifiedArticle);

            modifiedArticle.ID = CalculateArticleId(modifiedArticle);
            return modifiedArticle;
        }

        /// <summary>
        /// Packs the strip id, profile id, cover id and whole millimetres into one int. For
        /// example, article 12, profile 3, cover 5 and 1500 mm give 1200000 + 30000 + 500 + 1500 =
        /// 1232000.
        /// </summary>
        private int CalculateArticleId(Structure.Article modifiedArticle)
        {
            return modifiedArticle.ID * 100000 + _selectedProfileId * 10000 +
                   _selectedCoverId * 100 + (int)_length;
        }

        /// <summary>
        /// Writes the scaled per-lamp power and flux onto every lamp of the article; First throws
        /// for a lamp id that has no entry.
        /// </summary>
        private void SetModifiedFluxAndPower(Structure.Article modifiedArticle)
        {
            foreach (var lampGeometry in modifiedArticle.GetLamps())
            {
                lampGeometry.LampData.Power = _currentPower.First(x => x.Key == lampGeometry.ID).Value;
                lampGeometry.LampData.Flux = _currentFlux.First(x => x.Key == lampGeometry.ID).Value;
            }
        }

        /// <summary>
        /// Sets each equipment's total load to the scaled power of its lamp, linking them through
        /// the first nested combination of each geometry combination.
        /// </summary>
        private void SetModifiedTotalLoad(Structure.Article modifiedArticle)
        {
            var luminousGeometryCombis = modifiedArticle.GeometryCombis;
            var modLookup = new Dictionary<int, int>();
            foreach (var geometryCombi in luminousGeometryCombis)
            {
                // Add throws if two combinations name the same equipment, and First throws if a
                // nested combination lacks an equipment or lamp geometry.
                modLookup.Add(geometryCombi.GeometryCombis.First().Geometries.First(x => x is Structure.Equipment).ID,
                    geometryCombi.GeometryCombis.First().Geometries.First(x => x is Structure.LampGeometry).ID);
            }

            foreach (var equipment in modifiedArticle.GetEquipments())
            {
                var lampId = modLookup.First(x => x.Key == equipment.ID).Value;
                var totalPower = _currentPower.First(x => x.Key == lampId).Value;
                equipment.TotalLoad = totalPower;
            }
        }

        /// <summary>
        /// Applies each modification of the combination in order, so a later one overwrites what an
        /// earlier one set.
        /// </summary>
        private void SetArticleDescription(Structure.ModificationCombi modCombi, Structure.Article modifiedArticle)
        {
            foreach (var mod in modCombi.Modifications)
            {
                SetArticleDescription(mod, modifiedArticle);
            }
        }

        /// <summary>
        /// Copies entries with InformationTypeID 2 as the description, first for language 0 and
        /// then for each allowed language.
        /// </summary>
        private void SetArticleDescription(Structure.Modification mod, Structure.Article modifiedArticle)
        {
            foreach (var info in mod.LangDepInfos)
            {
                if (info.InformationTypeID == 2)
                {
                    modifiedArticle.SetDescription(0, info.GetContent(0));
                    foreach (var langId in _languageController.AllowedLanguages)
                    {
                        modifiedArticle.SetDescription(langId, info.GetContent(langId));
                    }
                }
            }
        }

        private void SetArticleName(Structure.ModificationCombi modCombi, Structure.Article modifiedArticle)
        {
            foreach (var mod in modCombi.Modifications)
            {
                SetArticleName(mod, modifiedArticle);
            }
        }

        /// <summary>
        /// Copies entries with InformationTypeID 0 as the name with the length appended, for
        /// example "Name 1500mm".
        /// </summary>
        private void SetArticleName(Structure.Modification mod, Structure.Article modifiedArticle)
        {
            foreach (var info in mod.LangDepInfos)
            {
                if (info.InformationTypeID == 0)
                {
                    modifiedArticle.SetName(0, $"{info.GetContent(0)} {_length}mm");
                    foreach (var langId in _languageController.AllowedLanguages)
                    {
                        modifiedArticle.SetName(langId, $"{info.GetContent(langId)} {_length}mm");
                    }
                }
            }
        }

        /// <summary>
        /// Applies each modification in order, so the last one with a number entry wins.
        /// </summary>
        private void SetArticleNumber(Structure.ModificationCombi modCombi, Structure.Article modifiedArticle)
        {
            foreach (var mod in modCombi.Modifications)
            {
                SetArticleNumber(mod, modifiedArticle);
            }
        }

        /// <summary>
        /// Copies entries with InformationTypeID 1 as the number with the length appended, for
        /// example "A100 1500mm".
        /// </summary>
        private void SetArticleNumber(Structure.Modification mod, Structure.Article modifiedArticle)
        {
            foreach (var info in mod.LangDepInfos)
            {
                if (info.InformationTypeID == 1)
                {
                    modifiedArticle.SetNumber(0, $"{info.GetContent(0)} {_length}mm");
                    foreach (var langId in _languageController.AllowedLanguages)
                    {
                        modifiedArticle.SetNumber(langId, $"{info.GetContent(langId)} {_length}mm");
                    }
                }
            }
        }

        /// <summary>
        /// Loads the strip article and sends the configured copy on only if the article has no
        /// invalid photometries; otherwise nothing happens.
        /// </summary>
        private void SendToDialux()
        {
            var article = _databaseAccess.Dba.GetLuminaireUsingFileCache(_currentArticleId);
            if (!ULDEngine.HasArticleInvalidPhotometries(article))
            {
                ULDEngine.CreateULDAndSendToProject(ConfigureArticle(article), false);
            }
        }

        /// <summary>
        /// Same check as SendToDialux, then saves the configured copy through SaveAsUld.
        /// </summary>
        private void ExportUld()
        {
            var article = _databaseAccess.Dba.GetLuminaireUsingFileCache(_currentArticleId);
            if (!ULDEngine.HasArticleInvalidPhotometries(article))
            {
                _databaseAccess.SaveAsUld(ConfigureArticle(article));
            }
        }

        /// <summary>
        /// Same check as SendToDialux, then exports the configured copy's photometry.
        /// </summary>
        private void ExportPhotometry()
        {
            var article = _databaseAccess.Dba.GetLuminaireUsingFileCache(_currentArticleId);
            if (!ULDEngine.HasArticleInvalidPhotometries(article))
            {
                _databaseAccess.ExportPhotometry(ConfigureArticle(article));
            }
        }

        /// <summary>
        /// Opens the article page with a deep clone of the repository article. The clone takes
        /// localized texts from the loaded article and flux, power and size from the configured
        /// one, so the stored article is left as it was.
        /// </summary>
        private void ViewArticlePage()
        {
            if (_currentArticleId != 0)
            {
                var article = _databaseAccess.Dba.GetLuminaireUsingFileCache(_currentArticleId);
                var clonedArticle = _databaseAccess.Articles[_currentArticleId].DeepClone();
                clonedArticle.Name = article.GetName(_languageController.LanguageId);
                clonedArticle.Number = article.GetNumber(_languageController.LanguageId);
                clonedArticle.DescriptionText = article.GetDescription(_languageController.LanguageId);

                var configuredArticle = ConfigureArticle(article);
                foreach (var lamp in configuredArticle.GetLamps())
                {
                    // FirstOrDefault yields null when a configured lamp id has no matching lamp,
                    // and the assignment then throws.
                    clonedArticle.Lamps.FirstOrDefault(l => l.NodeId == lamp.ID).Flux = lamp.LampData.Flux;
                    clonedArticle.Lamps.FirstOrDefault(l => l.NodeId == lamp.ID).Power = lamp.LampData.Power;
                }
                clonedArticle.Flux = configuredArticle.GetLamps().Sum(l => l.LampData.Flux);
                clonedArticle.TotalFlux = configuredArticle.GetLamps().Sum(l => l.LampData.Flux);
                clonedArticle.Power = configuredArticle.GetLamps().Sum(l => l.LampData.Power);
                // Geometry sizes are in metres, so they are multiplied by 1000 and rounded to two
                // decimals; for example, 0.025 becomes 25.
                clonedArticle.Width = Math.Round(configuredArticle.Geometries.First().SizeX * 1000, 2);
                clonedArticle.Length = Math.Round(configuredArticle.Geometries.First().SizeY * 1000, 2);
                clonedArticle.Height = Math.Round(configuredArticle.Geometries.First().SizeZ * 1000, 2);

                _navigationFrame.LoadArticlePageViewModel(clonedArticle, configuredArticle);
            }
        }

        /// <summary>
        /// The configurator steps; the value decides which list is shown, how a selection is
        /// handled and which flux factors apply.
        /// </summary>
        private enum ArticleType
        {
            Strip,
            Profile,
            Cover
        }
    }
}
