// The host part that Unity's scene and player would do: builds the scene's objects and wires the
// fields the scripts read, reports each route tick of the emulator to the device stand-ins,
// taps the scene's buttons through their public methods and tells what the screen shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BrineRix;
using UnityEngine;

public class Scene
{
	public SpeedcamMonitor monitor;
	public PopupController popup;
	public GPSEmulator emulator;
	/// <summary>
	/// Counts the fixes GPSlocation has raised since the scene was built; Screen prints it after
	/// "fix".
	/// </summary>
	public int fixes;
	/// <summary>
	/// The simulated time at which Run prints the next fix line, or -1 when none is pending. A new
	/// fix moves it later, so fixes that come close together give a single line.
	/// </summary>
	float printAt = -1;
	readonly GPSEmulator.SendGPSTick reportTick = ReportTick;
	/// <summary>
	/// Both handlers are kept in fields so that Quit removes the same delegate instances from the
	/// static events. A lambda written again would not match, and it would stay subscribed and keep
	/// counting in a later scene.
	/// </summary>
	readonly GPSlocation.GPSLocationReady onFix;

	public Scene(string routeFile)
	{
		// Swaps in a fresh location service so that status and lastData from an earlier scene are
		// gone. Only the user's on/off setting, which Program set, is carried over.
		Input.location = new LocationService { isEnabledByUser = Input.location.isEnabledByUser };

		GameObject root = new GameObject("SpeedcamMonitor");
		monitor = root.AddComponent<SpeedcamMonitor>();
		// Gives every public GameObject or Component field that SpeedcamMonitor itself declares a
		// new object named after the field; inherited fields and other field types are handled by
		// the lines below. Component fields go through Child by reflection, so the component type
		// comes from the field at run time.
		foreach (FieldInfo field in typeof(SpeedcamMonitor).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			if (field.FieldType == typeof(GameObject))
				field.SetValue(monitor, new GameObject(field.Name));
			else if (typeof(Component).IsAssignableFrom(field.FieldType))
				field.SetValue(monitor, typeof(Scene).GetMethod("Child").MakeGenericMethod(field.FieldType).Invoke(null, new object[] { field.Name, null }));
		}
		// Purchaser sits on the monitor's own object; because it is disabled, the player gives it
		// no Start or Update.
		root.AddComponent<Purchaser>().enabled = false;
		monitor.backgroundTextures = new[] { new Texture2D { name = "day" }, new Texture2D { name = "night" } };

		foreach (UISprite sprite in new[] { monitor.MenuButton, monitor.MapModeSprite, monitor.NightModeSprite })
			sprite.gameObject.AddComponent<UIButton>();
		// Each check mark goes under its own row object, named after the mark followed by "Row",
		// which carries a BoxCollider; the "row" tap reaches that collider through the mark's
		// parent.
		foreach (UISprite mark in new[] { monitor.CheckMarkBlackSpot, monitor.CheckMarkCamouflageCars, monitor.CheckMarkDangerZones, monitor.CheckMarkMobileSpeedcams, monitor.CheckMarkSectionSpeedcams, monitor.CheckMarkTrafficLight })
			mark.transform.parent = Child<BoxCollider>(mark.name + "Row").transform;
		monitor.Car.AddComponent<UITweener>();
		Child<MeshRenderer>("CarBody").transform.parent = monitor.Car.transform;
		monitor.MapSiren.gameObject.AddComponent<UITweener>().enabled = false;
		monitor.HeadLights.AddComponent<MeshRenderer>();
		monitor.StopLights.AddComponent<MeshRenderer>();
		monitor.TrafficModeButton.AddComponent<UISprite>();
		monitor.Map.AddComponent<OnlineMaps>();
		monitor.Map.AddComponent<OnlineMapsTileSetControl>();
		monitor.Map.AddComponent<SetMapPosition>();

		// These panels start hidden. Screen reports an alert only while one of the limit panels is
		// enabled.
		foreach (Behaviour hidden in new Behaviour[] { monitor.SpeedcamLimitKm, monitor.SpeedcamLimitMiles, monitor.MapSpeedcamLimitKm, monitor.MapSpeedcamLimitMiles, monitor.MapBasicInfoAlert, monitor.PanelMapCurtains })
			hidden.enabled = false;
		// GameObject fields are reached through their transform, so that one Component array can
		// hold them all.
		foreach (Component hidden in new Component[] { monitor.TopBar, monitor.MainWindow, monitor.Background, monitor.OptionsWindow, monitor.MapGPSLocation.transform, monitor.MapUIWindow.transform, monitor.TrafficModeButton.transform })
			hidden.gameObject.SetActive(false);

		monitor.MapModeButtonLabel.text = "MAP";
		monitor.NightModeButtonLabel.text = "NIGHT";
		monitor.TrafficModeButtonLabel.text = "TRAFFIC";

		// The popup comes from the reflected fields. Its four labels are built as children of its
		// object, and it starts hidden, so Screen shows no popup until something opens one.
		popup = monitor.popupController;
		popup.TitleLbl = Child<UILabel>("PopupTitle", popup.transform);
		popup.MessageLbl = Child<UILabel>("PopupMessage", popup.transform);
		popup.OkLbl = Child<UILabel>("PopupOk", popup.transform);
		popup.CancelLbl = Child<UILabel>("PopupCancel", popup.transform);
		popup.gameObject.SetActive(false);

		// SystemCore's Awake, run on the first frame, makes it the shared instance, and both
		// systems sit on its object.
		SystemCore core = Child<SystemCore>("SystemCore");
		core.GPSSystem = core.gameObject.AddComponent<GPSlocation>();
		core.COMSystem = core.gameObject.AddComponent<COMSystem>();

		TextParser parser = Child<TextParser>("GPSEmulator");
		// The whole route file is read here, so a missing file throws before any frame runs.
		parser.rawGPSData = new TextAsset { text = File.ReadAllText(routeFile) };
		emulator = parser.gameObject.AddComponent<GPSEmulator>();
		emulator.textGPSInfoData = parser;

		GPSEmulator.OnSendGPSTick += reportTick;
		// Each fix raises the count and schedules a line half a second later: a fix at t=10.0
		// prints at t=10.5.
		onFix = (lat, lon, alt, accuracy, oldTimeStamp, timeStamp, speed, bearing) => { fixes++; printAt = Time.time + 0.5f; };
		GPSlocation.onGPSLocationReady += onFix;
	}

	/// <summary>
	/// Builds a named GameObject that holds one component of type T, under parent or at the root
	/// when parent is null. The constructor also calls it by reflection, passing a null parent.
	/// </summary>
	public static T Child<T>(string name, Transform parent = null) where T : Component, new()
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent;
		return child.AddComponent<T>();
	}

	/// <summary>The device: each emulator tick becomes a location fix and a compass heading.</summary>
	static void ReportTick(float latitud, float longitud, float bearing)
	{
		// The timestamp is the simulated time. GPSlocation.Update compares it with the last stamp
		// it saw, so every tick at a new time becomes one fix, and two ticks in the same frame
		// give only the later one.
		Input.location.lastData = new LocationInfo { latitude = latitud, longitude = longitud, timestamp = Time.time };
		// Folds the bearing into 0 to 360: -90 gives 270 and 450 gives 90.
		Input.compass.trueHeading = (bearing + 360) % 360;
	}

	/// <summary>
	/// Maps each tap name from the command line to the method its button would call; an unknown
	/// name throws KeyNotFoundException when Run reaches it.
	/// </summary>
	public static readonly Dictionary<string, Action<Scene>> Taps = new Dictionary<string, Action<Scene>>
	{
		{ "map", s => s.monitor.SwitchToMapMode() },
		{ "night", s => s.monitor.SwitchToNightMode() },
		{ "traffic", s => s.monitor.SwitchTrafficMode() },
		{ "kmh", s => s.monitor.SetKmh() },
		{ "mph", s => s.monitor.SetMph() },
		{ "options", s => s.monitor.SwitchOptionsMenu() },
		{ "purchase", s => s.monitor.DoPurchase() },
		{ "restore", s => s.monitor.RestoreIAP() },
		// A category row (the traffic-light one) takes taps only while its collider is enabled.
		{ "row", s => { if (s.monitor.CheckMarkTrafficLight.transform.parent.GetComponent<BoxCollider>().enabled) s.monitor.ShowPopupCheckingBox(); } },
		{ "stopgps", s => s.monitor.StopGPSLocation() },
		{ "forcegps", s => s.monitor.ForceGPSLocation() },
		{ "ok", s => s.popup.OnOkClicked() },
		{ "cancel", s => s.popup.OnCancelClicked() },
	};

	/// <summary>Runs the player until the given time, tapping on schedule; print gets one line after each fix.</summary>
	public void Run(float seconds, IEnumerable<KeyValuePair<string, float>> taps = null, Action<string> print = null)
	{
		// OrderBy is stable, so taps at the same time run in the order they were given; null taps
		// means none.
		List<KeyValuePair<string, float>> pending = (taps ?? new KeyValuePair<string, float>[0]).OrderBy(t => t.Value).ToList();
		// Each pass is one frame, and Frame advances Time.time only after the scripts have run.
		while (Time.time < seconds)
		{
			Player.Frame();
			// A tap runs after the first frame that ends at or past its time, and each tap prints
			// its own line.
			while (pending.Count > 0 && pending[0].Value <= Time.time)
			{
				Console.WriteLine("[tap] " + pending[0].Key);
				Taps[pending[0].Key](this);
				pending.RemoveAt(0);
				if (print != null) print(Screen());
			}
			// The fix line comes after any taps in the same frame and is printed once.
			if (printAt >= 0 && Time.time >= printAt)
			{
				printAt = -1;
				if (print != null) print(Screen());
			}
		}
	}

	/// <summary>One line of what the screen shows.</summary>
	public string Screen()
	{
		SpeedcamMonitor m = monitor;
		// MapMode chooses which label set the line reads: the map screen's or the main screen's.
		bool map = m.MapMode;
		string line = string.Format("t={0:0.0} fix {1}: speed {2} {3}, distance {4}", Time.time, fixes,
			(map ? m.MapCurrentSpeedLbl : m.CurrentSpeedLbl).text, m.CurrentSpeedSuffixLbl.text, (map ? m.MapDistanceToRadarLbl : m.DistanceToRadarLbl).text);
		Behaviour kmPanel = map ? m.MapSpeedcamLimitKm : m.SpeedcamLimitKm, milesPanel = map ? m.MapSpeedcamLimitMiles : m.SpeedcamLimitMiles;
		// When both limit panels are enabled, the km/h label is the one shown.
		if (kmPanel.enabled || milesPanel.enabled)
			line += ", ALERT limit " + (kmPanel.enabled ? (map ? m.MapSpeedcamLimitKMLbl : m.SpeedcamLimitKMLbl) : (map ? m.MapSpeedcamLimitMilesLbl : m.SpeedcamLimitMilesLbl)).text;
		if (m.NightMode)
			line += ", night (car lights " + (m.HeadLights.GetComponent<MeshRenderer>().enabled ? "on)" : "off)");
		if (map)
			line += string.Format(", \"{0}\", map {1:0.0000},{2:0.0000} zoom {3} markers {4}, {5}, {6}traffic (button {7})", m.MapSpeedcamDescriptionLbl.text,
				OnlineMaps.instance.position.y, OnlineMaps.instance.position.x, OnlineMaps.instance.zoom, OnlineMaps.instance.markers.Length,
				OnlineMaps.instance.mapType, OnlineMaps.instance.traffic ? "" : "no ", m.TrafficModeButtonLabel.text);
		// A green channel above 0.5 on the km/h checkmark is read as that unit being checked.
		if (m.OptionsWindow.gameObject.activeSelf)
			line += ", options open (last update " + m.UpdateDateLbl.text + ", unit " + (m.Checkmark_KMH.color.g > 0.5f ? "KM/H" : "MPH") + " checked)";
		if (m.sirena.isPlaying)
			line += ", SIREN";
		// Clears the flag after each read, so SIREN marks only plays since the previous line; the
		// AudioSource here never clears it by itself.
		m.sirena.isPlaying = false;
		if (popup.gameObject.activeSelf)
			line += ", popup [" + popup.TitleLbl.text + "] " + popup.MessageLbl.text;
		return line;
	}

	/// <summary>Ends the scene, as closing the app does.</summary>
	public void Quit()
	{
		// Unsubscribes before Player.Quit runs OnDisable and destroys the objects, so the static
		// events no longer reach this scene.
		GPSEmulator.OnSendGPSTick -= reportTick;
		GPSlocation.onGPSLocationReady -= onFix;
		Player.Quit();
	}
}
