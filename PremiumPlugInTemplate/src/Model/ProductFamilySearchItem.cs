/*
 * List entry for a product family, whose background shows whether it carries a click command.
 */
using System.Windows.Input;
using System.Windows.Media;
using PremiumPlugInTemplate.Resources;

namespace PremiumPlugInTemplate.Model
{
    public class ProductFamilySearchItem
    {
        public string Name { get; set; }

        public SolidColorBrush Background { get; set; }

        public SolidColorBrush Foreground { get; set; }

        public ICommand ClickCommand { get; set; }

        public ProductFamilySearchItem(string name, ICommand clickCommand)
        {
            Name = name;
            ClickCommand = clickCommand;
            // Without a command the entry gets the configured button colour, parsed from a string;
            // with one it is transparent. Foreground is always black.
            Background = clickCommand == null
                ? new SolidColorBrush((Color)ColorConverter.ConvertFromString(Configuration.ColorButtonBackground))
                : new SolidColorBrush(Colors.Transparent);
            Foreground = new SolidColorBrush(Colors.Black);
        }
    }
}
