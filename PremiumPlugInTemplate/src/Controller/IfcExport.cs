using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Dial.IfcLuminaireExport.HttpIfcRequestor.Implementation;
using Dial.Infrastructure.Logging;
using Dial.PlugInComponents.Model;
using Ookii.Dialogs.Wpf;
using PremiumPlugInTemplate.Model;
using PremiumPlugInTemplate.Resources;
using Structure;
using Article = Dial.PlugInComponents.Model.Article;

namespace PremiumPlugInTemplate.Controller
{
    /// <summary>
    /// Exports articles as IFC files: the user picks a folder, each article is written there as a
    /// ULD through ULDEngine and sent to the IFC conversion service at Configuration.IfcBaseUri,
    /// whose answer leaves the .ifc beside it. The service's user is the manufacturer name and its
    /// password the configuration's SetupGuid.
    /// </summary>
    public class IfcExport
    {
        private readonly ILogger _logger;

        /// <summary>The logger may be null; then nothing is logged.</summary>
        public IfcExport(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>Picks the target folder; null when the user cancels.</summary>
        public Func<string> ChooseFolder { get; set; } = () =>
        {
            var browser = new VistaFolderBrowserDialog();
            return browser.ShowDialog() == true ? browser.SelectedPath : null;
        };

        /// <summary>Shows the outcome to the user.</summary>
        public Action<string> ShowMessage { get; set; } = message => MessageBox.Show(message, CatalogueResource.IfcExportText);

        public async Task ExportIfcFile(Article article, DBA dba, Action onStart, Action onEnd)
        {
            var folder = ChooseFolder();
            if (string.IsNullOrEmpty(folder))
                return;
            onStart?.Invoke();
            try
            {
                await Export(new[] { article }, dba, folder, null);
            }
            finally
            {
                onEnd?.Invoke();
            }
        }

        /// <summary>
        /// Reports (articles done, count) after each article and (count + 1, count) at the end, with
        /// the count as the worker's user state.
        /// </summary>
        public async Task ExportMultipleIfcFiles(IEnumerable<SpecSearchArticle> articles, DBA dba, BackgroundWorker worker, Action onStart)
        {
            var folder = ChooseFolder();
            if (string.IsNullOrEmpty(folder))
                return;
            onStart?.Invoke();
            var baseArticles = articles.Select(a => a.BaseArticle).ToList();
            try
            {
                await Export(baseArticles, dba, folder, done => worker.ReportProgress(done, baseArticles.Count));
            }
            finally
            {
                worker.ReportProgress(baseArticles.Count + 1, baseArticles.Count);
            }
        }

        private async Task Export(IList<Article> articles, DBA dba, string folder, Action<int> articleDone)
        {
            var requestor = new HttpIfcRequestor(_logger == null ? (ILoggerFactory)new NoLoggerFactory() : new FixedLoggerFactory(_logger), new Uri(Configuration.IfcBaseUri));
            try
            {
                if (!await Task.Run(() => requestor.IsServerOnline()))
                {
                    ShowMessage(CatalogueResource.IfcServiceNotAvailable);
                    return;
                }
                for (var i = 0; i < articles.Count; i++)
                {
                    var luminaire = dba.GetLuminaireUsingFileCache(articles[i].NodeId);
                    var uld = Path.Combine(folder, Helper.CreateProperFileName($"{articles[i].Number}_{articles[i].Name}.uld"));
                    ULDEngine.CreateULDAndSaveToFile(luminaire, uld, false);
                    System.IO.File.Delete(Path.ChangeExtension(uld, "ifc"));
                    await Task.Run(() => requestor.UploadSingleUldAndUnzipAsync(uld, Configuration.ManufName, Configuration.SetupGuid, CancellationToken.None));
                    articleDone?.Invoke(i + 1);
                }
                ShowMessage(CatalogueResource.IfcExportSuccessfulMessage);
            }
            catch (Exception e)
            {
                _logger?.Error(e, "IFC export failed.");
                ShowMessage(CatalogueResource.IfcExportAbortedMessage);
            }
        }

        /// <summary>Hands the given logger to the requestor.</summary>
        private class FixedLoggerFactory : ILoggerFactory
        {
            private readonly ILogger _logger;
            public FixedLoggerFactory(ILogger logger) => _logger = logger;
            public ILogger CreateForType<T>() => _logger;
        }

        private class NoLoggerFactory : ILoggerFactory, ILogger
        {
            public ILogger CreateForType<T>() => this;
            public void Info(string message) { }
            public void Error(string message) { }
            public void Error(Exception exception) { }
            public void Error(Exception exception, string message) { }
            public void Fatal(Exception exception) { }
        }
    }
}
