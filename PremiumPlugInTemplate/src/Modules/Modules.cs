/*
 * Builds the single Ninject kernel the plug-in resolves services from, with ServiceModule mapping
 * interfaces to implementations.
 */
using Ninject;
using Ninject.Modules;
using PremiumPlugInTemplate.Repository;
using PremiumPlugInTemplate.Controller;
using PremiumPlugInTemplate.ViewModel;

namespace PremiumPlugInTemplate.Modules
{
    public class Kernel
    {
        private static IKernel _kernel;

        /// <summary>
        /// Lazy: the first call runs the protected constructor, which stores the kernel in the
        /// static field; the Kernel object itself is discarded, and later calls return the stored
        /// kernel.
        /// </summary>
        public static IKernel GetInstance()
        {
            if (_kernel == null)
            {
                new Kernel();
            }
            return _kernel;
        }

        protected Kernel()
        {
            _kernel = new StandardKernel(new ServiceModule());
        }
    }

    internal class ServiceModule : NinjectModule
    {
        public override void Load()
        {
            // Bindings with InSingletonScope share one instance per kernel; the rest, such as
            // ISearchController, get a new instance on each resolve.
            Bind<IDatabaseAccess>().To<DatabaseAccess>().InSingletonScope();
            Bind<ILanguageController>().To<LanguageController>().InSingletonScope();
            Bind<ISearchController>().To<SearchController>();
            Bind<IPictureRepository>().To<PictureRepository>();
            Bind<ILoggingController>().To<LoggingController>();
            Bind<INavigationFrameViewModel>().To<NavigationFrameViewModel>().InSingletonScope();
            Bind<IDataSheetRepository>().To<DataSheetRepository>();
            Bind<IWebsiteLinkController>().To<WebsiteLinkController>();
            Bind<ArticlePageViewModel>().ToSelf().InSingletonScope();
        }
    }
}
