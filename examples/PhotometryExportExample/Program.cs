// Example for part 001: choose a folder and format in PhotometricFolderBrowser, then export the
// LDT and IES files named on the command line through PhotometryExporter and draw their polar
// diagrams with PhotometricTools.
// usage: PhotometryExportExample.exe <ldt or ies file>...
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Dial.PhotometrySuite.Export.Public;
using PhotometryExport;
using Structure;

namespace PhotometryExportExample
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // Structure.File and System.IO.File are both in scope, so each use names its
            // namespace.
            var articles = new List<Structure.Article>();
            var files = new List<Structure.File>();
            // Each input file becomes its own article with ID i + 1, its base name as the
            // language-0 number, the name Example, and one photometric geometry holding the file's
            // bytes.
            for (var i = 0; i < args.Length; i++)
            {
                var file = new Structure.File { ID = i + 1, FileContentID = i + 1, FileName = Path.GetFileName(args[i]), NodeSubType = 3, BinaryContent = System.IO.File.ReadAllBytes(args[i]) };
                var article = new Structure.Article { ID = i + 1 };
                article.SetNumber(0, Path.GetFileNameWithoutExtension(args[i]));
                article.SetName(0, "Example");
                article.GeometryCombis.Add(new GeometryCombi { Geometries = { new PhotometricGeometry { ID = i + 1, Files = { file } } } });
                articles.Add(article);
                files.Add(file);
            }

            using (var browser = new PhotometricFolderBrowser(true))
            {
                // Cancelling the dialog exits with 1 before anything is written; the browser is
                // disposed when the using block ends.
                if (browser.ShowDialog() != DialogResult.OK)
                {
                    Console.WriteLine("cancelled");
                    return 1;
                }
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(browser.FolderPath);
                var settings = new PhotometryExportSettings { LangId = 0, FileType = browser.PhotometryType, FileNamePattern = "<Article_Number>_<Article_Name>" };
                // A null RotationAroundG0 prints as unchanged; the value is only printed here and
                // is not passed to the exporter.
                Console.WriteLine($"format {browser.PhotometryType}, rotation {browser.RotationAroundG0?.ToString() ?? "unchanged"}");
                foreach (var written in new PhotometryExporter(null).ExportPhotometries(articles, browser.FolderPath, "Example Vendor", settings))
                    Console.WriteLine("wrote " + written);
                // Each input file gets a polar diagram after SetFileStorage points
                // PhotometricTools at the chosen folder; the returned name is joined to that
                // folder for the message.
                foreach (var file in files)
                {
                    var tools = new PhotometricTools(file);
                    tools.SetFileStorage(browser.FolderPath);
                    Console.WriteLine("wrote " + Path.Combine(browser.FolderPath, tools.SaveAsPolarDiagram()));
                }
            }
            return 0;
        }
    }
}
