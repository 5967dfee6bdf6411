// Stand-in for the game's news-feed server: answers ServerValues' request with www/newsfeed.json and serves the image it names, on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
	public static class NewsServer
	{
		/// <summary>"METHOD path body" of each request received (the server thread adds under lock(Requests)).</summary>
		public static readonly List<string> Requests = new List<string>();
		/// <summary>The bundles the reply puts on sale, set by the host from the game's own product ids (never written in a file).</summary>
		public static string[] SalesBundles = new string[0];
		/// <summary>When set (by a test), the JSON served in place of www/newsfeed.json.</summary>
		public static string Feed;
		static HttpListener listener;

		public static void Start(int port)
		{
			Stop();
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			HttpListener l = listener;
			Task.Run(() => Serve(l));
		}

		public static void Stop()
		{
			listener?.Close();
			listener = null;
		}

		static async Task Serve(HttpListener l)
		{
			while (true)
			{
				HttpListenerContext c;
				try { c = await l.GetContextAsync(); }
				catch (Exception) { return; } // closed by Stop
				try { Answer(c); }
				catch (HttpListenerException) { } // the client went away
			}
		}

		// "/newsfeed" (or any path naming a file of www/, ".json" added where the name has none) gets that file; other paths 404.
		static void Answer(HttpListenerContext c)
		{
			string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
			string path = c.Request.Url.AbsolutePath;
			lock (Requests) Requests.Add(c.Request.HttpMethod + " " + path + " " + body);
			string file = Path.Combine(AppContext.BaseDirectory, "GameServer", "www", Path.GetFileName(path));
			if (!File.Exists(file)) file += ".json";
			byte[] reply = new byte[0];
			if (!File.Exists(file)) c.Response.StatusCode = 404;
			else if (file.EndsWith(".json"))
			{
				// The image URL in the JSON names this server as the client reached it; the sales list is filled in.
				string sales = string.Join(", ", Array.ConvertAll(SalesBundles, b => "\"" + b + "\""));
				string json = Feed != null && Path.GetFileName(file) == "newsfeed.json" ? Feed : File.ReadAllText(file);
				reply = Encoding.UTF8.GetBytes(json.Replace("{{host}}", c.Request.Url.Authority).Replace("\"{{salesBundles}}\"", sales));
				c.Response.ContentType = "application/json";
			}
			else
			{
				reply = File.ReadAllBytes(file);
				c.Response.ContentType = "image/png";
			}
			c.Response.ContentLength64 = reply.Length;
			c.Response.OutputStream.Write(reply, 0, reply.Length);
			c.Response.Close();
		}
	}
}
