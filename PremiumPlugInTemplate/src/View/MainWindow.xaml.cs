/*
 * Code-behind of the main window; it only loads the XAML layout.
 */
using System.Windows;

namespace PremiumPlugInTemplate.View
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
