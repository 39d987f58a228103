/*
 * Code-behind that only loads the control's XAML layout.
 */
using System.Windows.Controls;

namespace PremiumPlugInTemplate.View
{
    public partial class PictureSearchView : UserControl
    {
        public PictureSearchView()
        {
            InitializeComponent();
        }
    }
}
