/*
 * Turns the LED strip configurator's UI events into command calls. Selection changes in the Items
 * and Lengths lists go to the view model's commands. Hover events go to the ConfigurationItem
 * bound to the element under the pointer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PremiumPlugInTemplate.Model;
using PremiumPlugInTemplate.ViewModel;

namespace PremiumPlugInTemplate.View
{
    public partial class LedStripConfiguratorView : UserControl
    {
        public LedStripConfiguratorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast runs on every use, so a DataContext of another type throws InvalidCastException
        /// inside the handler.
        /// </summary>
        private LedStripConfiguratorViewModel ViewModel => (LedStripConfiguratorViewModel)DataContext;

        private void Items_SelectionChanged(object sender, SelectionChangedEventArgs e) => Commands.Run(ViewModel.SelectionChangedCommand, Items.SelectedItem);

        private void Lengths_SelectionChanged(object sender, SelectionChangedEventArgs e) => Commands.Run(ViewModel.LengthChangedCommand, Lengths.SelectedItem);

        private void Picture_MouseEnter(object sender, MouseEventArgs e)
        {
            var picture = (Image)sender;
            Commands.Run(((ConfigurationItem)picture.DataContext).MouseEnterCommand, picture.Source);
        }

        private void LightDist_MouseEnter(object sender, MouseEventArgs e)
        {
            var item = (ConfigurationItem)((FrameworkElement)sender).DataContext;
            Commands.Run(item.MouseEnterLdcCommand, item.IdForLdc);
        }

        private void Item_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving always passes null, while the enter handlers pass the picture's source or
            // the item's IdForLdc.
            Commands.Run(((ConfigurationItem)((FrameworkElement)sender).DataContext).MouseLeaveCommand, null);
        }
    }
}
