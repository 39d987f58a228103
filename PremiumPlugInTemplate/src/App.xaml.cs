using System.Windows;
using Ninject;
using PremiumPlugInTemplate.View;
using PremiumPlugInTemplate.ViewModel;

namespace PremiumPlugInTemplate
{
    /// <summary>
    /// The program the lighting design program starts, with a language id as its first argument
    /// (LanguageController reads it): it creates the real classes through the kernel and shows the
    /// main window.
    /// </summary>
    public partial class App : Application
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            var viewModel = Modules.Kernel.GetInstance().Get<MainContentViewModel>();
            var window = new MainWindow { DataContext = viewModel };
            window.Closing += viewModel.OnWindowClosing;
            MainWindow = window;
            window.Show();
        }
    }
}
