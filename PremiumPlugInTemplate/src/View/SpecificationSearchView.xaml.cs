/*
 * Code-behind of the specification search. When either text box loses focus, its text goes to that
 * box's own view model command. A grid selection change sends the whole SelectedItems collection,
 * so several selected rows reach the view model together.
 */
using System.Windows;
using System.Windows.Controls;
using PremiumPlugInTemplate.ViewModel;

namespace PremiumPlugInTemplate.View
{
    public partial class SpecificationSearchView : UserControl
    {
        public SpecificationSearchView()
        {
            InitializeComponent();
        }

        private SpecificationSearchViewModel ViewModel => (SpecificationSearchViewModel)DataContext;

        private void TextBox1_LostFocus(object sender, RoutedEventArgs e) => Commands.Run(ViewModel.TextSearch1LostFocusCommand, TextBox1.Text);

        private void TextBox2_LostFocus(object sender, RoutedEventArgs e) => Commands.Run(ViewModel.TextSearch2LostFocusCommand, TextBox2.Text);

        private void ArticleGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) => Commands.Run(ViewModel.SelectionChanged, ArticleGrid.SelectedItems);
    }
}
