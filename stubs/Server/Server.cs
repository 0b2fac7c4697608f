// Stand-in for the game's outside servers: the player-data/leaderboard REST server and the content CDN (see DESIGN.md).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIn
{
    // One HTTP server on 127.0.0.1: POSTs go to the player-data API, GETs get files from the content folder.
    public class Server
    {
        private HttpListener m_listener;
        private Thread m_thread;
        private string m_contentDir;
        private PlayerApi m_api;

        // port 0 = any free port; contentDir: TOC.json and the files it lists (null = none);
        // dataFile (optional): keeps player data and scores across runs. Returns the base URL.
        public string Start(int port, string contentDir, string dataFile = null)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            m_contentDir = contentDir;
            m_api = new PlayerApi(dataFile);
            string url = "http://127.0.0.1:" + port;
            m_listener = new HttpListener();
            m_listener.Prefixes.Add(url + "/");
            m_listener.Start();
            m_thread = new Thread(Serve) { IsBackground = true, Name = "StandIn.Server" };
            m_thread.Start();
            return url;
        }

        public void Stop()
        {
            m_listener.Close();
            m_thread.Join();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("StandIn.Server: " + e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            int status = 404;
            byte[] body = new byte[0];
            if (request.HttpMethod == "POST")
            {
                string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                string reply = m_api.Handle(path, text, out status);
                body = Encoding.UTF8.GetBytes(reply ?? "");
            }
            else if (path == "/")
            {
                // A site's front page, which InternetChecker pings: the network is there.
                status = 200;
            }
            else if (request.HttpMethod == "GET" && m_contentDir != null)
            {
                // CDN: the file named by the URL's last segment (TOC.json, or a CDNURL that the TOC lists).
                string file = Path.Combine(m_contentDir, Path.GetFileName(path));
                if (File.Exists(file))
                {
                    status = 200;
                    body = File.ReadAllBytes(file);
                }
            }
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
