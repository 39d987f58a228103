/*
 * Contract for images: cached article and group pictures by id, loading a picture, getting an Ldc
 * image at a size, and turning file bytes into images.
 */
using System.Collections.Concurrent;
using System.Windows.Media;

namespace PremiumPlugInTemplate.Repository
{
    public interface IPictureRepository
    {
        ConcurrentDictionary<int, ImageSource> ArticlePictures { get; }

        ConcurrentDictionary<int, ImageSource> GroupPictures { get; }
 
        ImageSource LoadPicture(int pictureId);

        ImageSource GetLdc(int id, int size);

        ImageSource GetImageSourceFromFile(byte[] file);
    }



}
