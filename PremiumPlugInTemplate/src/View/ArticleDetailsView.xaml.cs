/*
 * Code-behind that only loads the control's XAML; it has no logic of its own.
 */
using System.Windows.Controls;

namespace PremiumPlugInTemplate.View
{
    public partial class ArticleDetailsView : UserControl
    {
        public ArticleDetailsView()
        {
            InitializeComponent();
        }
    }
}
