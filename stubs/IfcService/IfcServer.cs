// Stand-in for the IFC conversion service, a server that cannot be had here. It serves HTTP on
// loopback with the endpoints HttpIfcRequestor calls: alive, status and upload. The IFC it answers
// is a short text computed from the uploaded ULD (the format of Stubs.UldDocument) and the options
// sent, not a real building model.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using Stubs;

namespace IfcService
{
    public class IfcServer : IDisposable
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _user;
        private readonly string _password;
        private readonly string _basePath;

        public IfcServer(string baseUrl, string user, string password)
        {
            if (!baseUrl.EndsWith("/")) baseUrl += "/";
            _listener.Prefixes.Add(baseUrl);
            _basePath = new Uri(baseUrl).AbsolutePath;
            _user = user;
            _password = password;
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var endpoint = context.Request.Url.AbsolutePath.Substring(_basePath.Length);
                var body = new byte[0];
                if (endpoint == "alive")
                    response.StatusCode = 200;
                else if (endpoint == "status")
                    response.StatusCode = Accepted(context.Request.QueryString["UserName"], context.Request.QueryString["Password"]) ? 200 : 401;
                else if (endpoint == "upload" && context.Request.HttpMethod == "POST")
                    response.StatusCode = Upload(context.Request, out body);
                else
                    response.StatusCode = 404;
                response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                response.StatusCode = 500;
            }
            response.Close();
        }

        private bool Accepted(string user, string password)
        {
            return user == _user && password == _password;
        }

        private int Upload(HttpListenerRequest request, out byte[] body)
        {
            body = new byte[0];
            var fields = new Dictionary<string, string>();
            string fileName = null, fileText = null;
            foreach (var part in ReadParts(request))
            {
                if (part.FileName != null)
                {
                    fileName = part.FileName;
                    fileText = part.Content;
                }
                else
                    fields[part.Name] = part.Content;
            }

            fields.TryGetValue("UserName", out var user);
            fields.TryGetValue("Password", out var password);
            if (!Accepted(user, password))
                return 401;
            if (fileText == null)
                return 400;

            UldDocument uld;
            try { uld = UldDocument.Parse(fileText); }
            catch (Exception) { return 400; }
            if (uld == null)
                return 400;
            if (uld.Manufacturer != user)
                return 403;

            var ifcName = Path.GetFileNameWithoutExtension(fileName) + ".ifc";
            var ifc = IfcText(ifcName, uld, fields);
            using (var zipStream = new MemoryStream())
            {
                using (var archive = new ZipArchive(zipStream, ZipArchiveMode.Create, true))
                using (var writer = new StreamWriter(archive.CreateEntry(ifcName).Open(), new UTF8Encoding(false)))
                    writer.Write(ifc);
                body = zipStream.ToArray();
            }
            return 200;
        }

        private static string IfcText(string ifcName, UldDocument uld, Dictionary<string, string> options)
        {
            var text = new StringBuilder();
            text.AppendLine("ISO-10303-21;");
            text.AppendLine("HEADER;");
            text.AppendLine($"FILE_NAME('{ifcName}','{DateTime.UtcNow:yyyy-MM-ddTHH:mm:ss}',(''),('{uld.Manufacturer}'),'IfcService stand-in','','');");
            text.AppendLine("FILE_SCHEMA(('IFC4'));");
            text.AppendLine("ENDSEC;");
            text.AppendLine("DATA;");
            text.AppendLine($"#1=IFCLIGHTFIXTURETYPE('{Guid.NewGuid():N}',$,'{uld.ArticleName}',$,$,$,$,'{uld.ArticleNumber}',$,.NOTDEFINED.);");
            var id = 2;
            foreach (var name in new[] { "With3DModel", "WithBoundingBox", "WithLeoVisualisation", "ExportLangId" })
            {
                options.TryGetValue(name, out var value);
                text.AppendLine($"#{id++}=IFCPROPERTYSINGLEVALUE('{name}',$,IFCLABEL('{value}'),$);");
            }
            text.AppendLine("ENDSEC;");
            text.AppendLine("END-ISO-10303-21;");
            return text.ToString();
        }

        private class Part
        {
            public string Name;
            public string FileName;
            public string Content;
        }

        /// <summary>Splits a multipart/form-data body into its parts, each decoded as UTF-8 as the client sends it.</summary>
        private static IEnumerable<Part> ReadParts(HttpListenerRequest request)
        {
            var contentType = request.ContentType ?? "";
            var at = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0)
                yield break;
            var boundary = "--" + contentType.Substring(at + 9).Trim('"');
            string body;
            using (var reader = new StreamReader(request.InputStream, Latin1))
                body = reader.ReadToEnd();

            foreach (var section in body.Split(new[] { boundary }, StringSplitOptions.None))
            {
                var headerEnd = section.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd < 0)
                    continue;
                var headers = section.Substring(0, headerEnd);
                var content = section.Substring(headerEnd + 4);
                if (content.EndsWith("\r\n"))
                    content = content.Substring(0, content.Length - 2);
                yield return new Part { Name = HeaderValue(headers, "name"), FileName = HeaderValue(headers, "filename"), Content = Encoding.UTF8.GetString(Latin1.GetBytes(content)) };
            }
        }

        private static string HeaderValue(string headers, string key)
        {
            var marker = " " + key + "=\"";
            var at = headers.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
            if (at < 0)
                return null;
            var start = at + marker.Length;
            return headers.Substring(start, headers.IndexOf('"', start) - start);
        }
    }
}
