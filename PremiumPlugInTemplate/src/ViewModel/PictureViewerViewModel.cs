/*
 * Holds the state of an article picture viewer: one main picture plus up to four thumbnail slots.
 * LoadArticlePictures puts the article's own picture into both ArticlePicture and Picture1. It
 * then reads up to three extra picture ids from AdditionalInfos into Picture2 to Picture4 and
 * makes those slots visible. Each thumbnail click command copies its slot's picture into
 * ArticlePicture, and ShowPictureCommand opens the current ArticlePicture in a modal ImageWindow.
 * Only ArticlePicture raises a property-changed notification.
 */
namespace PremiumPlugInTemplate.ViewModel
{
    using Controller;
    using Dial.Infrastructure.Logging;
    using Dial.PlugInComponents.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using Repository;

    public class PictureViewerViewModel : ViewModelBase, IPictureViewerViewModel
    {
        private IPictureRepository _pictureRepository;
        private ILogger _logger;
        private ImageSource _articlePicture;

        public ImageSource ArticlePicture
        {
            get
            {
                return _articlePicture;
            }
            set
            {
                _articlePicture = value;
                RaisePropertyChanged(() => ArticlePicture);
            }
        }

        /// <summary>
        /// Slots 2 to 4 start hidden and are made visible only when LoadArticlePictures finds an
        /// extra picture for them.
        /// </summary>
        public Visibility Picture2Visibility { get; set; } = Visibility.Hidden;

        public Visibility Picture3Visibility { get; set; } = Visibility.Hidden;

        public Visibility Picture4Visibility { get; set; } = Visibility.Hidden;

        /// <summary>
        /// With no initializer this starts at Visibility.Visible, the enum's zero value, until
        /// LoadArticlePictures sets it.
        /// </summary>
        public Visibility ThumbnailVisibility { get; set; }

        public ImageSource Picture1 { get; set; }
        public ImageSource Picture2 { get; set; }
        public ImageSource Picture3 { get; set; }
        public ImageSource Picture4 { get; set; }

        public ICommand Picture1ClickCommand { get; set; }
        public ICommand Picture2ClickCommand { get; set; }
        public ICommand Picture3ClickCommand { get; set; }
        public ICommand Picture4ClickCommand { get; set; }

        public ICommand ShowPictureCommand { get; set; }

        public PictureViewerViewModel(IPictureRepository pictureRepository, ILoggingController loggingController)
        {
            _pictureRepository = pictureRepository;
            _logger = loggingController.Factory.CreateForType<PictureViewerViewModel>();

            // Each command ignores its parameter and reads its slot property when it runs, not
            // when it is created. It therefore shows whatever LoadArticlePictures last stored
            // there.
            Picture1ClickCommand = new RelayCommand((x) =>
            {
                ShowPicture(Picture1);
            });

            Picture2ClickCommand = new RelayCommand((x) =>
            {
                ShowPicture(Picture2);
            });

            Picture3ClickCommand = new RelayCommand((x) =>
            {
                ShowPicture(Picture3);
            });

            Picture4ClickCommand = new RelayCommand((x) =>
            {
                ShowPicture(Picture4);
            });

            ShowPictureCommand = new RelayCommand((x) =>
            {
                ShowLargeImage();
            });
        }

        public void LoadArticlePictures(Article article)
        {
            //Artikelbild entnehmen
            ArticlePicture = _pictureRepository.LoadPicture(article.Picture);
            Picture1 = ArticlePicture;

            List<int> pictures = new List<int>();

            // Extra picture ids are stored as strings. A missing key or the value "0" means no
            // picture, and a non-numeric value makes Convert.ToInt32 throw a FormatException.
            if (article.AdditionalInfos.ContainsKey("AdditionalPicture1") && !article.AdditionalInfos["AdditionalPicture1"].Equals("0"))
            {
                pictures.Add(Convert.ToInt32(article.AdditionalInfos["AdditionalPicture1"]));
            }
            if (article.AdditionalInfos.ContainsKey("AdditionalPicture2") && !article.AdditionalInfos["AdditionalPicture2"].Equals("0"))
            {
                pictures.Add(Convert.ToInt32(article.AdditionalInfos["AdditionalPicture2"]));
            }
            if (article.AdditionalInfos.ContainsKey("AdditionalPicture3") && !article.AdditionalInfos["AdditionalPicture3"].Equals("0"))
            {
                pictures.Add(Convert.ToInt32(article.AdditionalInfos["AdditionalPicture3"]));
            }

            // Set to Visible only when at least one extra picture was found.
            ThumbnailVisibility = pictures.Any() ? Visibility.Visible : Visibility.Hidden;

            // The found ids are packed into slots in order. For example, if only
            // AdditionalPicture2 and AdditionalPicture3 are set, the list is [id2, id3], so
            // Picture2 and Picture3 are filled and Picture4 stays hidden.
            if (pictures.Count > 0)
            {
                Picture2 = _pictureRepository.LoadPicture(pictures[0]);
                Picture2Visibility = Visibility.Visible;
            }

            if (pictures.Count > 1)
            {
                Picture3 = _pictureRepository.LoadPicture(pictures[1]);
                Picture3Visibility = Visibility.Visible;
            }

            if (pictures.Count > 2)
            {
                Picture4 = _pictureRepository.LoadPicture(pictures[2]);
                Picture4Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// A null picture is ignored, so clicking an empty slot keeps the current main picture.
        /// </summary>
        private void ShowPicture(ImageSource picture)
        {
            if (picture != null)
                ArticlePicture = picture;
        }

        private void ShowLargeImage()
        {
            // ShowDialog blocks until the window is closed.
            ImageWindow imageWindow = new ImageWindow(ArticlePicture);

            imageWindow.ShowDialog();
        }
    }
}
