using System;
using System.Windows.Data;
using System.Windows.Media;
using Ninject;
using PremiumPlugInTemplate.Modules;
using PremiumPlugInTemplate.Repository;

namespace PremiumPlugInTemplate.Converter
{
    /// <summary>
    /// This Converter loads the light distribution picture for a given id from the database
    /// and converts it to an ImageSource
    /// </summary>
    public class FileNodeToLightDistConverter : IValueConverter
    {
        /// <summary>
        /// One converter is shared by every binding that uses this instance, so it must hold no
        /// per-call state.
        /// </summary>
        private ImageSourceConverter _converter = new ImageSourceConverter();
        

        /// <summary>
        /// Convert to ImageSource from the light distribution id
        /// </summary>
        /// <param name="value">is the id of the light distribution</param>
        /// <param name="targetType">unsued</param>
        /// <param name="parameter">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>returns the PictureSource, or null if the id is 0</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
          
            // System.Convert.ToInt32 turns a null binding value into 0, so an unbound id also
            // yields no image.
            int pictureId = System.Convert.ToInt32(value);
            var dataAccess = Kernel.GetInstance().Get<IDatabaseAccess>();
            if (pictureId == 0)
            {
                return null;
            }
            // The returned bytes must be an image format that ImageSourceConverter can decode.
            byte[] bytes = dataAccess.GetLightDist(pictureId, 52);
            return (ImageSource) _converter.ConvertFrom(bytes);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Bindings that use this converter must be one-way, because writing back throws.
            throw new System.NotImplementedException();
        }
    }
}
