using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using Ninject;
using PremiumPlugInTemplate.Modules;
using PremiumPlugInTemplate.Repository;
using PremiumPlugInTemplate.Resources;

namespace PremiumPlugInTemplate.Converter
{

    /// <summary>
    /// Converts a stored picture id into an ImageSource. Ids -1000, -2000 and -3000 give no image,
    /// and -4000 gives the bundled empty image.
    /// </summary>
    public class FileNodeToPictureConverter : IValueConverter
    {
        private ImageSourceConverter _converter = new ImageSourceConverter();
        /// <summary>
        /// This is resolved when the converter is constructed, so the kernel must already supply
        /// IDatabaseAccess when XAML creates the instance.
        /// </summary>
        private IDatabaseAccess _dataAccess = Kernel.GetInstance().Get<IDatabaseAccess>();

        /// <summary>
        /// Convert to ImageSource from pictureId
        /// </summary>
        /// <param name="value">is the pictureId</param>
        /// <param name="targetType">unsued</param>
        /// <param name="parameter">unused</param>
        /// <param name="culture">unused</param>
        /// <returns>returns the PictureSource if a picture exists otherwise if the id references a no pic node then retruns a default picture</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            int pictureId = System.Convert.ToInt32(value);
            switch (pictureId)
            {
                case -1000:
                    return null;
                case -2000:
                    return null;
                case -3000:
                    return null;
                case -4000:
                    return BitmapToImageSource(CatalogueResource.EmptyImage);
            }
           
            // Every id not listed above, including 0 and other negative ids, is read from the
            // database.
            byte[] bytes =_dataAccess.Dba.GetFile(pictureId, true, false).BinaryContent;
            return  (ImageSource) _converter.ConvertFrom(bytes);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Converts a Bitmap into an image source
        /// </summary>
        /// <param name="bitmap">the image to convert</param>
        /// <returns>returns the image source represenation of the image</returns>
        private ImageSource BitmapToImageSource(Image bitmap)
        {
            var converter = new ImageSourceConverter();
            return (ImageSource) converter.ConvertFrom(GetBinaryContent(bitmap));
        }


        /// <summary>
        /// Gets the binary content from the image as jpg
        /// </summary>
        /// <param name="bitmap">the image to get the bytes from</param>
        /// <returns>returns a byte represenation of the image</returns>
        private byte[] GetBinaryContent(Image bitmap)
        {
            var streamImage = new MemoryStream();
            // The resource is re-encoded as JPEG so that ImageSourceConverter can decode it from
            // bytes. JPEG keeps no transparency.
            bitmap.Save(streamImage, ImageFormat.Jpeg);
            // ToArray copies the whole buffer whatever the stream position is, so no rewind is
            // needed after Save.
            return streamImage.ToArray();
        }
    }
}
