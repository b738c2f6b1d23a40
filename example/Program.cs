// Starts the app's scene on the host stand-in. Options (or the environment variable in brackets):
//   --data=DIR        persistent data folder [SPEEDCAM_DATA]
//   --lang=LANGUAGE   system language, e.g. Spanish [SPEEDCAM_LANG]
//   --location=off    location turned off by the user [SPEEDCAM_LOCATION]
//   --server=URL      where the radar data server's address points [SPEEDCAM_SERVER]
//   --route=FILE      the emulator's route, --seconds=N how long to run
//   NAME@SECONDS      a tap at that simulated time: map night traffic kmh mph options purchase restore row stopgps forcegps ok cancel
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

static class Program
{
	static string Option(string[] args, string name, string variable, string fallback)
	{
		string given = args.FirstOrDefault(a => a.StartsWith("--" + name + "="));
		return given != null ? given.Substring(name.Length + 3) : Environment.GetEnvironmentVariable(variable ?? "-") ?? fallback;
	}

	static void Main(string[] args)
	{
		string folder = AppDomain.CurrentDomain.BaseDirectory;
		Application.persistentDataPath = Path.GetFullPath(Option(args, "data", "SPEEDCAM_DATA", Application.persistentDataPath));
		Application.systemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), Option(args, "lang", "SPEEDCAM_LANG", "English"));
		Input.location.isEnabledByUser = Option(args, "location", "SPEEDCAM_LOCATION", "on") != "off";
		WWW.hostMap["https://www.radar-service.example"] = Option(args, "server", "SPEEDCAM_SERVER", "http://127.0.0.1:8089");
		Console.WriteLine("[host] data folder " + Application.persistentDataPath);

		Scene scene = new Scene(Option(args, "route", null, Path.Combine(folder, "route.txt")));
		var taps = args.Where(a => a.Contains("@")).Select(a => a.Split('@')).Select(t => new System.Collections.Generic.KeyValuePair<string, float>(t[0], float.Parse(t[1], CultureInfo.InvariantCulture)));
		scene.Run(float.Parse(Option(args, "seconds", null, "90.5"), CultureInfo.InvariantCulture), taps, line => Console.WriteLine("[screen] " + line));
		Console.WriteLine("[screen] " + scene.Screen());
		scene.Quit();
	}
}
