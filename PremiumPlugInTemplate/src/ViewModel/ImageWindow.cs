/*
 * Builds an 800 by 600 window in code, titled from the configuration resources and centred on its
 * owner. It shows the picture scaled to fit, with its aspect ratio kept, inside an 8-unit margin.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PremiumPlugInTemplate.ViewModel
{
    /// <summary>A plain window showing the picture it is given.</summary>
    public class ImageWindow : Window
    {
        public ImageWindow(ImageSource picture)
        {
            Title = PremiumPlugInTemplate.Resources.Configuration.WindowTitle;
            Width = 800;
            Height = 600;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Content = new Image { Source = picture, Stretch = Stretch.Uniform, Margin = new Thickness(8) };
        }
    }
}
