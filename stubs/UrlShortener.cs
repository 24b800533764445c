// Stand-in for the online URL shortener that CommunityManager calls: a small HTTP server on this machine.
// POST {"longUrl": …} makes a short id (the same again for the same long URL); GET …&shortUrl=http://goo.gl/<id>
// gives the long URL back. The pairs are kept while it runs. Start: dotnet run --project stubs -- [prefix]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

public static class UrlShortener {
	static Dictionary<string, string> longUrls = new Dictionary<string, string>();

	public static void Main(string[] args) {
		string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8090/";
		Start(prefix);
		Console.WriteLine("URL shortener listening on " + prefix);
		Thread.Sleep(Timeout.Infinite);
	}

	public static HttpListener Start(string prefix) {
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		new Thread(delegate() {
			while(listener.IsListening) {
				Answer(listener.GetContext());
			}
		}) { IsBackground = true }.Start();
		return listener;
	}

	static void Answer(HttpListenerContext context) {
		string id = null;
		lock(longUrls) {
			if(context.Request.HttpMethod == "POST") {
				string body = new StreamReader(context.Request.InputStream).ReadToEnd();
				string longUrl = Regex.Match(body, "\"longUrl\": ?\"(?<url>[^\"]*)\"").Groups["url"].Value;
				id = longUrls.FirstOrDefault(p => p.Value == longUrl).Key;
				if(id == null) {
					do {
						id = Guid.NewGuid().ToString("N").Substring(0, 6);
					} while(longUrls.ContainsKey(id));
					longUrls[id] = longUrl;
				}
			} else {
				string shortUrl = context.Request.QueryString["shortUrl"] ?? string.Empty;
				id = shortUrl.Replace("http://goo.gl/", string.Empty);
				if(!longUrls.ContainsKey(id)) {
					id = null;
				}
			}
			context.Response.StatusCode = id == null ? 404 : 200;
			string answer = id == null ? "{}" : "{\n \"id\": \"http://goo.gl/" + id + "\",\n \"longUrl\": \"" + longUrls[id] + "\"\n}\n";
			byte[] bytes = Encoding.UTF8.GetBytes(answer);
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}
}
