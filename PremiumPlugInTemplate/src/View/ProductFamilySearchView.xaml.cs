/*
 * Code-behind that only loads the control's XAML; no logic of its own.
 */
using System.Windows.Controls;

namespace PremiumPlugInTemplate.View
{
    public partial class ProductFamilySearchView : UserControl
    {
        public ProductFamilySearchView()
        {
            InitializeComponent();
        }
    }
}
