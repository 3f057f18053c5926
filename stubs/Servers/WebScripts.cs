// Stand-in for the game's web scripts, which are not on this machine: plain HTTP on port 8080 under each
// script's own path (the program moves every script address here when HEARTS_SERVER names this machine,
// Utilities.Http.ServerUrl). It answers the update check (CheckVersionV2.cgi) and the update's download,
// the lobby's address (GetServerIP.cgi: the address the request came to), the ad feed of Titles (.../iga/:
// the programs of its catalogue as a JSON list of ads) and the recommend mail script (RecommendIG.cgi).
// It sends no mail: a recommendation it can read is written to its console and answered "Y", as the
// script answers once it has sent the mail.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using App.Core;
using App.Menus;
using Newtonsoft.Json;

namespace Servers
{
    public sealed class WebScripts : IDisposable
    {
        /// <summary>The port the program reaches the scripts on (Utilities.Http.ServerWebPort).</summary>
        public const int Port = 8080;

        /// <summary>The key the recommend mailer encrypts its request with (App.Menus.RecommendationMailer).</summary>
        private const string RecommendKey = "RECOMMEND_KEY_PLACEHOLDER";

        private const string DownloadSite = "http://www.gamevendor.example/downloads/";

        /// <summary>A program of the maker as the scripts know it: its latest version and where it runs.</summary>
        private sealed class Release
        {
            public string Name;
            public float Version;
            public ContactOptions.Platform[] Platforms;

            public string DownloadUrl { get { return DownloadSite + Name + ".zip"; } }
        }

        private static readonly Release[] Catalogue =
        {
            new Release { Name = "Hearts", Version = 3.23f, Platforms = new[] { ContactOptions.Platform.Mac, ContactOptions.Platform.Windows } },
            new Release { Name = "Cribbage", Version = 1.1f, Platforms = new[] { ContactOptions.Platform.Mac, ContactOptions.Platform.Windows } },
            new Release { Name = "Solitaire", Version = 2.4f, Platforms = new[] { ContactOptions.Platform.Mac, ContactOptions.Platform.Windows, ContactOptions.Platform.Linux } },
        };

        private HttpListener listener;

        public bool Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://+:" + Port + "/");
            try
            {
                listener.Start();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Web scripts: port " + Port + ": " + e.Message);
                listener.Close();
                listener = null;
                return false;
            }
            new Thread(Serve) { IsBackground = true, Name = "WebScripts" }.Start();
            return true;
        }

        public void Dispose()
        {
            listener?.Close();
            listener = null;
        }

        private void Serve()
        {
            HttpListener listening = listener;
            while (listening.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listening.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            string script = path.Substring(path.LastIndexOf('/') + 1);
            byte[] body = null;
            string type = "text/plain";
            if (script == "CheckVersionV2.cgi")
            {
                body = Encoding.UTF8.GetBytes(CheckVersion(request.QueryString["platform"], request.QueryString["program"], request.QueryString["version"]));
            }
            else if (script == "GetServerIP.cgi")
            {
                IPAddress address = request.LocalEndPoint.Address;
                body = Encoding.ASCII.GetBytes((address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address) + "\n");
            }
            else if (script == "RecommendIG.cgi")
            {
                body = Encoding.ASCII.GetBytes(Recommend(request.QueryString["data"]));
            }
            else if (path.EndsWith("/iga/"))
            {
                body = Encoding.UTF8.GetBytes(AdFeed(request.QueryString["program"]));
                type = "application/json";
            }
            else if (path.StartsWith(new Uri(DownloadSite).AbsolutePath))
            {
                body = Download(script);
                type = "application/zip";
            }
            try
            {
                context.Response.StatusCode = body != null ? 200 : 404;
                context.Response.ContentType = type;
                if (body != null)
                {
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Web scripts: " + path + ": " + e.Message);
            }
        }

        /// <summary>
        /// The update check: out of date, with the download link (#DL:&lt;...&gt;), when the sent version is older
        /// than the catalogue's; " X" and the reason for a request it cannot answer.
        /// </summary>
        private static string CheckVersion(string platform, string program, string version)
        {
            Release release = Catalogue.FirstOrDefault(r => r.Name == program);
            ContactOptions.Platform runsOn;
            float sent;
            if (release == null || !Enum.TryParse(platform, out runsOn) || !release.Platforms.Contains(runsOn))
            {
                return " X Unknown program or platform.";
            }
            if (!float.TryParse(version, NumberStyles.Float, CultureInfo.InvariantCulture, out sent))
            {
                return " X Bad version.";
            }
            if (sent >= release.Version)
            {
                return program + " " + version + " is up to date.";
            }
            return program + " " + version + " is out of date.\n----------------\nVersion " + release.Version.ToString("F2", CultureInfo.InvariantCulture) + " is available.#DL:<" + release.DownloadUrl + ">";
        }

        /// <summary>The update's download: a zip of the named program's latest version.</summary>
        private static byte[] Download(string file)
        {
            Release release = Catalogue.FirstOrDefault(r => r.Name + ".zip" == file);
            if (release == null)
            {
                return null;
            }
            using (MemoryStream zip = new MemoryStream())
            {
                using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                using (StreamWriter entry = new StreamWriter(archive.CreateEntry(release.Name + ".app/Version.txt").Open()))
                {
                    entry.Write(release.Name + " " + release.Version.ToString("F2", CultureInfo.InvariantCulture) + "\n");
                }
                return zip.ToArray();
            }
        }

        /// <summary>
        /// The ads of Titles: one for each program of the catalogue that runs on the asking program's
        /// platform (the part of its id after "_", e.g. Hearts_MAC), or for every one when it names none.
        /// </summary>
        private static string AdFeed(string program)
        {
            string suffix = program != null && program.Contains('_') ? program.Substring(program.LastIndexOf('_') + 1) : null;
            ContactOptions.Platform platform;
            bool filter = Enum.TryParse(suffix, true, out platform);
            List<ContactOptions.Ad> ads = new List<ContactOptions.Ad>();
            foreach (Release release in Catalogue.Where(r => !filter || r.Platforms.Contains(platform)))
            {
                ContactOptions.Ad ad = new ContactOptions.Ad { Game = release.Name, DownloadUrl = release.DownloadUrl, HomeUrl = "http://www.cardstudio.example/" + release.Name.ToLowerInvariant() + "/" };
                ad.Text.Title = release.Name;
                ad.Text.Description = "Version " + release.Version.ToString("F2", CultureInfo.InvariantCulture) + " for " + string.Join(", ", release.Platforms) + ".";
                ad.Platforms.AddRange(release.Platforms);
                ads.Add(ad);
            }
            return JsonConvert.SerializeObject(ads);
        }

        /// <summary>
        /// The recommend script: reads the mailer's request (sender, recipient and the verify code that
        /// goes in the mail) and, in place of the mail, writes it to the console; "Y" once done, "N" for a
        /// request it cannot read.
        /// </summary>
        private static string Recommend(string data)
        {
            string text = string.IsNullOrEmpty(data) ? null : PayloadCodec.DecryptToString(RecommendKey, data, true);
            string[] lines = text?.Split('\n');
            if (lines == null || lines.Length < 10 || !lines[7].Contains('@'))
            {
                return "N";
            }
            Console.WriteLine("Recommend mail to " + lines[6] + " <" + lines[7] + ">: " + lines[1] + " " + lines[2] + " (" + lines[0] + ") from " + lines[4]
                + (lines[9].Length > 0 ? "; verify code " + lines[9] : ""));
            return "Y";
        }
    }
}
