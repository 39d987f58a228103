using System.Linq;
using Dial.PlugInComponents.Model;

namespace PremiumPlugInTemplate.ViewModel
{
    /// <summary>
    /// The technical details of an article, with the values of its first lamp, or with those of one
    /// chosen lamp through the second constructor.
    /// </summary>
    public class ArticleDetailsViewModel : ViewModelBase
    {
        public string ArticleNumber { get; }
        public string LampName { get; }
        public double Power { get; }
        public double Flux { get; }
        public string ColorTemperature { get; }
        public int ColorIndex { get; }

        public ArticleDetailsViewModel(Article article)
            : this(article, article.Lamps.FirstOrDefault()?.Name, article.Power, article.TotalFlux,
                article.Lamps.FirstOrDefault()?.ColorTemperature, article.Lamps.FirstOrDefault()?.ColorIndex ?? 0)
        {
        }

        public ArticleDetailsViewModel(Article article, string lampName, double power, double flux, string colorTemperature, int colorIndex)
        {
            ArticleNumber = article.Number;
            LampName = lampName;
            Power = power;
            Flux = flux;
            ColorTemperature = colorTemperature;
            ColorIndex = colorIndex;
        }
    }
}
