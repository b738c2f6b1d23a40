/*
 * Gives each test a fresh scene, a temporary data folder, a captured console log, a new location
 * service, a refusing store and, by default, no reachable camera server. Serve starts a local
 * DataServer on a free port and points the service address at it. Launch builds a scene, Run
 * advances it to an absolute time with taps, and Drive feeds fixes. Dispose undoes the
 * process-wide changes.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets its own data folder, console log, device and no server unless it asks.</summary>
public abstract class SceneTest : IDisposable
{
	protected static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
	/// <summary>
	/// xUnit creates a new instance for each test, so each test gets its own folder.
	/// </summary>
	protected readonly string Data = Path.Combine(Path.GetTempPath(), "speedcam-" + Guid.NewGuid().ToString("N"));
	protected readonly StringWriter Log = new StringWriter();
	/// <summary>
	/// The console and culture are saved here and restored in Dispose, because tests change both
	/// process-wide.
	/// </summary>
	readonly TextWriter console = Console.Out;
	readonly CultureInfo culture = CultureInfo.CurrentCulture;
	protected Scene scene;
	protected string Route = Path.Combine(Bin, "route.txt");
	DataServer server;

	protected SceneTest()
	{
		Console.SetOut(Log);
		Application.persistentDataPath = Data;
		Application.systemLanguage = SystemLanguage.English;
		Input.location = new LocationService();
		AppStore.SetPaidForTest(false);
		// Nothing listens on loopback port 9 here, so web requests fail until Serve replaces this
		// mapping.
		WWW.hostMap["https://www.radar-service.example"] = "http://127.0.0.1:9";
	}

	protected void Serve(string ads = "0")
	{
		// Binding to port 0 lets the system pick an unused port. The listener is then stopped so
		// that DataServer can take the port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server = new DataServer(port, Path.Combine(Bin, "cameras.json"), ads);
		WWW.hostMap["https://www.radar-service.example"] = "http://127.0.0.1:" + port;
	}

	/// <summary>Starts the app's scene (closing the one before) and runs it to the given time.</summary>
	protected SpeedcamMonitor Launch(float seconds, bool emulate = true, params string[] taps)
	{
		if (scene != null) scene.Quit();
		scene = new Scene(Route);
		// With the emulator off, fixes come only from Drive.
		scene.emulator.enabled = emulate;
		Run(seconds, taps);
		return scene.monitor;
	}

	protected void Run(float seconds, params string[] taps)
	{
		scene.Run(seconds, taps.Select(t => new KeyValuePair<string, float>(t, 0)));
	}

	/// <summary>The device reports fixes this many metres north of the route's start, 0.8 s apart.</summary>
	protected void Drive(params double[] metresNorth)
	{
		foreach (double metres in metresNorth)
		{
			// Latitude moves by 111195 m per degree. The extra 0.001 s keeps each timestamp newer
			// than the previous fix, because an unchanged timestamp raises no fix.
			Input.location.lastData = new LocationInfo { latitude = (float)(40.5 + metres / 111195), longitude = -3.6f, timestamp = Time.time + 0.001 };
			Run(Time.time + 0.8f);
		}
	}

	public void Dispose()
	{
		if (scene != null) scene.Quit();
		if (server != null) server.Stop();
		Console.SetOut(console);
		CultureInfo.CurrentCulture = culture;
		// The scene is closed and the server stopped before the data folder they may use is
		// deleted.
		if (Directory.Exists(Data)) Directory.Delete(Data, true);
	}
}
