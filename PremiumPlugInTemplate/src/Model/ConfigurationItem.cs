/*
 * Plain data holder for one configurable catalogue entry: identifiers, display texts, length
 * limits and three commands that the caller attaches after construction. The two filled
 * constructors differ only in whether LightColor is set.
 */
using System.Windows.Input;

// ReSharper disable CheckNamespace
// ReSharper disable ClassNeverInstantiated.Global

namespace PremiumPlugInTemplate.Model
{
    internal class ConfigurationItem
    {
        public int ArticleId { get; set; }

        public string Name { get; set; }

        public string ArticleNumber { get; set; }

        public string LightColor { get; set; }

        public string AdditionalInfo { get; set; }

        public bool IsLedStrip { get; set; }

        /// <summary>
        /// MinLength and MaxLength are not set by any constructor here, so both read 0 until
        /// assigned.
        /// </summary>
        public double MinLength { get; set; }

        public double MaxLength { get; set; }

        public int AccessoryCombinationId { get; set; }

        public int IdForLdc { get; set; }

        public ICommand MouseEnterCommand { get; set; }

        public ICommand MouseEnterLdcCommand { get; set; }

        public ICommand MouseLeaveCommand { get; set; }

        public int PictureId { get; set; }

        public int LightDistId { get; set; }

        public ConfigurationItem()
        {
        }

        /// <summary>
        /// Sets ids, texts and LightColor; the lengths, IsLedStrip, AccessoryCombinationId,
        /// IdForLdc and the commands stay at their defaults until assigned.
        /// </summary>
        public ConfigurationItem(int articleId, string name, string articleNumber, int picture, int ldc, string lightColor)
        {
            ArticleId = articleId;
            Name = name;
            ArticleNumber = articleNumber;
            LightColor = lightColor;
            PictureId = picture;
            LightDistId = ldc;
        }
        /// <summary>
        /// Same as the six-argument form but leaves LightColor null.
        /// </summary>
        public ConfigurationItem(int articleId, string name, string articleNumber, int picture, int ldc)
        {
            ArticleId = articleId;
            Name = name;
            ArticleNumber = articleNumber;
            PictureId = picture;
            LightDistId = ldc;
        }
    }
}
