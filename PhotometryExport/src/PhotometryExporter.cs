using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhotometryExport;
using Structure;

namespace Dial.PhotometrySuite.Export.Public
{
    public class PhotometryExportSettings
    {
        /// <summary>The language of the article texts that name the files.</summary>
        public int LangId { get; set; }
        public PhotometryType FileType { get; set; }
        /// <summary>The dialog's choice to turn the LDC by 90 degrees.</summary>
        public bool RotateIes { get; set; }
        /// <summary>The file name without extension; &lt;Article_Number&gt;, &lt;Article_Name&gt; and &lt;Manufacturer&gt; are replaced.</summary>
        public string FileNamePattern { get; set; }
    }

    /// <summary>
    /// Exports the photometries of articles into a folder: the files of each article's photometric
    /// geometries, converted by PhotometricTools into the chosen format.
    /// </summary>
    public class PhotometryExporter
    {
        private readonly string _dbPath;

        public PhotometryExporter(string dbPath)
        {
            _dbPath = dbPath;
        }

        /// <summary>
        /// Writes one file per photometry and returns their paths. A file that is neither IES nor
        /// LDT is skipped. A second photometry of the same article gets "_2" after its name, and so on.
        /// </summary>
        public List<string> ExportPhotometries(List<Article> articles, string folder, string manufacturerName, PhotometryExportSettings settings)
        {
            var written = new List<string>();
            foreach (var article in articles)
            {
                var files = article.AllGeometries().OfType<PhotometricGeometry>().SelectMany(g => g.Files)
                    .Where(f => f?.BinaryContent != null).GroupBy(f => f.FileContentID).Select(g => g.First()).ToList();
                var name = Helper.CreateProperFileName((settings.FileNamePattern ?? "<Article_Number>")
                    .Replace("<Article_Number>", article.GetNumber(settings.LangId))
                    .Replace("<Article_Name>", article.GetName(settings.LangId))
                    .Replace("<Manufacturer>", manufacturerName));

                for (var i = 0; i < files.Count; i++)
                {
                    var tools = new PhotometricTools(files[i]);
                    tools.SetFileStorage(folder);
                    var type = settings.FileType == PhotometryType.AutoSelect ? (tools.IsIesFile() ? PhotometryType.Ies : PhotometryType.Ldt) : settings.FileType;
                    var saved = type == PhotometryType.Ies ? tools.SaveAsIesFile() : tools.SaveAsLdtFile();
                    if (string.IsNullOrEmpty(saved))
                        continue;

                    var target = Path.Combine(folder, name + (i > 0 ? "_" + (i + 1) : "") + Path.GetExtension(saved));
                    if (saved != target)
                    {
                        System.IO.File.Copy(saved, target, true);
                        System.IO.File.Delete(saved);
                    }
                    written.Add(target);
                }
            }
            return written;
        }
    }
}
