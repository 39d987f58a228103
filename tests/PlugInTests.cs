/*
 * Tests the catalogue plug-in against a fresh copy of a sample catalogue. PlugIn builds a
 * DatabaseAccess through reflection, opens its connection, builds the search table and sets up the
 * article structure generator. The test classes then read from that instance or export from it.
 * Several classes keep one static PlugIn for all their facts, so SelectedRegion and files in its
 * folder are shared between those facts. Dialogs are answered by PlugIn.Answer inside
 * Catalogue.OnUiThread. Processes, the environment variable and the IFC server are checked through
 * the files and messages they leave.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using Dial.PlugInComponents.Model;
using Force.DeepCloner;
using Ninject;
using PhotometryExport;
using PremiumPlugInTemplate.Controller;
using PremiumPlugInTemplate.Model;
using PremiumPlugInTemplate.Repository;
using PremiumPlugInTemplate.Resources;
using PremiumPlugInTemplate.Services;
using DBA = Structure.DBA;
using File = System.IO.File;
using Stubs;
using Xunit;
using Article = Dial.PlugInComponents.Model.Article;

namespace Tests
{
    /// <summary>
    /// Part 004's catalogue access as the program starts it, on a copy of the sample catalogue with
    /// one article more that belongs to no group, with an empty photometry and a second lamp without
    /// socket. The constructor of DatabaseAccess names WPF types, which cannot run under Mono: its
    /// steps are run one by one instead, the same way.
    /// </summary>
    public class PlugIn
    {
        /// <summary>
        /// Created without running any constructor, so only what the PlugIn constructor assigns or
        /// calls is set up; every other field keeps its default value.
        /// </summary>
        public readonly DatabaseAccess Access;
        /// <summary>
        /// Directory of the catalogue copy; the facts write scripts, marker files and exports here,
        /// and the search table zip is expected here.
        /// </summary>
        public readonly string Folder;

        /// <summary>
        /// extraSql is appended after the fixed inserts, so it can change rows already inserted. A
        /// null argument adds nothing, because string concatenation treats null as empty.
        /// </summary>
        public PlugIn(string extraSql = null)
        {
            // The equipment rows 1071 and 1072 attach lamp 1 and the new lamp 9 to the new Leo
            // 107.
            var path = Catalogue.Make("INSERT INTO Article VALUES (7, 7, 10, 'Downlight', '', 0.2, 0.2, 0.1, 0.2);" +
                                      "INSERT INTO ArticleInformation VALUES (7, 0, 0, 'Loose 7001'), (7, 0, 1, 'LO-7001');" +
                                      "INSERT INTO Leo VALUES (107, 7, NULL, 0.8, 0.1, 0.1, 0, 0); INSERT INTO Lamp VALUES (9, 'LED 6W', 600, 6, '3000', 80, 'LED', NULL, NULL);" +
                                      "INSERT INTO Equipment VALUES (1071, 107, 1, 1, 20, 1), (1072, 107, 9, 1, 6, 2);" + extraSql);
            Folder = Path.GetDirectoryName(path);
            // GetUninitializedObject skips the constructor, so each step it would take is repeated
            // below, in its order: language controller, paths, Dba, connection, search table,
            // structure generator.
            Access = (DatabaseAccess)FormatterServices.GetUninitializedObject(typeof(DatabaseAccess));
            Set(Access, "_languageController", new LanguageController());
            Access.DbFileFolder = Folder;
            Access.DbFilePath = path;
            // InitDba is private. Call selects it by the runtime type of the path, here a single
            // string parameter.
            Access.Dba = (DBA)Call(Access, "InitDba", path);
            Access.Dba.OpenDBConnection();
            // The build's result is asserted, so a catalogue that cannot get a search table fails
            // here rather than in a later fact.
            Catalogue.OnUiThread(() => Assert.True(new NewDatabaseSupport.NewDbSupporter(path, string.Empty, Configuration.SearchTableProfile).CheckAndBuildSearchTable(false, false)));
            // Comes last, after the connection is open and the search table exists.
            Call(Access, "InitArticleStructureGenerator");
        }

        /// <summary>
        /// Finds a non-public instance method whose parameter types exactly match the runtime types
        /// of the arguments. A null argument fails at GetType, and a method with no exact match is
        /// not found.
        /// </summary>
        public static object Call(object target, string method, params object[] arguments)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, arguments.Select(a => a.GetType()).ToArray(), null).Invoke(target, arguments);
        }

        public static void Set(object target, string field, object value)
        {
            // Looks the field up on the runtime type by name, among instance fields only.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// Each call gives a new kernel in which IDatabaseAccess is bound to this Access.
        /// Controllers resolved with Get&lt;T&gt; therefore work on the shared catalogue and see
        /// its current SelectedRegion.
        /// </summary>
        public StandardKernel Kernel()
        {
            var kernel = new StandardKernel();
            kernel.Bind<IDatabaseAccess>().ToConstant(Access);
            return kernel;
        }

        /// <summary>Answers the next modal WinForms dialog the program opens, as a user would.</summary>
        public static void Answer(Action<Form> answer)
        {
            // A WinForms timer ticks through the message loop of the thread that created it.
            // Arming it just before a modal dialog opens on that same thread lets the ticks run
            // inside the dialog's own loop, every 50 ms.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Takes the most recently opened visible modal form. Until the dialog shows, the
                // tick returns and tries again 50 ms later.
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                if (form == null)
                    return;
                // Stopped first, so the answer runs once only. BeginInvoke posts it to run on the
                // form's thread after the tick handler returns.
                timer.Stop();
                form.BeginInvoke(answer, form);
            };
            timer.Start();
        }
    }

    /// <summary>
    /// Each fact builds its own PlugIn, so a language or region change in one fact never reaches
    /// another.
    /// </summary>
    public class StartUpTests
    {
        [Fact]
        public void TheCatalogueIsLoadedAndArticlesWithoutGroupsAreDropped()
        {
            var plugIn = new PlugIn();
            var access = plugIn.Access;

            // Article 7 exists in the Article table but has no group rows, so it is absent from
            // the keys.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, access.Articles.Keys.OrderBy(k => k));
            // 2057 is the language used when no other is chosen, as LanguageTests shows, and it
            // names the built table's file.
            Assert.True(File.Exists(Path.Combine(plugIn.Folder, "SearchTable(2057).zip")));
            Assert.Equal(new[] { "Group1", "Group2", "Group3", "Group4", "Group5", "Group6" }, access.Groups.Keys.OrderBy(k => k));
            // These counts include the lamp and the Leo added by the PlugIn constructor.
            Assert.Equal(9, access.Lamps.Count);
            Assert.Equal(7, access.Leos.Count);
            // An empty photometry or socket reads as an empty value at its position.
            Assert.Equal(0, access.Leos[107].Ldc);
            Assert.Equal(string.Empty, access.Lamps[9].Socket);
            Assert.Equal("Europe", access.SelectedRegion.Name);
            // Europe's list leaves out SB-2001, which the Asia region includes in
            // ChangingTheLanguageReadsItsSearchTable.
            Assert.Equal(new[] { "DA-1001", "DA-1002", "LL-3001", "FT-4001", "FX-5001" }, access.SelectedRegion.UsedInArticles.Select(a => a.Number));

            var downlight = access.Articles[1];
            Assert.Equal("Downlight Aura 1001", downlight.Name);
            Assert.Equal(3, downlight.Equipments.Count);
            Assert.Equal("1 x 20 W", downlight.Equipments[0].NrLampsAndPower.Item1);
            Assert.Equal("IP44", downlight.DCProtection.Single().Value);
            Assert.Equal("50000 h", downlight.AdditionalInfos["AdditionalText4"]);
            // Same, not Equal: the article's group element is the very object held in the
            // catalogue's groups.
            Assert.Same(access.Groups["Group1"].Elements["201"], downlight.Groups["Group1"].Elements["201"]);
            Assert.Equal("Office", access.GetGroupElement(201).Name);
            // An id with no element throws instead of returning null.
            Assert.Throws<InvalidOperationException>(() => access.GetGroupElement(999));

            var strip = access.Articles[6];
            Assert.Equal(0.9, strip.Accessories.Single(a => a.AccessoryType == "Profile").FluxCorrectionFactor);
            // Single requires each accessory combination to carry exactly one modified photometry;
            // combis 6 and 7 appear in that order.
            Assert.Equal(new[] { 6, 7 }, strip.AccessoryCombis.Select(c => c.ModifiedLdcs.Single().ModifiedLdcFileId));
            Assert.Equal("16", strip.Accessories[0].AdditionalInfos[Configuration.LedStripConfiguratorProfileCoverWidthAdditionalTextAccessory]);
        }

        [Fact]
        public void ChangingTheLanguageReadsItsSearchTable()
        {
            var access = new PlugIn().Access;
            var read = 0;
            // Counts each time the articles are read again.
            access.ArticlesRead += () => read++;

            access.ChangeLanguage(1031);
            // One change of language gives one read, and the names now come from the 1031 table.
            Assert.Equal(1, read);
            Assert.Equal("Strahler Beam 2001", access.Articles[3].Name);
            Assert.Equal("Büro", access.GetGroupElement(201).Name);

            access.ChangeLanguage(1036);
            Assert.Equal("Spot Beam 2001", access.Articles[3].Name);
            Assert.Equal("Office", access.GetGroupElement(201).Name);

            // A region chosen by the user is kept through the reload.
            access.ChangeRegion(access.Regions.Values.Single(r => r.Name == "Asia"));
            // Two language changes and one region change give three reads, so a region change
            // reloads too.
            Assert.Equal(3, read);
            Assert.Equal("Asia", access.SelectedRegion.Name);
            Assert.Equal(new[] { "DA-1001", "SB-2001", "LL-3001", "FX-5001" }, access.SelectedRegion.UsedInArticles.Select(a => a.Number));
        }

        [Fact]
        public void TheManufacturerInfoHasItsPicture()
        {
            var info = new PlugIn().Access.GetManufacturerInfo();
            Assert.Equal("Example Vendor", info.Name);
            // The picture's content begins with the PNG file signature. A picture index with no
            // picture gives null, not an exception.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, info.GetPicture(0).BinaryContent.Take(4));
            Assert.Null(info.GetPicture(1));
        }
    }

    public class SearchTests
    {
        /// <summary>
        /// One catalogue for all facts in this class; the facts that depend on the region set
        /// SelectedRegion themselves before resolving the controller.
        /// </summary>
        private static readonly PlugIn Shared = new PlugIn();

        [Fact]
        public void ThreeLevelsWithoutARegion()
        {
            Shared.Access.SelectedRegion = null;
            // Resolved after the region is set, through a kernel that hands out Shared.Access.
            var search = Shared.Kernel().Get<SearchController>();

            Assert.Equal(new[] { "Office", "Retail", "Outdoor" }, search.GetLevel1Elements().Select(e => e.Name));
            Assert.Equal(new[] { "Downlights", "Linear luminaires", "LED strips" }, search.GetLevel2Elements("Office").Select(e => e.Name));
            Assert.Equal(new[] { "DA-1001", "DA-1002" }, search.GetLevel3Articles("Office", "Downlights").Select(a => a.Number));
            Assert.Equal(new[] { "Aura", "Beam", "Lumo", "Terra", "Flex" }, search.GetGroupElements(Configuration.ProductFamilySearchGroupKey).Select(e => e.Name));
            // A level-1 name with no element throws rather than giving an empty list.
            Assert.Throws<InvalidOperationException>(() => search.GetLevel2Elements("Nowhere"));
        }

        [Fact]
        public void ThreeLevelsWithARegion()
        {
            Shared.Access.SelectedRegion = Shared.Access.Regions.Values.Single(r => r.Name == "Asia");
            var search = Shared.Kernel().Get<SearchController>();

            // With Asia selected, levels and families shrink to those used by Asia's articles:
            // Outdoor and Terra disappear.
            Assert.Equal(new[] { "Office", "Retail" }, search.GetLevel1Elements().Select(e => e.Name));
            Assert.Equal(new[] { "DA-1001" }, search.GetLevel3Articles("Office", "Downlights").Select(a => a.Number));
            Assert.Equal(new[] { "Aura", "Beam", "Lumo", "Flex" }, search.GetGroupElements(Configuration.ProductFamilySearchGroupKey).Select(e => e.Name));
        }

        [Fact]
        public void SpecificationListsAndFiltersChainAsTheSearchPageDoes()
        {
            var search = Shared.Kernel().Get<SearchController>();
            IList<Article> articles = Shared.Access.Articles.Values.OrderBy(a => a.Number).ToList();

            // AddDefault puts the caption first, so productTypes[0] is "Product type" and the
            // group names follow.
            var productTypes = search.Get.GroupNames(articles, 2).AddDefault(CatalogueResource.ComboBox1Text);
            Assert.Equal(new[] { "Product type", "Downlights", "Spotlights", "Linear luminaires", "Floodlights", "LED strips" }, productTypes);
            // Choosing the caption returns the same list instance, unfiltered.
            Assert.Same(articles, search.FilterBy.GroupName(articles, 2, productTypes, productTypes[0]));
            articles = search.FilterBy.GroupName(articles, 2, productTypes, "Downlights");
            Assert.Equal(new[] { "DA-1001", "DA-1002" }, articles.Select(a => a.Number));

            var temperatures = search.Get.ColorTemperature(articles, null).AddDefault(CatalogueResource.ComboBox4Text);
            Assert.Equal(new[] { "Colour temperature", "3000 K", "4000 K" }, temperatures);
            // The second argument limits the CRI values to articles with that colour temperature:
            // 4000 gives 80 and 90, 3000 only 80.
            Assert.Equal(new[] { "80", "90" }, search.Get.Cri(articles, "4000"));
            Assert.Equal(new[] { "80" }, search.Get.Cri(articles, "3000"));
            Assert.Equal(new[] { "IP20", "IP44" }, search.Get.Protection(articles));
            // The option list starts with "-", as a combo box's contents would; choosing IP44
            // leaves only DA-1001.
            articles = search.FilterBy.Protection(articles, new[] { "-", "IP20", "IP44" }, "IP44");
            Assert.Equal(new[] { "DA-1001" }, articles.Select(a => a.Number));
            Assert.Equal(new[] { "DA-1001" }, search.FilterBy.ColorTemperature(articles, temperatures, "3000 K").Select(a => a.Number));
            // After narrowing to DA-1001, a name search for "beam" matches nothing.
            Assert.Empty(search.FilterBy.ArticleName(articles, "beam"));

            // An article without ratio or protection lists is kept by the filter and adds no values.
            articles = new List<Article> { articles[0], new Article { Number = "X", Lor = null, DCProtection = null } };
            Assert.Equal(new[] { "IP44" }, search.Get.Protection(articles));
            Assert.Equal(new[] { "85" }, search.Get.LightOutputRatios(articles));
            // X has no ratio list but still passes the 85 filter, next to DA-1001.
            Assert.Equal(new[] { "DA-1001", "X" }, search.FilterBy.LightOutputRatio(articles, new[] { "-", "85" }, "85").Select(a => a.Number));
        }
    }

    public class LanguageTests
    {
        /// <summary>
        /// Sets the thread culture, then reads the language a new LanguageController picks. The
        /// finally block puts back both the culture and the UI culture, so later tests on this
        /// thread keep their old cultures whatever the controller set.
        /// </summary>
        private static int Chosen(string culture)
        {
            var thread = Thread.CurrentThread;
            var (before, beforeUi) = (thread.CurrentCulture, thread.CurrentUICulture);
            try
            {
                thread.CurrentCulture = new System.Globalization.CultureInfo(culture);
                return new LanguageController().LanguageId;
            }
            finally
            {
                thread.CurrentCulture = before;
                thread.CurrentUICulture = beforeUi;
            }
        }

        private static string Probe(string argument)
        {
            // Runs LanguageProbe.exe in its own mono process, so its command line can differ from
            // the test runner's. The output is read to the end before waiting, so a full output
            // pipe cannot block the child.
            var probe = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LanguageProbe.exe")}\" {argument}")
            {
                UseShellExecute = false, RedirectStandardOutput = true
            });
            var output = probe.StandardOutput.ReadToEnd().Trim();
            probe.WaitForExit();
            return output;
        }

        [Fact]
        public void TheLanguageComesFromTheCommandLineTheCultureOrIs2057()
        {
            // A supported culture gives its id; an unsupported culture falls back to 2057.
            Assert.Equal(1031, Chosen("de-DE"));
            Assert.Equal(2057, Chosen("it-IT"));
            // A supported id on the command line is used. An unsupported id or a non-numeric
            // argument falls back to 2057.
            Assert.Equal("1036", Probe("1036"));
            Assert.Equal("2057", Probe("1040"));
            Assert.Equal("2057", Probe("french"));

            var controller = new LanguageController();
            // Changing to an unknown id also leaves the controller at 2057.
            controller.ChangeLanguage(9999);
            Assert.Equal(2057, controller.LanguageId);
        }
    }

    public class ArticleActionTests
    {
        /// <summary>
        /// Gives Leo 105 photometry id 30; LuminairesAreSentAsUldsUnlessTheirPhotometryIsInvalid
        /// expects article 5 to produce no file.
        /// </summary>
        private static readonly PlugIn Shared = new PlugIn("UPDATE Leo SET Ldc = 30 WHERE Id = 105;");

        [Fact]
        public void TheWebsiteLinkIsAvailableAndOpened()
        {
            var links = new WebsiteLinkController();
            var marker = Path.Combine(Shared.Folder, "opened");
            var script = Path.Combine(Shared.Folder, "open.sh");
            // The script's only effect is the marker file, so its existence proves the link was
            // opened.
            File.WriteAllText(script, $"#!/bin/sh\ntouch '{marker}'\n");
            Process.Start("chmod", $"+x \"{script}\"").WaitForExit();
            // The link is read from AdditionalText3. Pointing it at the script makes opening the
            // link run the script.
            var article = new Article { AdditionalInfos = { ["AdditionalText3"] = script } };

            Assert.True(links.WebsiteLinkAvailable(Shared.Access.Articles[1]));
            Assert.False(links.WebsiteLinkAvailable(Shared.Access.Articles[2]));
            // Article 2 has no link; opening it must not throw and must not create the marker.
            links.OpenArticleOnWebsite(Shared.Access.Articles[2]);
            links.OpenArticleOnWebsite(article);
            // The process starts without being awaited, so the marker is polled for up to 50 × 100
            // ms = 5 s.
            for (var i = 0; i < 50 && !File.Exists(marker); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(marker));
        }

        [Fact]
        public void TheArticlePageDrawsTheLightDistributionOfACataloguePhotometry()
        {
            // The result begins with the JPEG start marker, and a size of 240 gives a 240 × 240
            // picture.
            var jpeg = Shared.Access.GetLightDist(Shared.Access.Articles[1].Ldc, 240);
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
            using (var picture = System.Drawing.Image.FromStream(new MemoryStream(jpeg)))
                Assert.Equal(new System.Drawing.Size(240, 240), picture.Size);
            // A photometry id that is not in the catalogue gives null.
            Assert.Null(Shared.Access.GetLightDist(999, 240));
        }

        [Fact]
        public void TheDataSheetIsAPdfWithTheArticleTexts()
        {
            var sheets = new DataSheetRepository(Shared.Access, new LoggingController(), new LanguageController());
            // The sheet is written under the temp folder in a folder named after the manufacturer,
            // as "number_name.pdf".
            var pdf = Path.Combine(Path.GetTempPath(), Configuration.ManufName, "DA-1001_Downlight Aura 1001.pdf");
            try
            {
                sheets.ExportDataSheet(Shared.Access.Articles[1]);
            }
            catch (Win32Exception)
            {
                // No program here opens PDF files; the sheet is written before that.
            }

            var text = File.ReadAllText(pdf);
            Assert.StartsWith("%PDF-1.4", text);
            Assert.Contains("(Downlight Aura 1001) Tj", text);
            Assert.Contains("(Article No.: DA-1001) Tj", text);
            Assert.Contains("IP44", text);
            // The report library's unlicensed line is written into the PDF as a text string.
            Assert.Contains("(" + Stimulsoft.Report.StiReport.UnlicensedLine + ")", text);

            // Without a photometry that can be drawn, the sheet is written with no chart.
            var noPhotometry = Shared.Access.Articles[1].DeepClone();
            noPhotometry.Ldc = 999;
            // The new number gives a new file name, so the first sheet is not overwritten;
            // pdf.Replace builds that name.
            noPhotometry.Number = "DA-1001-N";
            try
            {
                sheets.ExportDataSheet(noPhotometry);
            }
            catch (Win32Exception)
            {
            }
            Assert.StartsWith("%PDF-1.4", File.ReadAllText(pdf.Replace("DA-1001_", "DA-1001-N_")));

            var noProtection = Shared.Access.Articles[2].DeepClone();
            // With its protection list emptied, the clone makes the export throw instead of
            // writing a sheet.
            noProtection.DCProtection.Clear();
            Assert.Throws<InvalidOperationException>(() => sheets.ExportDataSheet(noProtection));
        }

        [Fact]
        public void LuminairesAreSentAsUldsUnlessTheirPhotometryIsInvalid()
        {
            var project = Path.Combine(Shared.Folder, "project");
            // The variable sets the folder the files are written to. It is cleared in finally so
            // later facts do not inherit it.
            Environment.SetEnvironmentVariable("ULD_PROJECT_FOLDER", project);
            try
            {
                Shared.Access.SendToDialux(Shared.Access.Articles[1]);
                // The overload with 1012 and a number writes a second file under that number.
                Shared.Access.SendToDialux(Shared.Access.Articles[1], 1012, "DA-1001-4000");
                // Article 5 writes no file, so only two files are found.
                Shared.Access.SendToDialux(Shared.Access.Articles[5]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ULD_PROJECT_FOLDER", null);
            }

            // Files are parsed and sorted by article number, because directory order is not fixed.
            var ulds = Directory.GetFiles(project).Select(f => UldDocument.Parse(File.ReadAllText(f))).OrderBy(u => u.ArticleNumber).ToList();
            Assert.Equal(new[] { "DA-1001", "DA-1001-4000" }, ulds.Select(u => u.ArticleNumber));
            Assert.All(ulds, u => Assert.Equal("Example Vendor", u.Manufacturer));
            Assert.Equal("Downlight Aura 1001", ulds[0].ArticleName);
        }

        [Fact]
        public void SaveAsUldWritesTheFileTheUserNames()
        {
            var file = Path.Combine(Shared.Folder, "chosen.uld");
            // The save dialog and the Answer timer must share one thread for the answer to reach
            // the dialog.
            Catalogue.OnUiThread(() =>
            {
                PlugIn.Answer(dialog =>
                {
                    var controls = dialog.Controls.Cast<Control>().ToList();
                    // The file name box is the only ComboBox whose text is not a filter such as
                    // "(*.".
                    controls.Single(c => c.GetType() == typeof(ComboBox) && !c.Text.Contains("(*.")).Text = file;
                    ((Button)controls.Single(c => c is Button && c.Text == "Save")).PerformClick();
                });
                // Blocks in the modal save dialog until the answer clicks Save.
                Shared.Access.SaveAsUld(Shared.Access.Articles[3]);
            });

            Assert.Equal("SB-2001", UldDocument.Parse(File.ReadAllText(file)).ArticleNumber);
        }

        [Fact]
        public void PhotometriesOfCatalogueLuminairesAreExportedInTheChosenFormat()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Shared.Folder, "photometries")).FullName;
            // Each export opens its own dialog, so Choose arms a new answer before each one.
            void Choose(string format) => PlugIn.Answer(dialog =>
            {
                dialog.Controls.Find("tbPath", true).Single().Text = folder;
                ((RadioButton)dialog.Controls.Find(format, true).Single()).Checked = true;
                ((Button)dialog.Controls.Find("btnOK", true).Single()).PerformClick();
            });

            Catalogue.OnUiThread(() =>
            {
                Choose("rdbIes");
                Shared.Access.ExportPhotometry(Shared.Access.Articles[3]);
                Choose("rdbLdt");
                Shared.Access.ExportPhotometry(Shared.Access.Articles[1], 1012, "DA-1001-4000");
            });

            // Each file is named number, then the name with spaces turned to underscores; the
            // extension follows the chosen radio button.
            Assert.Equal(new[] { "DA-1001-4000_Downlight_Aura_1001.ldt", "SB-2001_Spot_Beam_2001.ies" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
            Assert.StartsWith("IESNA:LM-63-2002", File.ReadAllText(Path.Combine(folder, "SB-2001_Spot_Beam_2001.ies")));
            var ldt = File.ReadAllLines(Path.Combine(folder, "DA-1001-4000_Downlight_Aura_1001.ldt"));
            // The configured luminaire's relative photometry is made absolute: a negative lamp count.
            Assert.Equal("-1", ldt[26]);
        }
    }

    public class IfcExportTests
    {
        private static readonly PlugIn Shared = new PlugIn();

        /// <summary>Runs an export where no message loop of the test thread is waited for, as on the UI thread.</summary>
        private static void Run(Func<System.Threading.Tasks.Task> export)
        {
            // The export runs on a pool thread and the test thread only waits. Not finishing
            // within 60 s fails the assertion.
            Assert.True(System.Threading.Tasks.Task.Run(export).Wait(TimeSpan.FromSeconds(60)));
        }

        private static (IfcExport export, List<string> messages, string folder) Export()
        {
            // A new GUID folder per call keeps the facts that share Shared from seeing each
            // other's files.
            var folder = Directory.CreateDirectory(Path.Combine(Shared.Folder, "ifc-" + Guid.NewGuid().ToString("N"))).FullName;
            var messages = new List<string>();
            // ChooseFolder and ShowMessage replace the folder dialog and the message box, so the
            // folder is fixed and messages are collected.
            return (new IfcExport(null) { ChooseFolder = () => folder, ShowMessage = messages.Add }, messages, folder);
        }

        [Fact]
        public void ArticlesAreExportedAsIfcFilesIntoTheChosenFolder()
        {
            // The server runs only inside this using block.
            using (var service = new IfcService.IfcServer(Configuration.IfcBaseUri, Configuration.ManufName, Configuration.SetupGuid))
            {
                service.Start();
                var (single, messages, folder) = Export();
                var calls = new List<string>();
                Run(() => single.ExportIfcFile(Shared.Access.Articles[1], Shared.Access.Dba, () => calls.Add("start"), () => calls.Add("end")));

                // The start and end callbacks each run once, in that order.
                Assert.Equal(new[] { "start", "end" }, calls);
                Assert.Equal(new[] { CatalogueResource.IfcExportSuccessfulMessage }, messages);
                Assert.Contains("'Downlight Aura 1001'", File.ReadAllText(Path.Combine(folder, "DA-1001_Downlight_Aura_1001.ifc")));

                var (multiple, multipleMessages, multipleFolder) = Export();
                var reports = new List<(int, object)>();
                var worker = new BackgroundWorker { WorkerReportsProgress = true };
                worker.ProgressChanged += (s, e) => reports.Add((e.ProgressPercentage, e.UserState));
                var articles = new[] { new SpecSearchArticle(Shared.Access.Articles[3]), new SpecSearchArticle(Shared.Access.Articles[4]) };
                Run(() => multiple.ExportMultipleIfcFiles(articles, Shared.Access.Dba, worker, () => calls.Add("start")));

                // Three progress reports with steps 1, 2 and 3, each carrying the article count 2
                // as its user state.
                Assert.Equal(new[] { (1, (object)2), (2, 2), (3, 2) }, reports);
                Assert.Equal(new[] { "LL-3001_Linear_Lumo_3001.ifc", "SB-2001_Spot_Beam_2001.ifc" }, Directory.GetFiles(multipleFolder, "*.ifc").Select(Path.GetFileName).OrderBy(n => n));
                Assert.Equal(new[] { CatalogueResource.IfcExportSuccessfulMessage }, multipleMessages);
            }
        }

        [Fact]
        public void FailuresAreShownToTheUser()
        {
            var (export, messages, folder) = Export();
            // With no server running, the service is reported as not available.
            Run(() => export.ExportIfcFile(Shared.Access.Articles[1], Shared.Access.Dba, null, null));
            Assert.Equal(new[] { CatalogueResource.IfcServiceNotAvailable }, messages);

            // A server with a different password makes the export abort, and no IFC file is
            // written.
            using (var service = new IfcService.IfcServer(Configuration.IfcBaseUri, Configuration.ManufName, "another password"))
            {
                service.Start();
                messages.Clear();
                Run(() => export.ExportIfcFile(Shared.Access.Articles[1], Shared.Access.Dba, null, null));
                Assert.Equal(new[] { CatalogueResource.IfcExportAbortedMessage }, messages);
                Assert.Empty(Directory.GetFiles(folder, "*.ifc"));
            }

            // A folder choice of null cancels the export: no message appears, and the start
            // callback is not called.
            var cancelled = new IfcExport(null) { ChooseFolder = () => null, ShowMessage = messages.Add };
            messages.Clear();
            Run(() => cancelled.ExportIfcFile(Shared.Access.Articles[1], Shared.Access.Dba, () => messages.Add("started"), null));
            Assert.Empty(messages);
        }
    }
}
