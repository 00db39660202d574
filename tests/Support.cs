using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using HouseClient;
using HouseClient.WebInfoExtracter;
using Xunit;

// The spiders reach the sites through WebRequest.DefaultWebProxy, which is process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace wex_Other1.Tests
{
    /// <summary>
    /// A listener on 127.0.0.1 that stands in for the sites: WebRequest.DefaultWebProxy points every
    /// host at it, and it answers each absolute URL with the page the test added for it (404 else).
    /// </summary>
    public sealed class FakeSite : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Dictionary<string, string> _pages = new Dictionary<string, string>();
        private readonly Encoding _encoding;
        private readonly IWebProxy _oldProxy = WebRequest.DefaultWebProxy;

        /// <summary>Request heads in arrival order (request line and headers).</summary>
        public readonly List<string> Requests = new List<string>();

        public FakeSite(Encoding encoding)
        {
            _encoding = encoding;
            _listener.Start();
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)_listener.LocalEndpoint).Port);
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public FakeSite(string encodingName = "utf-8") : this(Encoding.GetEncoding(encodingName))
        {
        }

        public FakeSite Add(string url, string html)
        {
            lock (_pages)
            {
                _pages[new Uri(url).AbsoluteUri] = html;
            }
            return this;
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = _listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        string head = ReadHead(stream);
                        string url = head.Split(' ')[1];
                        string html;
                        lock (_pages)
                        {
                            Requests.Add(head);
                            _pages.TryGetValue(new Uri(url).AbsoluteUri, out html);
                        }
                        byte[] body = html == null ? new byte[0] : _encoding.GetBytes(html);
                        byte[] header = Encoding.ASCII.GetBytes(string.Format(
                            "HTTP/1.1 {0}\r\nContent-Type: text/html\r\nContent-Length: {1}\r\nConnection: close\r\nProxy-Connection: close\r\n\r\n",
                            html == null ? "404 Not Found" : "200 OK", body.Length));
                        stream.Write(header, 0, header.Length);
                        stream.Write(body, 0, body.Length);
                    }
                }
            }
            catch (SocketException)
            {
                // the listener was stopped
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private static string ReadHead(Stream stream)
        {
            StringBuilder head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    break;
                }
                head.Append((char)b);
            }
            return head.ToString();
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = _oldProxy;
            _listener.Stop();
        }
    }

    public static class Pages
    {
        /// <summary>A browser context made the way AnjukeSpiderForBrowser.SetData makes one.</summary>
        public static CollectContext Browser(string url, string html)
        {
            CollectContext context = new CollectContext();
            context.IsBrowser = true;
            context.PageUrl = url;
            context.Html = html;
            context.HtmlDocument = Openlab.Utils.Html.HtmlDocument.Create(html);
            context.Encoding = Encoding.UTF8;
            return context;
        }

        /// <summary>
        /// Runs a parser's static GetData on a browser context. DataType and RentType start out of
        /// range, so a value the parser fails to set can't pass.
        /// </summary>
        public static HouseData Parse(Action<CollectContext, HouseData> getData, string url, string html)
        {
            HouseData data = new HouseData { DataType = (HouseDataType)(-1) };
            data.RentData.RentType = (RentType)(-1);
            getData(Browser(url, html), data);
            return data;
        }

        /// <summary>Runs a spider's crawl, as the host does.</summary>
        public static List<RemindHouseInfo> Crawl<T>(SpiderType type, Action<SpiderKey> setKey = null) where T : Spider
        {
            SpiderKey key = new SpiderKey { SpiderType = type };
            if (setKey != null)
            {
                setKey(key);
            }
            return ((Spider)Activator.CreateInstance(typeof(T), key)).GetInfos();
        }
    }
}
