// Stand-in for the radar data server. HTTP on 127.0.0.1: /images/data.zip is a zip holding
// data.txt, the camera JSON file it is given encrypted with the project's own crypt, built on
// each request; /getAppStatus.php answers the ads flag it is set to.
// Run: DataServer.exe PORT CAMERAS.json [ADS_FLAG]
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;

public class DataServer
{
	readonly HttpListener listener = new HttpListener();
	readonly string camerasFile;
	readonly string adsFlag;

	public DataServer(int port, string camerasFile, string adsFlag)
	{
		this.camerasFile = camerasFile;
		this.adsFlag = adsFlag;
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Stop() { listener.Close(); }

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			string path = context.Request.Url.AbsolutePath;
			byte[] body = path == "/images/data.zip" ? Zip() : path == "/getAppStatus.php" ? Encoding.ASCII.GetBytes(adsFlag) : null;
			Console.WriteLine("[DataServer] " + context.Request.HttpMethod + " " + path + (body == null ? " 404" : " 200"));
			context.Response.StatusCode = body == null ? 404 : 200;
			if (body != null) context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	byte[] Zip()
	{
		MemoryStream zip = new MemoryStream();
		using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
		using (StreamWriter writer = new StreamWriter(archive.CreateEntry("data.txt").Open()))
			writer.Write(BrineRix.crypt.EncryptRJ256(File.ReadAllText(camerasFile)));
		return zip.ToArray();
	}

	static void Main(string[] args)
	{
		new DataServer(int.Parse(args[0]), args[1], args.Length > 2 ? args[2] : "1");
		Console.WriteLine("[DataServer] listening on 127.0.0.1:" + args[0]);
		Thread.Sleep(Timeout.Infinite);
	}
}
