/*
 * Builds a data sheet PDF for a catalogue article and opens it. ExportDataSheet copies article
 * fields into a ReporterArticle and adds the picture, an optional extra picture and a polar chart
 * from ReporterLdcCreator, all as Base64. It wraps that object as the single element of a "root"
 * JSON array, and wraps the PdfResource labels the same way under "Resources". PdfReporter turns
 * both JSON strings into a PDF inside a per-manufacturer temp folder, which the constructor
 * creates and then empties of earlier files.
 */
using Dial.Infrastructure.Logging;
using Dial.PlugInComponents.Model;
using Newtonsoft.Json;
using PremiumPlugInTemplate.Controller;
using PremiumPlugInTemplate.Model;
using PremiumPlugInTemplate.PdfCreator;
using PremiumPlugInTemplate.Resources;
using Structure;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Article = Dial.PlugInComponents.Model.Article;

namespace PremiumPlugInTemplate.Repository
{
    class DataSheetRepository : IDataSheetRepository
    {
        private IDatabaseAccess _databaseAccess;
        private ILogger _logger;
        private ILanguageController _languageController;
        private string _tempPath;
        private PdfReporter _pdfReporter;
        private ReporterLdcCreator _ldcCreator;

        public DataSheetRepository(IDatabaseAccess databaseAccess, ILoggingController loggingController, ILanguageController languageController)
        {
            _databaseAccess = databaseAccess;
            _languageController = languageController;
            _logger = loggingController.Factory.CreateForType<DataSheetRepository>();
            _ldcCreator = new ReporterLdcCreator(databaseAccess, loggingController, languageController);
            _pdfReporter = new PdfReporter(Configuration.BelleLioPDF, loggingController);
            _tempPath = Path.Combine(Path.GetTempPath(), Configuration.ManufName);
            // CreateDirectory does nothing when the folder already exists. It must run before
            // ClearTempPath, because Directory.GetFiles throws on a missing folder.
            Directory.CreateDirectory(_tempPath);
            // Leftover files are cleared only at construction, so PDFs written later stay until
            // the next instance is created.
            ClearTempPath();
        }

        public void ExportDataSheet(Article article)
        {
            // Uses flux 0 and no absolute conversion; both values are passed unchanged to
            // ReporterLdcCreator.GetPolarLdc.
            ExportDataSheet(article, 0d, false);
        }

        public void ExportDataSheet(Article article, double flux, bool convertToAbsolute)
        {
            // create JSON from the article data and the pdf resources
            var articleJson = GetArticleJson(article, flux, convertToAbsolute);
            var resourceJson = GetResourceJson();

            // create PDF from JSON
            var pathPdf = Path.Combine(_tempPath, string.Join("_", (article.Number + "_" + article.Name).Split(Path.GetInvalidFileNameChars())) + ".pdf");
            _pdfReporter.CreatePdfFile(articleJson, resourceJson, pathPdf);
            // Process.Start with a file path opens the PDF in the program the shell associates
            // with .pdf.
            System.Diagnostics.Process.Start(pathPdf);
        }

        /// <summary>
        /// Gets the article JSON
        /// </summary>
        /// <returns>string: Returns the article as a JSON string</returns>
        private string GetArticleJson(Article article, double flux, bool convertToAbsolute)
        {
            // create used objects
            var reporterArticle = new ReporterArticle();
            reporterArticle.ArticleName = article.Name;
            reporterArticle.ArticleNumber = article.Number;
            reporterArticle.Flux = String.Format("{0} lm", article.TotalFlux);
            reporterArticle.Power = String.Format("{0} W", article.Power);
            // Efficiency is total flux divided by power, then rounded: 3000 lm at 25 W gives "120
            // lm/W".
            reporterArticle.Efficiency = String.Format("{0} lm/W", Math.Round(article.TotalFlux / article.Power));
            reporterArticle.ArticleDescription = article.DescriptionText;
            // First() throws when the article has no lamps or no DCProtection entry, so both need
            // at least one element. Only the first lamp's values appear on the sheet.
            reporterArticle.ColourTemperature = article.Lamps.First().ColorTemperature + " K";
            reporterArticle.Cri = article.Lamps.First().ColorIndex.ToString();
            reporterArticle.Ip = article.DCProtection.First().Value;
            reporterArticle.IK = string.IsNullOrWhiteSpace(article.IkRating) ? "-" : article.IkRating;

            // A missing or blank AdditionalText4 entry shows as "-", the same placeholder used for
            // an empty IK rating.
            if (article.AdditionalInfos.ContainsKey("AdditionalText4") && !string.IsNullOrWhiteSpace(article.AdditionalInfos["AdditionalText4"]))
            {
                reporterArticle.LedLifeTime = article.AdditionalInfos["AdditionalText4"];
            }
            else
            {
                reporterArticle.LedLifeTime = "-";
            }

            // A null file from GetFile makes GetStringFromImage return null, which leaves
            // ArticlePicture null.
            reporterArticle.ArticlePicture = GetStringFromImage(_databaseAccess.Dba.GetFile(article.Picture, true));
            // A photometry that cannot be drawn leaves the chart out, as a missing picture does.
            var ldc = _ldcCreator.GetPolarLdc(article.Ldc, flux, convertToAbsolute);
            // Uses the same line-broken Base64 form as the pictures.
            reporterArticle.Ldc = ldc != null ? Convert.ToBase64String(ldc, Base64FormattingOptions.InsertLineBreaks) : null;
            int fileId;
            // AdditionalPicture1 must hold a numeric file id. An absent, blank or non-numeric
            // value leaves AdditionalPicture unset.
            if (article.AdditionalInfos.ContainsKey("AdditionalPicture1") && !string.IsNullOrWhiteSpace(article.AdditionalInfos["AdditionalPicture1"]) && int.TryParse(article.AdditionalInfos["AdditionalPicture1"], out fileId))
            {  
                reporterArticle.AdditionalPicture = GetStringFromImage(_databaseAccess.Dba.GetFile(fileId, true));
            }

            // create JSON
            var articlesJson = "{\t\"root\" : [" +
                               JsonConvert.SerializeObject(reporterArticle, Formatting.Indented) + "]}";
            // The result has the form {"root" : [ {...} ]}, with the article as the only array
            // element.
            return articlesJson;
        }

        /// <summary>
        /// Converts an image to a base64 encoded image string
        /// </summary>
        /// <param name="file">The file with the image</param>
        /// <returns>string: The base64 encoded image</returns>
        public string GetStringFromImage(Structure.File file)
        {
            // A null file yields null rather than an empty string.
            if (file != null)
            {
                var converter = new ImageConverter();
                // ImageConverter decodes the stored bytes into an Image and then encodes that
                // Image back into a byte array. The Base64 text is built from those re-encoded
                // bytes, not from the stored ones.
                using (var img = (Image)converter.ConvertFrom(file.BinaryContent))
                {
                    var base64 = Convert.ToBase64String((byte[])converter.ConvertTo(img, typeof(byte[])), Base64FormattingOptions.InsertLineBreaks);
                    return base64;
                }
            }
           
            return null;
        }

      
        /// <summary>
        /// Gets the resources for the pdf
        /// </summary>
        /// <returns>string: Resources of the pdf as JSON</returns>
        private string GetResourceJson()
        {
            var reporterResource = new ReporterResource
            {
                ArticleColourRendering = PdfResource.ArticleColourRendering,
                ArticleColourTemperature = PdfResource.ArticleColourTemperature,
                ArticleIkRating = PdfResource.ArticleIkRating,
                ArticleDescriptionText = PdfResource.ArticleDescriptionText,
                ArticleDimensions = PdfResource.ArticleDimensions,
                ArticleFlux = PdfResource.ArticleFlux,
                ArticleIpRating = PdfResource.ArticleIpRating,
                ArticleLumenPerWattage = PdfResource.ArticleLumenPerWattage,
                ArticleNumber = PdfResource.ArticleNumber,
                ArticlePhotometricFile = PdfResource.ArticlePhotometricFile,
                ArticlePicture = PdfResource.ArticlePicture,
                ArticlePower = PdfResource.ArticlePower,
                LedLife = PdfResource.LedLife
            };

            // Labels are wrapped like the article data, as the single element of a "Resources"
            // array.
            var resourceJson = "{\t\"Resources\" : [" +
                               JsonConvert.SerializeObject(reporterResource, Formatting.Indented) + "]}";

            return resourceJson;
        }

        /// <summary>
        /// Clears the temp path of pdfs
        /// </summary>
        private void ClearTempPath()
        {
            // Only files directly inside the folder are deleted; subfolders are left alone.
            foreach (var file in Directory.GetFiles(_tempPath))
            {
                try
                {
                    System.IO.File.Delete(file);
                }
                catch (Exception)
                {
                    // A file that fails to delete is skipped, so the rest of the folder is still
                    // cleared and the constructor is not interrupted.
                    continue;
                }
            }
        }
    }
}
