/*
 * Code-behind for the article page: a change in the equipment combo box sends its selected item to
 * the view model's EquipmentSelectionChangedCommand through Commands.Run.
 */
using System.Windows.Controls;
using PremiumPlugInTemplate.ViewModel;

namespace PremiumPlugInTemplate.View
{
    public partial class ArticlePageView : UserControl
    {
        public ArticlePageView()
        {
            InitializeComponent();
        }

        private void Equipment_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Commands.Run(((ArticlePageViewModel)DataContext).EquipmentSelectionChangedCommand, ((ComboBox)sender).SelectedItem);
        }
    }
}
