/*
 * Opens the manufacturer catalogue database and provides its articles, plus send, save and export
 * actions, to the rest of the plug-in. The constructor opens a DBA on Catalogue.dxb under the
 * common application data folder and checks the search tables. It then builds the article
 * structure from a search zip chosen by language. When the generator raises StructureCreated,
 * LoadProducts assigns its dictionaries and raises ArticlesRead, so Articles, Lamps, Groups and
 * Leos are null until then. Send, save and export fetch each luminaire by NodeId and current
 * language, and switch to a configured clone from ConfigureArticle when an equipment id is given.
 * ChangeLanguage and ChangeRegion rebuild the structure, which raises ArticlesRead again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Dial.Dialux.LuminaireData.LuminaireDataTools;
using Dial.PhotometrySuite.Export.Public;
using Dial.PlugInComponents;
using Dial.PlugInComponents.Model;
using PremiumPlugInTemplate.Controller;
using Ookii.Dialogs.Wpf;
using Structure;
using PremiumPlugInTemplate.Model;
using PremiumPlugInTemplate.Resources;
using NewDatabaseSupport;
using PhotometryExport;
using Article = Dial.PlugInComponents.Model.Article;

namespace PremiumPlugInTemplate.Repository
{
    public class DatabaseAccess : IDatabaseAccess
    {
        private readonly ILanguageController _languageController;
        private PhotometryExporter _photometryExporter;
        private PhotometricFolderBrowser _photometricFolderBrowser;
        /// <summary>
        /// Holds the folder confirmed in the last photometry export. Both ExportPhotometry dialogs
        /// use it as their starting folder.
        /// </summary>
        private string _ldcTempPath;
        private const string DatabaseFile = "Catalogue.dxb";
        /// <summary>
        /// Formatted with the language id, so language 7 reads "SearchTable(7).zip" in the database
        /// folder.
        /// </summary>
        private const string SearchZipFile = "SearchTable({0}).zip";
        private ArticleStructureGenerator _articleStructureGenerator;

        public string DbFileFolder { get; set; }
        public string DbFilePath { get; set; }
        public string StFilePath { get; set; }
        /// <summary>
        /// Kept across reloads; LoadProducts fills it only while it is null.
        /// </summary>
        public Region SelectedRegion { get; set; }

        private NewDbSupporter NewDbAccess { get; set; }
        public DBA Dba { get; set; }
        public ConcurrentDictionary<int, Article> Articles { get; private set; }
        public ConcurrentDictionary<int, Lamp> Lamps { get; private set; }
        public ConcurrentDictionary<string, Group> Groups { get; private set; }
        public ConcurrentDictionary<int, Leo> Leos { get; private set; }
        public ConcurrentDictionary<int, Region> Regions { get; private set; }

        public DatabaseAccess(ILanguageController languageController, ILoggingController loggingController)
        {
            // Regions starts as an empty dictionary so it can be read before the first load; the
            // other dictionaries stay null until LoadProducts runs.
            Regions = new ConcurrentDictionary<int, Region>();
            _languageController = languageController;
            DbFileFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), 
                "DIALux Plugins\\" + Configuration.ManufName);
            DbFilePath = Path.Combine(DbFileFolder, DatabaseFile);
            Dba = InitDba(DbFilePath);
            Dba.OpenDBConnection();

            NewDbAccess = new NewDbSupporter(DbFilePath, string.Empty, Configuration.SearchTableProfile);
            // If CheckAndBuildSearchTable reports failure, a message is shown and Environment.Exit
            // ends the whole process with code 0, so the constructor never returns in that case.
            if (!NewDbAccess.CheckAndBuildSearchTable(false, false))
            {
                System.Windows.MessageBox.Show(
                    CatalogueResource.CouldNotCreateSearchtables,
                    CatalogueResource.ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                Environment.Exit(0);
            }

            InitArticleStructureGenerator();
        }

        private DBA InitDba(string dbFilePath)
        {
            // Turns on the catalogue cache with the priority strategy, limited to 100 articles and
            // 1000 items.
            return new DBA(dbFilePath)
            {
                UseCatalogueCache = true,
                ArticleCacheLimit = 100,
                ArticleCacheStrategy = DBA.CacheStrategy.Priority,
                ItemCacheLimit = 1000,
                ItemCacheStrategy = DBA.CacheStrategy.Priority
            };
        }

        private void InitArticleStructureGenerator()
        {
            StFilePath = Path.Combine(DbFileFolder, string.Format(SearchZipFile, _languageController.LanguageId));
            _articleStructureGenerator = new ArticleStructureGenerator(StFilePath);
            // Subscribing before ReadArticles ensures LoadProducts receives StructureCreated even
            // if it is raised during that call. Each call creates a new generator, so the
            // dictionaries are replaced, not merged.
            _articleStructureGenerator.StructureCreated += LoadProducts;
            _articleStructureGenerator.ReadArticles(false);
        }

        private void LoadProducts()
        {
            Articles = _articleStructureGenerator.Articles;
            Lamps = _articleStructureGenerator.Lamps;
            Groups = _articleStructureGenerator.Groups;
            Leos = _articleStructureGenerator.Leos;
            Regions = _articleStructureGenerator.Regions;

            // Regionalization is text parsed with bool.Parse, so it must read "true" or "false" in
            // any case. Any other text throws FormatException.
            if (bool.Parse(Configuration.Regionalization))
            {
                if (Regions.Any() && Regions != null)
                {
                    if (SelectedRegion == null)
                    {
                        // Only an unset region is filled, so a region set through ChangeRegion
                        // survives the reload. Otherwise the first entry the dictionary enumerates
                        // is taken.
                        SelectedRegion = Regions.FirstOrDefault().Value;
                    }
                }
            }

            // Articles that belong to no group are dropped. ConcurrentDictionary allows TryRemove
            // while it is being enumerated, so this loop does not throw.
            foreach (var article in Articles.Where(a => a.Value.Groups.Count == 0))
            {
                Article removedArticle;
                Articles.TryRemove(article.Key, out removedArticle);
            }

            // Raised only after every dictionary is assigned and filtered, so handlers see the
            // finished catalogue.
            InvokeArticlesRead();
        }

        public GroupElement GetGroupElement(int id)
        {
            // Group element keys are id strings, so id 42 is looked up as "42". First throws
            // InvalidOperationException when no group contains that key.
            return Groups.First(x => x.Value.Elements.ContainsKey(id.ToString())).Value.Elements[id.ToString()];
        }

        #region SEND TO DIALUX

        public void SendToDialux(IEnumerable<SpecSearchArticle> articles)
        {
            foreach (var article in articles)
            {
                // Each entry is sent as its base article; the EquipmentId of a SpecSearchArticle
                // is not used by this overload.
                SendToDialux(article.BaseArticle);
            }
        }

        public void SendToDialux(Article article)
        {
            var structureArticle =
                Dba.GetLuminaireUsingFileCache(article.NodeId, _languageController.LanguageId);

            // Articles with invalid photometries are skipped silently, with no message to the
            // user.
            if (ULDEngine.HasArticleInvalidPhotometries(structureArticle))
            {
                return;
            }

            ULDEngine.CreateULDAndSendToProject(structureArticle, uploadOverrideFiles: false);
        }

        public void SendToDialux(Article article, int equipmentId, string number)
        {
            Structure.Article structureArticle = Dba.GetLuminaireUsingFileCache(article.NodeId, _languageController.LanguageId);

            if (ULDEngine.HasArticleInvalidPhotometries(structureArticle))
            {
                return;
            }

            if (equipmentId > 0)
            {
                // A positive equipment id sends a configured clone carrying the given number. Zero
                // or a negative id sends the luminaire as fetched.
                ULDEngine.CreateULDAndSendToProject(ConfigureArticle(structureArticle, equipmentId, number), uploadOverrideFiles: false);
            }
            else
            {
                ULDEngine.CreateULDAndSendToProject(structureArticle, uploadOverrideFiles: false);
            }
        }
        #endregion

        #region SAVE AS ULD

        public void SaveAsUld(IEnumerable<SpecSearchArticle> articles)
        {
            foreach (var article in articles)
            {
                SaveAsUld(article.BaseArticle);
            }
        }

        public void SaveAsUld(Article article)
        {
            Structure.Article structureArticle =
                Dba.GetLuminaireUsingFileCache(article.NodeId, _languageController.LanguageId);

            if (ULDEngine.HasArticleInvalidPhotometries(structureArticle))
            {
                return;
            }

            // An empty name means the dialog was cancelled, and nothing is written.
            string filename = GetFileNameFromDialog(article.Name, article.Number);

            if (filename.Equals(string.Empty)) return;

            ULDEngine.CreateULDAndSaveToFile(structureArticle, filename, uploadOverrideFiles: false);
        }

        public void SaveAsUld(Article article, int equipmentId, string number)
        {
            Structure.Article structureArticle = Dba.GetLuminaireUsingFileCache(article.NodeId, _languageController.LanguageId);

            if (ULDEngine.HasArticleInvalidPhotometries(structureArticle))
            {
                return;
            }

            if (equipmentId > 0)
            {
                // The configured variant proposes the passed number in the file name instead of
                // the article's own number.
                var filename = GetFileNameFromDialog(article.Name, number);
                if (filename.Equals(string.Empty)) return;
                ULDEngine.CreateULDAndSaveToFile(ConfigureArticle(structureArticle, equipmentId, number), filename, uploadOverrideFiles: false);
            }
            else
            {
                var filename = GetFileNameFromDialog(article.Name, article.Number);
                if (filename.Equals(string.Empty)) return;
                ULDEngine.CreateULDAndSaveToFile(structureArticle, filename, uploadOverrideFiles: false);
            }
        }

        public void SaveAsUld(Structure.Article structureArticle)
        {
            // Uses the luminaire as given, without the invalid-photometry check of the other
            // overloads. Name and number are read from slot 0.
            var filename = GetFileNameFromDialog(structureArticle.GetName(0), structureArticle.GetNumber(0));
            if (filename.Equals(string.Empty)) return;
            ULDEngine.CreateULDAndSaveToFile(structureArticle, filename, uploadOverrideFiles: false);
        }

        private string GetFileNameFromDialog(string articleName, string articleNumber)
        {
            var saveFileDialog = new SaveFileDialog {FileName = DeleteForbiddenCharactersFromFilename(articleNumber + "_" + articleName), AddExtension = true, Filter = "ULD file (*.uld)|*.uld"};

            // Any result other than OK, including closing the dialog, is returned as an empty
            // string, and every caller checks for it.
            if (saveFileDialog.ShowDialog() != DialogResult.OK) return string.Empty;
            return saveFileDialog.FileName;
        }

        private string DeleteForbiddenCharactersFromFilename(string filename)
        {
            // Strips the characters Windows reserves in file names, and also spaces. Number "12"
            // and name "Spot Mini/2" become "12_SpotMini2".
            filename = filename.Replace("<", "");
            filename = filename.Replace(">", "");
            filename = filename.Replace(":", "");
            filename = filename.Replace("\"", "");
            filename = filename.Replace("/", "");
            filename = filename.Replace("\\", "");
            filename = filename.Replace("|", "");
            filename = filename.Replace("?", "");
            filename = filename.Replace("*", "");
            filename = filename.Replace(" ", "");
            return filename;
        }

        #endregion

        #region LDC CREATION

        public byte[] GetLightDist(int id, int size)
        {
            var file = Dba.GetFile(id, true);

            // A missing file gives null instead of an image.
            if (file == null) return null;

            return GetLightDist(file, size);
        }

        public byte[] GetLightDist(Structure.File file, int size)
        {
            // Produces a square image: size is used for both width and height.
            return GetLightDist(file, new PolarLdcSettings { Width = size, Height = size });
        }

        private byte[] GetLightDist(Structure.File file, PolarLdcSettings settings)
        {
            var photometry = new Eulumdat2Impl();
            // The file bytes are parsed into an Eulumdat2Impl, and that object is rendered as a
            // polar chart.
            LuminaireFileReader.LoadLuminaireStream(file.BinaryContent, photometry);
            return LuminaireGraphicsCreator.LoadPolarLdc(photometry, settings);
        }

        #endregion

        public event Action ArticlesRead;

        private void InvokeArticlesRead()
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the check and the call cannot cause a NullReferenceException.
            var handler = ArticlesRead;
            if (handler != null) handler();
        }

        public void ExportPhotometry(Article article)
        {
            var specSearchArticle = new SpecSearchArticle(article);
            // A single article goes through the same dialog and export as a list.
            ExportPhotometry(new[]{specSearchArticle});
        }

        public void ExportPhotometry(IEnumerable<SpecSearchArticle> specSearchArticles)
        {
            // The browser and the exporter are created on first use and then reused, so their
            // settings carry over between calls.
            if (_photometricFolderBrowser == null)
            {
                _photometricFolderBrowser = new PhotometryExport.PhotometricFolderBrowser();
            }

            if (_photometryExporter == null)
            {
                _photometryExporter = new PhotometryExporter(DbFilePath);
            }

            _photometricFolderBrowser.AllowFolderCreation = true;
            _photometricFolderBrowser.CancelText = CatalogueResource.Cancel;
            _photometricFolderBrowser.ExportFormatText = CatalogueResource.ExportFormat;
            _photometricFolderBrowser.OKText = CatalogueResource.Ok;
            _photometricFolderBrowser.TitleText = CatalogueResource.ExportPhotometry;

            // The desktop is the starting folder only while no folder has been chosen; a folder
            // remembered in _ldcTempPath overrides it.
            if (string.IsNullOrEmpty(_photometricFolderBrowser.FolderPath) && Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop)))
            {
                _photometricFolderBrowser.InitialFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            }

            if (!string.IsNullOrEmpty(_ldcTempPath))
            {
                _photometricFolderBrowser.InitialFolder = _ldcTempPath;
            }

            // Nothing is exported unless the dialog is confirmed.
            if (_photometricFolderBrowser.ShowDialog() == DialogResult.OK)
            {
                _photometricFolderBrowser.InitialFolder = _photometricFolderBrowser.FolderPath;
                _ldcTempPath = _photometricFolderBrowser.FolderPath;

                var articles = new List<Structure.Article>();
                foreach (var specSearchArticle in specSearchArticles)
                {
                    // Entries with an equipment id become configured clones; others use Clone() of
                    // the fetched luminaire. Neither branch passes the object returned by
                    // GetLuminaireUsingFileCache itself.
                    if (specSearchArticle.EquipmentId != 0)
                    {
                        var article = specSearchArticle.BaseArticle;
                        var structureArticle =
                            Dba.GetLuminaireUsingFileCache(article.NodeId, _languageController.LanguageId);
                        var configuredArticle = ConfigureArticle(structureArticle, specSearchArticle.EquipmentId, specSearchArticle.DisplayedArticleNumber);
                        articles.Add(configuredArticle);
                    }
                    else
                    {
                        var article = specSearchArticle.BaseArticle;
                        var structureArticle =
                            Dba.GetLuminaireUsingFileCache(article.NodeId, _languageController.LanguageId).Clone() as Structure.Article;
                        articles.Add(structureArticle);
                    } 
                }

                // Files are named from article number and name. The file type and IES rotation
                // come from the choices made in the dialog.
                var settings = new PhotometryExportSettings
                {
                    LangId = _languageController.LanguageId,
                    FileType = _photometricFolderBrowser.PhotometryType,
                    RotateIes = _photometricFolderBrowser.RotateBy90,
                    FileNamePattern = "<Article_Number>_<Article_Name>"
                };

                _photometryExporter.ExportPhotometries(articles, _photometricFolderBrowser.FolderPath, Configuration.ManufName, settings);
            }
        }

        public void ExportPhotometry(Article article, int equipmentId, string number)
        {
            if (equipmentId > 0)
            {
                var structureArticle = Dba.GetLuminaireUsingFileCache(article.NodeId, _languageController.LanguageId);
                var configuredArticle = ConfigureArticle(structureArticle, equipmentId, number);
                // Calls the Structure.Article overload, which shows the same folder dialog for the
                // one configured luminaire.
                ExportPhotometry(configuredArticle);
            }
            else
            {
                ExportPhotometry(article);
            }
        }

        public void ExportPhotometry(Structure.Article configuredArticle)
        {
            // Repeats the dialog setup of the list overload and shares its browser, exporter and
            // remembered folder.
            if (_photometricFolderBrowser == null)
            {
                _photometricFolderBrowser = new PhotometryExport.PhotometricFolderBrowser();
            }

            if (_photometryExporter == null)
            {
                _photometryExporter = new PhotometryExporter(DbFilePath);
            }

            _photometricFolderBrowser.AllowFolderCreation = true;
            _photometricFolderBrowser.CancelText = CatalogueResource.Cancel;
            _photometricFolderBrowser.ExportFormatText = CatalogueResource.ExportFormat;
            _photometricFolderBrowser.OKText = CatalogueResource.Ok;
            _photometricFolderBrowser.TitleText = CatalogueResource.ExportPhotometry;

            if (string.IsNullOrEmpty(_photometricFolderBrowser.FolderPath) && Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop)))
            {
                _photometricFolderBrowser.InitialFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            }

            if (!string.IsNullOrEmpty(_ldcTempPath))
            {
                _photometricFolderBrowser.InitialFolder = _ldcTempPath;
            }

            if (_photometricFolderBrowser.ShowDialog() == DialogResult.OK)
            {
                _photometricFolderBrowser.InitialFolder = _photometricFolderBrowser.FolderPath;
                _ldcTempPath = _photometricFolderBrowser.FolderPath;

                var articles = new List<Structure.Article> { configuredArticle };

                var settings = new PhotometryExportSettings
                {
                    LangId = _languageController.LanguageId,
                    FileType = _photometricFolderBrowser.PhotometryType,
                    RotateIes = _photometricFolderBrowser.RotateBy90,
                    FileNamePattern = "<Article_Number>_<Article_Name>"
                };

                _photometryExporter.ExportPhotometries(articles, _photometricFolderBrowser.FolderPath, Configuration.ManufName, settings);
            }
        }

        public ManufacturerInfo GetManufacturerInfo()
        {
           var info = Dba.GetManufacturerInfoList(false);
            // Returns the first entry, or null when the list is null or empty.
            if (info != null && info.Any())
            {
                return info[0];
            }

            return null;
        }

        public void ChangeLanguage(int langId)
        {
            _languageController.ChangeLanguage(langId);
            // Reloading rebuilds the search zip path with the new language id, and ArticlesRead
            // fires again after the load.
            InitArticleStructureGenerator();
        }

        public void ChangeRegion(Region region)
        {
            SelectedRegion = region;
            // The region is stored before the reload, so LoadProducts keeps it instead of picking
            // the first region.
            InitArticleStructureGenerator();
        }

        public Structure.Article ConfigureArticle(Article article, int equipmentId, string number)
        {
            var structureArticle = Dba.GetLuminaireUsingFileCache(article.NodeId, _languageController.LanguageId);
            return ConfigureArticle(structureArticle, equipmentId, number);
        }

        private Structure.Article ConfigureArticle(Structure.Article structureArticle, int equipmentId, string number)
        {
            // All changes below are applied to the object returned by Clone(), and that object is
            // the result.
            var tempArticle = (Structure.Article) structureArticle.Clone();
            // Within the first optional group of the first combi, picks the first combi that has a
            // geometry with the equipment id; First throws if none matches. That combi then
            // becomes the only choice: the optional groups are cleared and it is added to the top
            // combi with SortNo 0.
            var geometry =
                tempArticle.GeometryCombis[0].GeometryCombiOptionals[0].GeometryCombis.First(
                    g => g.Geometries.Any(x => x.ID == equipmentId));
            
            geometry.SortNo = 0;
            tempArticle.GeometryCombis[0].GeometryCombiOptionals.Clear();
            tempArticle.GeometryCombis[0].GeometryCombis.Add(geometry);

            // The number is written for slot 0, for every allowed language id and for 2057, so the
            // configured number is set in each of these.
            tempArticle.SetNumber(0, number);
            foreach (var languageId in _languageController.AllowedLanguages)
            {
                tempArticle.SetNumber(languageId, number);    
            }
            tempArticle.SetNumber(2057, number);
        
            // Only the first file of the first geometry of the top combi is converted.
            // Files.First() throws if that geometry has no files.
            ConvertPhotometryToAbsoluteIfNecessary(tempArticle.GeometryCombis[0].Geometries.First().Files.First());

            // XOR with a nonzero geometry id gives the clone an id different from the base
            // article: article 12 with geometry 5 becomes 9, and XOR with 5 again gives 12.
            tempArticle.ID ^= geometry.ID;
            return tempArticle;
        }

        private void ConvertPhotometryToAbsoluteIfNecessary(Structure.File photometricFile)
        {
            if (photometricFile == null)
            {
                return;
            }

            using (var memoryStream = new MemoryStream(photometricFile.BinaryContent))
            {
                var importer = Dial.PhotometrySuite.Import.Module.CreatePhotometryParser();
                var photometricData = importer.Parse(memoryStream);
                // Relative data is converted to absolute and re-exported as LDT bytes in UTF-8,
                // replacing the file content. Absolute data is left as stored.
                if (!photometricData.IsAbsolutePhotometry)
                {
                    photometricData.ConvertFromRelativeToAbsolute();
                    var export = Dial.PhotometrySuite.Export.Module.CreateLdtExport();
                    var newBinaryContent = export.ExportAsByteArray(photometricData, System.Text.Encoding.UTF8);
                    photometricFile.BinaryContent = newBinaryContent;
                }
            }
        }

        #region ROLF_EXPORT

        public void ExportRolf(Article article)
        {
            ExportRolf(new List<Article>{article});
        }

        public void ExportRolf(List<Article> articles)
        {
            foreach (var article in articles)
            {
                try
                {
                    // Only articles with a non-blank AdditionalFile1 entry are exported, and the
                    // value must be an integer file id.
                    if (article.AdditionalInfos.ContainsKey("AdditionalFile1") && !string.IsNullOrWhiteSpace(article.AdditionalInfos["AdditionalFile1"]))
                    {
                        var fileId = Convert.ToInt32(article.AdditionalInfos["AdditionalFile1"]);
                        var file = Dba.GetFile(fileId, true);
                        // The folder dialog appears once for each article that has a file.
                        // Cancelling it skips only that article.
                        var folder = GetFolderFromDialog();

                        if (!string.IsNullOrWhiteSpace(folder))
                        {
                            // The file keeps its stored FileName, and WriteAllBytes overwrites any
                            // existing file with that name.
                            System.IO.File.WriteAllBytes(Path.Combine(folder, file.FileName), file.BinaryContent);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure, such as a non-numeric id or a null file, skips that article and
                    // continues with the next one.
                    continue;
                }
            }
        }

        private string GetFolderFromDialog()
        {
            var browser = new VistaFolderBrowserDialog();
    
            // ShowDialog returns a nullable bool, and only true counts as a choice; false and null
            // both give an empty string.
            if (browser.ShowDialog()==true)
            {
                return browser.SelectedPath;
            }
            else
            { 
                return string.Empty;
            }
        }

        #endregion
    }
}
