/*
 * Tests photometry conversion and export in three areas: PhotometricTools turning EULUMDAT (LDT)
 * and IES texts into each other and into a polar diagram, the PhotometricFolderBrowser dialog, and
 * PhotometryExporter writing one file per photometry of an article. PhotometryData supplies a
 * small LDT text and an IES text, wraps them as catalogue file records, and makes unique temporary
 * folders. The converters are checked line by line in the written files, with intensities traced
 * between relative cd/klm and absolute candela. The assembly attribute below turns off parallel
 * runs for the whole test assembly, so the working-directory change in the HTTP tests cannot
 * overlap the browser test that roots a path against that directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dial.PhotometrySuite.Export.Public;
using PhotometryExport;
using Structure;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class PhotometryData
    {
        /// <summary>A rotationally symmetric EULUMDAT file: 1 C plane, gamma 0, 45 and 90, 2000 lm.</summary>
        public static string Ldt(string company = "Example Vendor", string fileName = "test.ldt", string dateUser = "2026-12-14/Tester")
        {
            // The parameters fill the company line (the first line), the file name line and the
            // date/user line. The luminaire sizes 200, 150 and 80 and the lamp block follow them;
            // the lamp block holds 1 lamp, LED 20W, 2000 lm, and 21 as the wattage.
            var lines = new List<string> { company, "1", "1", "1", "0", "3", "45", "REPORT-7", "Test Downlight", "TD-100", fileName, dateUser,
                "200", "150", "80", "180", "130", "0", "0", "0", "0", "100", "80", "1", "0", "1",
                "1", "LED 20W", "2000", "3000", "80", "21" };
            // Ten zeros fill the direct ratio lines. After them come one C angle (0), the gamma
            // angles 0, 45 and 90, and their intensities 500, 250 and 0 in cd/klm.
            lines.AddRange(Enumerable.Repeat("0", 10));
            lines.AddRange(new[] { "0", "0", "45", "90", "500", "250", "0" });
            // Every line ends in CRLF, the last one included. The tests' string replacements
            // search for values bounded by CRLF and depend on this.
            return string.Join("\r\n", lines) + "\r\n";
        }

        /// <summary>An IES file: 2 lamps of 600 lm, multiplier 2, gamma 0 and 90, horizontal 0 and 90.</summary>
        public const string Ies = "IESNA:LM-63-2002\r\n[TEST] R-1\r\n[MANUFAC] Example Vendor\r\n[LUMCAT] TS-200\r\n[LUMINAIRE] Test Spot\r\nTILT=NONE\r\n" +
                                  "2 600 2 2 2 1 2 0.1 0.2 0.05\r\n1 1 15\r\n0 90\r\n0 90\r\n300 60\r\n240 30\r\n";

        /// <summary>
        /// ID and FileName determine the names of written files, as in 42_down_light.ies. The
        /// content is stored as ASCII bytes.
        /// </summary>
        public static Structure.File File(int id, string name, string content)
        {
            return new Structure.File { ID = id, FileContentID = id, FileName = name, NodeSubType = 3, BinaryContent = System.Text.Encoding.ASCII.GetBytes(content) };
        }

        public static string TempFolder()
        {
            // A GUID in the folder name gives every call a fresh, empty folder.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "phx-" + Guid.NewGuid().ToString("N"))).FullName;
        }
    }

    public class PhotometricToolsTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder.
        /// ContentOfNeitherKindGivesEmptyPaths depends on this when it expects the folder to be
        /// empty.
        /// </summary>
        private readonly string _folder = PhotometryData.TempFolder();

        private PhotometricTools Tools(string name, string content)
        {
            // Every file in these tests has id 42, so output names start with 42_.
            var tools = new PhotometricTools(PhotometryData.File(42, name, content));
            tools.SetFileStorage(_folder);
            return tools;
        }

        [Fact]
        public void LdtIsSavedAsIesWithHeaderAndAbsoluteValues()
        {
            var path = Tools("Down Light.ldt", PhotometryData.Ldt()).SaveAsIesFile();

            // The IES file is written into the storage folder. Its name is the id plus an
            // underscore, then the file name in lower case with spaces turned into underscores and
            // the extension changed, so Down Light.ldt becomes 42_down_light.ies.
            Assert.Equal(Path.Combine(_folder, "42_down_light.ies"), path);
            var lines = System.IO.File.ReadAllLines(path);
            Assert.Equal("IESNA:LM-63-2002", lines[0]);
            Assert.Equal("[MANUFAC] Example Vendor", lines[3]);
            Assert.Equal("[LUMCAT] TD-100", lines[4]);
            Assert.Equal("[LUMINAIRE] Test Downlight", lines[5]);
            Assert.Equal("[LAMP] LED 20W", lines[7]);
            Assert.Equal("TILT=NONE", lines[8]);
            // In LM-63 order this line reads: 1 lamp of 2000 lm, multiplier 1.0, 3 vertical
            // angles, 1 horizontal angle, photometric type 1 and units 2 (metres). The LDT sizes
            // 200, 150 and 80 are written as 0.200, 0.150 and 0.080.
            Assert.Equal("1 2000.000 1.0 3 1 1 2 0.200 0.150 0.080", lines[9].Trim());
            // This line holds ballast factor 1.0, the second factor 1.0, and the input power 21
            // taken from the LDT lamp block.
            Assert.Equal("1.0 1.0 21", lines[10]);
            Assert.Equal("0.0  45.0  90.0", lines[11].Trim());
            // 500, 250 and 0 cd/klm at 2 klm.
            Assert.Equal("1000.0 500.0   0.0", lines[13].Trim());

            // Symmetry 4 on the third line: of the 4 C planes only C0 and C90 are stored.
            var quarter = PhotometryData.Ldt().Replace("\r\n1\r\n1\r\n1\r\n0\r\n3\r\n", "\r\n1\r\n4\r\n4\r\n90\r\n3\r\n")
                .Replace("\r\n0\r\n0\r\n45\r\n90\r\n500", "\r\n0\r\n90\r\n180\r\n270\r\n0\r\n45\r\n90\r\n500") + "400\r\n200\r\n0\r\n";
            // This LDT has 4 C planes at 0, 90, 180 and 270. It stores two intensity rows, 500 250
            // 0 and 400 200 0, one for each stored plane.
            lines = System.IO.File.ReadAllLines(Tools("quarter.ldt", quarter).SaveAsIesFile());
            Assert.Equal("1 2000.000 1.0 3 2 1 2 0.200 0.150 0.080", lines[9].Trim());
            Assert.Equal("0.0  90.0", lines[12].Trim());
            // The C90 row of 400, 200 and 0 cd/klm, multiplied by 2 klm, gives 800, 400 and 0 cd.
            Assert.Equal("800.0 400.0   0.0", lines[14].Trim());

            // Symmetry 3: the half from C90 to C270 is stored.
            lines = System.IO.File.ReadAllLines(Tools("half.ldt", quarter.Replace("\r\n1\r\n4\r\n4\r\n", "\r\n1\r\n3\r\n4\r\n") + "100\r\n50\r\n0\r\n").SaveAsIesFile());
            // Symmetry 3 with planes every 90 degrees keeps C90, C180 and C270. That is why a
            // third row, 100 50 0, is appended, and why 3 horizontal angles are written.
            Assert.Equal("1 2000.000 1.0 3 3 1 2 0.200 0.150 0.080", lines[9].Trim());
            Assert.Equal("90.0 180.0 270.0", lines[12].Trim());
        }

        [Fact]
        public void IesIsSavedAsLdtThroughTheConverter()
        {
            var tools = Tools("spot.ies", PhotometryData.Ies);
            var path = tools.SaveAsLdtFile();

            var lines = System.IO.File.ReadAllLines(path);
            Assert.Equal("Example Vendor", lines[0]);
            // The IES has the horizontal angles 0 and 90, so it is expected as symmetry 4 on the
            // third line.
            Assert.Equal("4", lines[2]);
            Assert.Equal("Test Spot", lines[8]);
            Assert.Equal("TS-200", lines[9]);
            // The total flux is 2 lamps of 600 lm, which gives 1200.
            Assert.Equal("1200", lines[28]);
            // 300 cd x 2 at 1.2 klm is 500 cd/klm.
            Assert.Equal(new[] { "500", "100", "400", "50" }, lines.Skip(lines.Length - 4).ToArray());
            // The written LDT is read back through a new PhotometricTools to show that it is
            // recognised as LDT.
            Assert.True(new PhotometricTools(PhotometryData.File(1, "x.ldt", System.IO.File.ReadAllText(path))).IsLdtFile());
            Assert.Equal(Path.Combine(_folder, "42_spot.ies"), tools.SaveAsIesFile());
        }

        [Fact]
        public void FileKindsAreToldApart()
        {
            var ldt = Tools("a.ldt", PhotometryData.Ldt());
            Assert.True(ldt.IsLdtFile());
            Assert.False(ldt.IsIesFile());
            Assert.False(ldt.IsEmptyLdt());

            var ies = Tools("b.ies", PhotometryData.Ies);
            Assert.True(ies.IsIesFile());
            Assert.False(ies.IsLdtFile());

            // Without the [LUMCAT] line, the otherwise identical text is not recognised as IES.
            Assert.False(Tools("c.ies", PhotometryData.Ies.Replace("[LUMCAT] TS-200\r\n", "")).IsIesFile());
            // With these company, file name and date/user values, the otherwise valid LDT counts
            // as empty.
            Assert.True(Tools("d.ldt", PhotometryData.Ldt("DIAL", "empty.ldt", "2020/Doe")).IsEmptyLdt());
            // The replacement sets the symmetry line to 7, outside the EULUMDAT range of 0 to 4,
            // so the text is not taken as LDT. With company "1", the first match still begins
            // after the company line.
            Assert.False(Tools("e.ldt", PhotometryData.Ldt("1", "x", "y").Replace("\r\n1\r\n1\r\n1\r\n", "\r\n1\r\n7\r\n1\r\n")).IsLdtFile());
        }

        [Fact]
        public void ContentOfNeitherKindGivesEmptyPaths()
        {
            var tools = Tools("readme.txt", "just\r\nsome\r\ntext\r\n");
            // Neither kind is recognised, so all three saves return an empty string and nothing is
            // written to the folder.
            Assert.Equal(string.Empty, tools.SaveAsIesFile());
            Assert.Equal(string.Empty, tools.SaveAsLdtFile());
            Assert.Equal(string.Empty, tools.SaveAsPolarDiagram());
            Assert.Empty(Directory.GetFiles(_folder));
        }

        [Fact]
        public void PolarDiagramIsAJpegOfTheDistribution()
        {
            var name = Tools("Down Light.ldt", PhotometryData.Ldt()).SaveAsPolarDiagram();
            // The diagram's name is the id plus an underscore, then the file name without its
            // extension, with case kept and spaces turned into underscores, and finally
            // _POLAR.jpg. Only the name is returned, not a full path as SaveAsIesFile returns.
            Assert.Equal("42_Down_Light_POLAR.jpg", name);
            var bytes = System.IO.File.ReadAllBytes(Path.Combine(_folder, name));
            // FF D8 is the JPEG start-of-image marker.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, bytes.Take(2).ToArray());
        }
    }

    public class PhotometricFolderBrowserTests
    {
        /// <summary>
        /// Finds a control by name anywhere in the form's control tree. Single fails the test if
        /// the name is missing or occurs twice.
        /// </summary>
        private static T Control<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        [Fact]
        public void RadioButtonsGiveThePhotometryTypeOnClosing()
        {
            Catalogue.OnUiThread(() =>
            {
                // In the third case neither button is checked, and the expected result is
                // AutoSelect.
                foreach (var (ies, ldt, expected) in new[] { (true, false, PhotometryType.Ies), (false, true, PhotometryType.Ldt), (false, false, PhotometryType.AutoSelect) })
                {
                    using (var browser = new PhotometricFolderBrowser())
                    {
                        browser.Show();
                        Control<RadioButton>(browser, "rdbLdt").Checked = ldt;
                        Control<RadioButton>(browser, "rdbIes").Checked = ies;
                        // PhotometryType is read after Close, so the test expects the value to be
                        // taken when the form closes.
                        browser.Close();
                        Assert.Equal(expected, browser.PhotometryType);
                    }
                }
            });
        }

        [Fact]
        public void RelativePathIsRootedOnLeavingTheBox()
        {
            Catalogue.OnUiThread(() =>
            {
                using (var browser = new PhotometricFolderBrowser())
                {
                    var box = Control<TextBox>(browser, "tbPath");
                    box.Text = "exports";
                    // OnLeave is protected, so reflection calls it on the text box to raise Leave,
                    // as moving the focus away would.
                    typeof(Control).GetMethod("OnLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { EventArgs.Empty });
                    // A relative entry is combined with the current directory.
                    Assert.Equal(Path.Combine(Directory.GetCurrentDirectory(), "exports"), browser.FolderPath);
                }
            });
        }

        [Fact]
        public void RotationControlsAndValue()
        {
            Catalogue.OnUiThread(() =>
            {
                // The parameterless constructor leaves the rotation box hidden, while passing true
                // shows it.
                using (var hidden = new PhotometricFolderBrowser())
                    Assert.False(Control<NumericUpDown>(hidden, "LDCRotationNumeric").Visible);

                using (var browser = new PhotometricFolderBrowser(true))
                {
                    browser.Show();
                    var rotation = Control<NumericUpDown>(browser, "LDCRotationNumeric");
                    Assert.True(rotation.Visible);
                    Assert.Equal("LDC rotation around G0:", Control<Label>(browser, "LDCRotationLabel").Text);
                    // There is no value until the rotation box changes. Setting the decimal -12.5
                    // then reads back as the double -12.5.
                    Assert.Null(browser.RotationAroundG0);
                    rotation.Value = -12.5m;
                    Assert.Equal(-12.5, browser.RotationAroundG0);
                    browser.Close();
                }
            });
        }

        [Fact]
        public void TextPropertiesReachTheControls()
        {
            Catalogue.OnUiThread(() =>
            {
                using (var browser = new PhotometricFolderBrowser())
                {
                    Assert.Equal("Export format", browser.ExportFormatText);
                    Assert.Equal("OK", browser.OKText);
                    Assert.Equal("Cancel", browser.CancelText);
                    // A title set before the form is shown reads back empty and appears only once
                    // Show has run. CancelText, in contrast, reaches its button at once.
                    browser.TitleText = "Export photometry";
                    Assert.Equal(string.Empty, browser.TitleText);
                    browser.CancelText = "Abort";
                    Assert.Equal("Abort", Control<Button>(browser, "btnCancel").Text);
                    browser.Show();
                    Assert.Equal("Export photometry", browser.TitleText);
                    browser.Close();
                }
            });
        }
    }

    public class PhotometryExporterTests
    {
        private static Structure.Article Article()
        {
            var article = new Structure.Article { ID = 7 };
            // The article has names in languages 0 and 1031. The settings ask for 1031, so
            // Einbauleuchte is used in the file names.
            article.SetNumber(0, "TD 100");
            article.SetName(0, "Downlight");
            article.SetName(1031, "Einbauleuchte");
            // There are two photometries, an LDT followed by an IES, each in its own
            // GeometryCombi, and they are expected in this order.
            article.GeometryCombis.Add(new GeometryCombi { Geometries = { new PhotometricGeometry { ID = 1, Files = { PhotometryData.File(11, "down.ldt", PhotometryData.Ldt()) } } } });
            article.GeometryCombis.Add(new GeometryCombi { Geometries = { new PhotometricGeometry { ID = 2, Files = { PhotometryData.File(12, "spot.ies", PhotometryData.Ies) } } } });
            return article;
        }

        [Theory]
        [InlineData(PhotometryType.Ldt, ".ldt", ".ldt")]
        [InlineData(PhotometryType.Ies, ".ies", ".ies")]
        [InlineData(PhotometryType.AutoSelect, ".ldt", ".ies")]
        public void OneFilePerPhotometryNamedByThePattern(PhotometryType type, string first, string second)
        {
            var folder = PhotometryData.TempFolder();
            var settings = new PhotometryExportSettings { LangId = 1031, FileType = type, FileNamePattern = "<Article_Number>_<Article_Name>" };

            var written = new PhotometryExporter("Catalogue.dxb").ExportPhotometries(new List<Structure.Article> { Article() }, folder, "Example Vendor", settings);

            // The space in TD 100 becomes an underscore, and the second photometry, which would
            // get the same name, gets _2. AutoSelect keeps each source's own format, while Ldt and
            // Ies convert the file of the other kind.
            var expected = new[] { Path.Combine(folder, "TD_100_Einbauleuchte" + first), Path.Combine(folder, "TD_100_Einbauleuchte_2" + second) };
            Assert.Equal(expected, written);
            // Sorting both sides turns this into a set comparison: nothing is written beyond the
            // returned paths.
            Assert.Equal(expected.OrderBy(p => p), Directory.GetFiles(folder).OrderBy(p => p));
            // The second source is IES, so its output is IES exactly when the expected extension
            // is .ies, and it is converted to LDT for PhotometryType.Ldt.
            Assert.True(new PhotometricTools(PhotometryData.File(1, "x", System.IO.File.ReadAllText(expected[1]))).IsIesFile() == (second == ".ies"));
        }
    }
}
