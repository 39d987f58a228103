/*
 * One picture search result row: a name, an image and the command to run when clicked, all
 * supplied through the single constructor.
 */
using System.Windows.Input;
using System.Windows.Media;

namespace PremiumPlugInTemplate.Model
{
    public class PictureSearchResultListItem
    {
        public string Name { get; set; }

        public ImageSource Image { get; set; }

        public ICommand ClickCommand { get; set; }

        public PictureSearchResultListItem(string name, ImageSource image, ICommand clickCommand)
        {
            Name = name;
            Image = image;
            ClickCommand = clickCommand;
        }
    }
}
