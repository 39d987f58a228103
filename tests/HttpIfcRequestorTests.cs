/*
 * Exercises the HTTP IFC requestor end to end against a local IfcServer that IfcServiceFixture
 * starts once for the whole test class, on a free loopback port and with fixed credentials. Each
 * test instance gets a fresh temporary folder. Uld writes ULD documents into it, every requestor
 * logs into it, and unzipped IFC files land in it. A successful upload is checked by opening the
 * returned single-entry zip with IfcText and searching the IFC text for the quoted article name
 * and number, or for the export option properties. A failure is checked by the type name of the
 * exception that Failure returns, or by an HTTP status code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dial.IfcLuminaireExport.ExportStrategy.Implementation;
using Dial.Infrastructure.Logging.Impl;
using IfcService;
using Stubs;
using Xunit;
using Requestor = Dial.IfcLuminaireExport.HttpIfcRequestor.Implementation.HttpIfcRequestor;

namespace Tests
{
    /// <summary>
    /// xUnit shares one instance across all tests of HttpIfcRequestorTests and disposes it after
    /// the last one, so the server is started only once.
    /// </summary>
    public sealed class IfcServiceFixture : IDisposable
    {
        /// <summary>
        /// These are the credentials the server accepts. Uld also uses User as the default
        /// manufacturer, and ServiceAnswersRaiseTheirExceptions tests the server's export
        /// permission against that manufacturer.
        /// </summary>
        public const string User = "Example Vendor";
        public const string Password = "secret";
        public readonly string BaseUrl;
        private readonly IfcServer _server;

        public IfcServiceFixture()
        {
            // The trailing slash matters because NewRequestor appends relative paths such as
            // "missing/" directly onto this text.
            BaseUrl = $"http://127.0.0.1:{FreePort()}/";
            _server = new IfcServer(BaseUrl, User, Password);
            _server.Start();
        }

        /// <summary>
        /// Binding port 0 lets the operating system pick an unused loopback port. The listener is
        /// stopped again at once so that the server can bind that port.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose() => _server.Dispose();
    }

    public class HttpIfcRequestorTests : IClassFixture<IfcServiceFixture>
    {
        private const string User = IfcServiceFixture.User;
        private const string Password = IfcServiceFixture.Password;
        private readonly IfcServiceFixture _service;
        /// <summary>
        /// This field is initialised per instance, and xUnit builds a new instance for every test.
        /// Each test therefore writes into its own folder, so names such as lamp.uld never clash
        /// between tests.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ifc-" + Guid.NewGuid().ToString("N"))).FullName;

        public HttpIfcRequestorTests(IfcServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// The URL is the base URL plus an optional relative path, so a path the server does not
        /// serve can be tried. The text logger writes test.log into the test folder.
        /// </summary>
        private Requestor NewRequestor(string path = "")
        {
            return new Requestor(new SimpleTextLoggerFactory(Path.Combine(_folder, "test.log")), new Uri(_service.BaseUrl + path));
        }

        /// <summary>
        /// Writes name.uld into the test folder with article number NR-name and article name
        /// "Luminaire name", which the IFC assertions later look for in quotes. For example,
        /// Uld("lamp") gives lamp.uld with NR-lamp. The manufacturer defaults to User, so the
        /// export is permitted.
        /// </summary>
        private string Uld(string name, string manufacturer = User)
        {
            var path = Path.Combine(_folder, name + ".uld");
            new UldDocument { Manufacturer = manufacturer, ArticleNumber = "NR-" + name, ArticleName = "Luminaire " + name }.Save(path);
            return path;
        }

        /// <summary>
        /// Single throws unless the archive holds exactly one entry, so this also asserts that one
        /// upload gives one IFC file.
        /// </summary>
        private static string IfcText(byte[] zip)
        {
            using (var archive = new ZipArchive(new MemoryStream(zip)))
            using (var reader = new StreamReader(archive.Entries.Single().Open(), Encoding.UTF8))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// ThrowsAnyAsync accepts any exception type, derived ones included, and hands back the
        /// instance so the caller can compare its type name.
        /// </summary>
        private static async Task<Exception> Failure(Func<Task> call)
        {
            return await Assert.ThrowsAnyAsync<Exception>(call);
        }

        [Fact]
        public async Task UploadAndUnzipLeavesIfcBesideUldAndRemovesZip()
        {
            var uld = Uld("lamp");
            await NewRequestor().UploadSingleUldAndUnzipAsync(uld, User, Password, CancellationToken.None);

            // The unzip variant returns nothing to check, so its outcome is read from the folder:
            // lamp.ifc must lie next to lamp.uld, and no lamp.zip may be left behind.
            var ifc = File.ReadAllText(Path.Combine(_folder, "lamp.ifc"));
            Assert.Contains("'Luminaire lamp'", ifc);
            Assert.Contains("'NR-lamp'", ifc);
            Assert.False(File.Exists(Path.Combine(_folder, "lamp.zip")));

            // A bare file name is taken from the working directory, and the ifc is left there.
            var working = Directory.GetCurrentDirectory();
            // The working directory is process-wide, so it is restored in the finally block even
            // when the upload throws.
            Directory.SetCurrentDirectory(_folder);
            try { await NewRequestor().UploadSingleUldAndUnzipAsync(Path.GetFileName(Uld("desk")), User, Password, CancellationToken.None); }
            finally { Directory.SetCurrentDirectory(working); }
            Assert.True(File.Exists(Path.Combine(_folder, "desk.ifc")));
        }

        [Fact]
        public async Task UploadUldsReturnsOneIfcPerFileInOrder()
        {
            var files = new[] { Uld("first"), Uld("second"), Uld("third") };
            // ToList fixes the order, and each results[i] is matched to files[i] through the
            // article number inside its IFC.
            var results = (await NewRequestor().UploadUldsAsync(files, User, Password, CancellationToken.None)).ToList();

            Assert.Equal(3, results.Count);
            Assert.Contains("'NR-first'", IfcText(results[0]));
            Assert.Contains("'NR-second'", IfcText(results[1]));
            Assert.Contains("'NR-third'", IfcText(results[2]));
        }

        [Fact]
        public async Task CheckCredentialsAnswersWithStatusCode()
        {
            var requestor = NewRequestor();
            // Unlike an upload, a credentials check reports a wrong password as a 401 status code
            // rather than by throwing.
            Assert.True(await requestor.IsServerOnline());
            Assert.Equal(HttpStatusCode.OK, await requestor.CheckCredentialsAsync(User, Password));
            Assert.Equal(HttpStatusCode.Unauthorized, await requestor.CheckCredentialsAsync(User, "wrong"));
        }

        [Fact]
        public async Task ServiceAnswersRaiseTheirExceptions()
        {
            var uld = Uld("lamp");
            var requestor = NewRequestor();
            // Three cases are checked, each expected as its own exception type: a wrong password,
            // a ULD whose manufacturer differs from the authenticated user, and a URL path the
            // server does not serve.
            Assert.Equal("AuthorisationFailureException",
                (await Failure(() => requestor.UploadSingleUldAsync(uld, User, "wrong", CancellationToken.None))).GetType().Name);
            Assert.Equal("ExportForbiddenException",
                (await Failure(() => requestor.UploadSingleUldAsync(Uld("other", "Other Vendor"), User, Password, CancellationToken.None))).GetType().Name);
            Assert.Equal("ServiceNotAvailableException",
                (await Failure(() => NewRequestor("missing/").UploadSingleUldAsync(uld, User, Password, CancellationToken.None))).GetType().Name);
        }

        [Fact]
        public async Task InvalidInputsFailBeforeUploading()
        {
            var requestor = NewRequestor();
            var attempts = 0;
            // Counts upload attempts, since ReportProgress is raised once per attempt, as the next
            // test shows. If the count stays at 0, every input check ran before any upload began.
            requestor.ReportProgress += (s, e) => attempts++;

            Assert.Equal("CollectionEmptyException",
                (await Failure(() => requestor.UploadUldsAndUnzipAsync(new string[0], User, Password, CancellationToken.None))).GetType().Name);
            await Assert.ThrowsAsync<FileNotFoundException>(() => requestor.UploadSingleUldAndUnzipAsync(Path.Combine(_folder, "none.uld"), User, Password, CancellationToken.None));
            // A password made of a single space counts as missing, and so does the empty user name
            // on the next line.
            await Assert.ThrowsAsync<ArgumentNullException>(() => requestor.UploadUldsAsync(new[] { Uld("lamp") }, User, " ", CancellationToken.None));
            await Assert.ThrowsAsync<ArgumentNullException>(() => requestor.CheckCredentialsAsync("", Password));
            Assert.Equal(0, attempts);
        }

        [Fact]
        public async Task ReportProgressIsRaisedOncePerUploadAttempt()
        {
            var requestor = NewRequestor();
            var attempts = 0;
            requestor.ReportProgress += (s, e) => attempts++;

            await requestor.UploadUldsAsync(new[] { Uld("a"), Uld("b") }, User, Password, CancellationToken.None);
            Assert.Equal(2, attempts);
            // A rejected upload still counts as an attempt, so the total goes from 2 to 3.
            await Failure(() => requestor.UploadSingleUldAsync(Uld("c"), User, "wrong", CancellationToken.None));
            Assert.Equal(3, attempts);
        }

        [Fact]
        public async Task ExportOptionsDefaultToTheConfigurationDefaults()
        {
            var requestor = NewRequestor();
            var byDefault = IfcText(await requestor.UploadSingleUldAsync(Uld("lamp"), User, Password, CancellationToken.None));
            // With no configuration, the service is expected to export the 3D model, the bounding
            // box and the light emitting object visualisation, with ExportLangId 0.
            Assert.Contains("'With3DModel',$,IFCLABEL('True')", byDefault);
            Assert.Contains("'WithBoundingBox',$,IFCLABEL('True')", byDefault);
            Assert.Contains("'WithLeoVisualisation',$,IFCLABEL('True')", byDefault);
            Assert.Contains("'ExportLangId',$,IFCLABEL('0')", byDefault);

            // Only the two properties set here change, and WithBoundingBox keeps True. This shows
            // that the unset options of a new ExportConfiguration match the defaults.
            var configuration = new ExportConfiguration { ExportWith3DModel = false, ExportLanguageId = 1031 };
            var changed = IfcText(await requestor.UploadSingleUldAsync(Uld("lamp"), User, Password, configuration, CancellationToken.None));
            Assert.Contains("'With3DModel',$,IFCLABEL('False')", changed);
            Assert.Contains("'WithBoundingBox',$,IFCLABEL('True')", changed);
            Assert.Contains("'ExportLangId',$,IFCLABEL('1031')", changed);
        }
    }
}
