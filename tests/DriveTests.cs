/*
 * Drives the speed and camera-warning logic of a launched scene against the local data server
 * started in the constructor. Fixes come either from the route emulator or from Drive, and the
 * tests check the labels, siren and stored settings that result. Launch, Run and Drive all advance
 * one shared scene clock, so each Run target is an absolute time and every step builds on the ones
 * before it.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class DriveTests : SceneTest
{
	public DriveTests() { Serve(); }

	[Fact]
	public void SpeedComesFromConsecutiveFixesInTheChosenUnit()
	{
		SpeedcamMonitor monitor = Launch(5);
		// At 5 s the emulator has replayed enough of the route to show a speed. 105 to 120 km/h
		// agrees with the 65 to 75 mph checked after the switch at 9 s, since 1 mph is 1.609344
		// km/h.
		Assert.InRange(int.Parse(monitor.CurrentSpeedLbl.text), 105, 120);
		Assert.Equal("KM/H", monitor.CurrentSpeedSuffixLbl.text);

		Run(9, "mph");
		Assert.InRange(int.Parse(monitor.CurrentSpeedLbl.text), 65, 75);
	}

	[Fact]
	public void NearestCameraWarnsThenClearsWhenItRecedes()
	{
		// A phone set to Spanish writes decimals with a comma; the route and the camera list keep dots.
		CultureInfo.CurrentCulture = new CultureInfo("es-ES");
		SpeedcamMonitor monitor = Launch(5.5f);
		Assert.True(monitor.SpeedcamLimitKm.enabled);
		Assert.Equal("50", monitor.SpeedcamLimitKMLbl.text);
		Assert.True(monitor.sirena.isPlaying);

		// 24 is an absolute time, so the emulator keeps replaying until the nearest camera is
		// behind and its warning sprite goes off.
		Run(24);
		Assert.False(monitor.SpeedcamLimitKm.enabled);
	}

	[Fact]
	public void WarningsNeedFourApproachingFixesAndTheFarBandFirst()
	{
		SpeedcamMonitor monitor = Launch(1, false);
		// Five fixes, from 400 m south to 150 m south of the start, leave the warning off; the
		// sixth, at 100 m south, is the first to show it.
		Drive(-400, -350, -250, -200, -150);
		Assert.False(monitor.SpeedcamLimitKm.enabled);
		Drive(-100);
		Assert.True(monitor.SpeedcamLimitKm.enabled);
		Assert.InRange(int.Parse(monitor.DistanceToRadarLbl.text), 800, 810);

		// The siren flag is cleared by hand, so the next assertions only see a sound started by
		// the fixes that follow.
		monitor.sirena.isPlaying = false;
		Drive(410, 420, 430);
		Assert.False(monitor.sirena.isPlaying);
		Drive(440);
		Assert.True(monitor.sirena.isPlaying);

		// Stepping back from 440 m to 430 m is a receding fix, and it clears the warning.
		Drive(430);
		Assert.False(monitor.SpeedcamLimitKm.enabled);
	}

	[Fact]
	public void StopGpsEndsTheFixesAndForceGpsResumesFromTheLastFixBeforeTheStop()
	{
		SpeedcamMonitor monitor = Launch(1, false);
		Drive(-400, -380);
		Run(Time.time + 0.1f, "stopgps");
		int fixes = scene.fixes;
		Drive(-300);
		// While GPS is stopped, the fix at 300 m south is not counted.
		Assert.Equal(fixes, scene.fixes);

		Run(Time.time + 0.5f, "forcegps");
		Assert.Equal(fixes + 1, scene.fixes);
		// forcegps pairs the -300 fix with the -380 fix from before the stop. That is 80 m in
		// about 0.9 s (0.8 s of Drive plus the 0.1 s stop step), or about 320 km/h.
		Assert.InRange(int.Parse(monitor.CurrentSpeedLbl.text), 290, 330);
	}

	[Fact]
	public void InMilesTheFarBandStartsFartherSoACameraFirstSeenInsideItsNearBandNeverWarns()
	{
		SpeedcamMonitor monitor = Launch(1, false, "mph");
		// Ten fixes, 50 to 100 m apart, run from 400 m south to 100 m north without the mile
		// display ever warning or the siren sounding.
		Drive(-400, -350, -250, -200, -150, -100, -50, 0, 50, 100);
		Assert.False(monitor.SpeedcamLimitMiles.enabled);
		Assert.False(monitor.sirena.isPlaying);
	}

	[Fact]
	public void UnitsSwitchLabelsAndColoursAndPersist()
	{
		SpeedcamMonitor monitor = Launch(2, true, "mph");
		Assert.Equal("MPH", monitor.CurrentSpeedSuffixLbl.text);
		Assert.Equal(Color.black, monitor.Label_MPH.color);
		// Color32 channels run from 0 to 255, so the colour compared is 11/255, 171/255, 5/255
		// with full alpha.
		Assert.Equal((Color)new Color32(11, 171, 5, 255), monitor.ControlMPH.defaultColor);
		Assert.Equal("MPH", PlayerPrefs.GetString("DEFAULT_SPEED_UNIT", ""));

		// This second launch has no unit tap, yet it still shows the MPH stored by the first
		// launch.
		monitor = Launch(2);
		Assert.Equal("MPH", monitor.CurrentSpeedSuffixLbl.text);
		Run(3, "kmh");
		Assert.Equal("KM/H", monitor.MapCurrentSpeedSuffixLbl.text);
		Assert.Equal(Color.black, monitor.Label_KMH.color);
	}

	[Fact]
	public void OptionsWindowOpensAndCloses()
	{
		SpeedcamMonitor monitor = Launch(2);
		Run(2.5f, "options");
		Assert.True(monitor.OptionsWindow.gameObject.activeSelf);
		Assert.False(monitor.MainWindow.gameObject.activeSelf);
		Assert.NotEqual("---", monitor.UpdateDateLbl.text);

		Run(3, "options", "map", "options");
		Assert.Equal("blackdot", monitor.Background.mainTexture.name);
		Assert.Equal(UIBasicSprite.Type.Sliced, monitor.Background.type);
		Run(3.5f, "options");
		Assert.False(monitor.OptionsWindow.gameObject.activeSelf);
		Assert.Equal("road", monitor.Background.mainTexture.name);
	}

	[Fact]
	public void EmulatorReplaysTheRouteWithBearingsAndLoopsAndTheMapFollowsItsTicks()
	{
		Input.location.isEnabledByUser = false;
		Launch(3);
		// The route file holds 113 points, and each one is kept in GPSInfoList.
		Assert.Equal(113, scene.emulator.textGPSInfoData.GPSInfoList.Count);
		Assert.True(Input.location.lastData.latitude > 40.5f);
		Assert.InRange(Input.compass.trueHeading, 0, 0.5f);
		// The map centre must lie between 40.5 and the latitude of the device's latest fix.
		Assert.InRange(OnlineMaps.instance.position.y, 40.5f, Input.location.lastData.latitude);

		// 113 × 0.85 is 96.05 s of absolute time; by then the replayed latitude is back below
		// 40.505.
		Run(113 * 0.85f);
		Assert.True(Input.location.lastData.latitude < 40.505f);

		// A route with a blank line and a single point, on a Spanish phone: that point is replayed.
		CultureInfo.CurrentCulture = new CultureInfo("es-ES");
		Route = Path.Combine(Data, "route.txt");
		// The single point is written longitude first, so its latitude is 40.4. Under es-ES, a
		// comma-decimal parse would not read "40.4" as that value, so the assertion holds only if
		// the route parse ignores the current culture.
		File.WriteAllText(Route, "\n-3.7,40.4\n");
		Launch(2);
		Assert.Equal(40.4f, Input.location.lastData.latitude);
	}
}
