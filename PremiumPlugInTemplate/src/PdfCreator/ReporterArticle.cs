/*
 * Flat set of values for one article's report: names, technical values and picture fields. Every
 * member is a string, so numbers must arrive already formatted.
 */
namespace PremiumPlugInTemplate.PdfCreator
{
    public class ReporterArticle
    {
        public string ArticleName { get; set; }

        public string ArticleNumber { get; set; }

        public string Flux { get; set; }

        public string Power { get; set; }

        public string Efficiency { get; set; }

        public string ArticleDescription { get; set; }

        public string ColourTemperature { get; set; }

        public string Cri { get; set; }

        public string Ip { get; set; }

        public string IK { get; set; }

        public string LedLifeTime { get; set; }

        public string ArticlePicture { get; set; }

        public string AdditionalPicture { get; set; }

        public string Ldc { get; set; }
    }
}
