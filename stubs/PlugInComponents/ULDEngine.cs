// Replacement for the maker's ULDEngine (Dial.PlugInComponents), called members only. A ULD file
// here is the JSON document of Stubs.UldDocument. Sending a luminaire to the project of the
// lighting design program is a plain stand-in: the ULD is dropped into the folder that the
// environment variable ULD_PROJECT_FOLDER names (default: <temp>/UldProject).
using System;
using System.IO;
using System.Linq;
using Stubs;
using Stubs.Photometry;

namespace Dial.PlugInComponents.Model
{
    public static class ULDEngine
    {
        public static string ProjectFolder => Environment.GetEnvironmentVariable("ULD_PROJECT_FOLDER") ?? Path.Combine(Path.GetTempPath(), "UldProject");

        /// <summary>True when a light emitting object has no photometry, or one that cannot be read.</summary>
        public static bool HasArticleInvalidPhotometries(Structure.Article article)
        {
            var photometries = article.AllGeometries().OfType<Structure.PhotometricGeometry>().ToList();
            return photometries.Count == 0 || photometries.Any(p => !IsValid(p.LDC));
        }

        private static bool IsValid(Structure.File file)
        {
            try
            {
                return file?.BinaryContent != null && LightDistribution.Read(file.BinaryContent).Intensities.Length > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void CreateULDAndSaveToFile(Structure.Article article, string fileName, bool uploadOverrideFiles)
        {
            new UldDocument
            {
                Manufacturer = article.Manufacturer,
                ArticleNumber = article.GetNumber(article.LanguageId),
                ArticleName = article.GetName(article.LanguageId)
            }.Save(fileName);
        }

        /// <summary>Stand-in for the lighting design program: writes the ULD into ProjectFolder.</summary>
        public static void CreateULDAndSendToProject(Structure.Article article, bool uploadOverrideFiles)
        {
            Directory.CreateDirectory(ProjectFolder);
            var name = Structure.Helper.CreateProperFileName($"{article.GetNumber(article.LanguageId)}_{article.ID}.uld");
            CreateULDAndSaveToFile(article, Path.Combine(ProjectFolder, name), uploadOverrideFiles);
        }
    }
}
