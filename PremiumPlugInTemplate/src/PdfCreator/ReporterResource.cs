/*
 * String-only holder with one property per text; many pair by name with ReporterArticle members,
 * e.g. ArticleFlux beside Flux and LedLife beside LedLifeTime.
 */
namespace PremiumPlugInTemplate.PdfCreator
{
    public class ReporterResource
    {
        // add resources
        public string ArticleNumber { get; set; }

        public string ArticleFlux { get; set; }

        public string ArticlePower { get; set; }

        public string ArticleLumenPerWattage { get; set; }

        public string ArticleDescriptionText { get; set; }

        public string ArticleColourTemperature { get; set; }

        public string ArticleColourRendering { get; set; }

        public string ArticleIpRating { get; set; }

        public string ArticleIkRating { get; set; }

        public string LedLife { get; set; }

        public string ArticlePhotometricFile { get; set; }

        /// <summary>
        /// ArticleDimensions and ArticlePhotometricFile have no like-named member in
        /// ReporterArticle.
        /// </summary>
        public string ArticleDimensions { get; set; }

        public string ArticlePicture { get; set; }
    }
}
