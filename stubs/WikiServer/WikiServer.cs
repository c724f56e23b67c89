// Stand-in for the encyclopedia's wiki server: GET /<locale>/page?key=KEY answered from a folder of pages
// (<folder>/<locale>/<key>.txt: first line the title, then the text) as {"title","url","text"}; a missing page is a 404 in the same shape.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

public class WikiServer : IDisposable
{
	readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, 0);
	readonly string m_Folder;
	public readonly string Url;

	// Starts serving the folder on 127.0.0.1 at a free port; Url is the server's address.
	public WikiServer(string folder)
	{
		m_Folder = folder;
		m_Listener.Start();
		Url = "http://127.0.0.1:" + ((IPEndPoint)m_Listener.LocalEndpoint).Port;
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Dispose() { m_Listener.Stop(); }

	void Serve()
	{
		try
		{
			while (true)
				using (var client = m_Listener.AcceptTcpClient())
					Answer(client.GetStream());
		}
		catch (SocketException) { }
		catch (ObjectDisposedException) { }
	}

	void Answer(Stream stream)
	{
		var reader = new StreamReader(stream, Encoding.ASCII);
		var target = new Uri(new Uri(Url), reader.ReadLine().Split(' ')[1]);
		while (!string.IsNullOrEmpty(reader.ReadLine())) { }
		string[] path = target.AbsolutePath.Trim('/').Split('/');
		string key = HttpUtility.ParseQueryString(target.Query)["key"] ?? "";
		string file = Path.Combine(m_Folder, path[0], key + ".txt");
		bool found = path.Length == 2 && path[1] == "page" && key.IndexOf('/') < 0 && File.Exists(file);
		string[] lines = found ? File.ReadAllLines(file) : null;
		string title = found ? lines[0] : key;
		string text = found ? string.Join("\n", lines, 1, lines.Length - 1).Trim('\n') : "No page \"" + key + "\" in " + path[0] + ".";
		byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { title, url = target.AbsoluteUri, text }));
		byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + (found ? "200 OK" : "404 Not Found") + "\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: "
			+ body.Length + "\r\nConnection: close\r\n\r\n");
		stream.Write(head, 0, head.Length);
		stream.Write(body, 0, body.Length);
	}
}
