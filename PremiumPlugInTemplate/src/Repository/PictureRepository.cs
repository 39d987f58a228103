/*
 * Loads pictures and light distribution images from the database as WPF ImageSources, decoding
 * bytes with one shared ImageSourceConverter. Picture loading prefers a reduced image and falls
 * back to the full file; each failure is logged or printed and ends in a null result instead of an
 * exception reaching the caller.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows.Media;
using JetBrains.Annotations;
using PremiumPlugInTemplate.Controller;
using Structure;

namespace PremiumPlugInTemplate.Repository
{
    internal class PictureRepository : IPictureRepository
    {
        private readonly IDatabaseAccess _databaseAccess;
        private readonly Dial.Infrastructure.Logging.ILogger _logger;
        private readonly ImageSourceConverter _converter;

        /// <summary>
        /// Getter-only, so the two dictionaries are fixed for the repository's life while their
        /// contents can change through them.
        /// </summary>
        public ConcurrentDictionary<int, ImageSource> ArticlePictures { get; }
         
        public ConcurrentDictionary<int, ImageSource> GroupPictures { get; }

        /// <summary>
        /// Starts true and flips to false on the first failed reduced-image request, after which
        /// every LoadPicture call on this instance goes straight to the full file.
        /// </summary>
        private bool _areReducedImagesAvailable = true;

        public PictureRepository(IDatabaseAccess databaseAccess, ILoggingController loggingController)
        {
            _databaseAccess = databaseAccess;
            _logger = loggingController.Factory.CreateForType<PictureRepository>();
            _converter = new ImageSourceConverter();
            ArticlePictures = new ConcurrentDictionary<int, ImageSource>();
            GroupPictures = new ConcurrentDictionary<int, ImageSource>();

            InvokePicturesLoaded();
        }

        public ImageSource LoadPicture(int pictureId)
        {
            if (pictureId > 0)
            {
                try
                {
                    // The empty placeholder makes the Any check fall through to the full file
                    // whenever the reduced request was skipped or failed.
                    var file = new File { BinaryContent = new byte[0] };

                    if (_areReducedImagesAvailable)
                    {
                        try
                        {
                            file = _databaseAccess.Dba.GetReducedImageFile(pictureId, true, false);
                        }
                        catch (Exception ex)
                        {
                            _areReducedImagesAvailable = false;
                            // The inner failure goes to the console, not the logger, and only
                            // flips the flag.
                            Console.WriteLine(ex);
                        }
                    }

                    // A reduced file with empty content also triggers the full-file fallback.
                    if (!file.BinaryContent.Any())
                    {
                        file = _databaseAccess.Dba.GetFile(pictureId, true, false);
                    }

                    if (file != null)
                    {
                        var imageSource = (ImageSource)_converter.ConvertFrom(file.BinaryContent);
                        if (imageSource != null)
                        {
                            return imageSource;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Database or decode failures end here, and the method then returns null.
                    _logger.Error("LoadPicture: " + ex.Message);
                }
            }

            return null;
        }

        [CanBeNull]
        public ImageSource GetLdc(int id, int size)
        {
            if (id > 0)
            {
                try
                {
                    var file = _databaseAccess.GetLightDist(id, size);

                    if (file != null)
                    {
                        return GetImageSourceFromFile(file);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("GetLdc: " + ex.Message);
                }
            }

            return null;
        }

        [CanBeNull]
        public ImageSource GetImageSourceFromFile(byte[] file)
        {
            try
            {
                if (file != null)
                {
                    var imageSource = (ImageSource)_converter.ConvertFrom(file);
                    if (imageSource != null)
                    {
                        return imageSource;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("GetImageSourceFromFile: " + ex.Message);
            }

            return null;
        }
        public event Action PicturesLoaded;
        /// <summary>
        /// Raises PicturesLoaded only when a handler is attached.
        /// </summary>
        private void InvokePicturesLoaded()
        {
            PicturesLoaded?.Invoke();
        }
    }
}
