/*
 * Runs map mode against a data server given the ads argument "1". The tests check how the map
 * centres and glides on fixes, which camera markers it keeps, how billboards follow the camera
 * rotation, how night and traffic modes restyle the map and the car, and how long a purchase
 * lasts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests : SceneTest
{
	public MapTests() { Serve("1"); }

	[Fact]
	public void MapModeCentresOnTheFirstFixShowsCameraMarkersAndTurnsBillboards()
	{
		SpeedcamMonitor monitor = Launch(1, false, "map");
		Assert.True(monitor.MapUIWindow.activeSelf);
		Assert.False(monitor.Car.activeSelf);
		Assert.Equal(1, monitor.CameraNGUI.depth);

		Drive(-400);
		Assert.Equal(16, OnlineMaps.instance.zoom);
		// The first fix, 400 m south, puts the centre at 40.5 - 400/111195, about 40.496403,
		// compared to four decimals.
		Assert.Equal(40.5f - 400 / 111195f, OnlineMaps.instance.position.y, 4);
		// The player marker has no texture and is named by its label; camera markers are named by
		// their texture.
		Assert.Equal(new[] { "Player", "Redlight_50", "Camera_80", "Camera_120" }, Markers());
		Drive(-350, -250, -200, -150, -100);
		Assert.Equal("50", monitor.MapSpeedcamLimitKMLbl.text);
		Assert.Equal("Semaforo Avenida de Madrid", monitor.MapSpeedcamDescriptionLbl.text);
		// Driving on to 600 m north drops the Camera_120 marker.
		Drive(600);
		Assert.Equal(new[] { "Player", "Redlight_50", "Camera_80" }, Markers());

		OnlineMapsTileSetControl.instance.cameraRotation.y = 30;
		Run(Time.time + 0.1f);
		// With the map camera turned to 30°, 0.1 s later each billboard's own rotation is between
		// 25 and 30.
		Assert.All(monitor.Map.GetComponentsInChildren<OnlineMapsMarkerBillboard>(), b => Assert.InRange(b.rotationItselfValue, 25, 30));

		Drive(590);
		// Coming back to 590 m leaves only the player marker.
		Assert.Single(OnlineMaps.instance.markers);
	}

	/// <summary>
	/// Untextured markers are named by label, the others by texture name.
	/// </summary>
	static string[] Markers()
	{
		return OnlineMaps.instance.markers.Select(m => m.texture == null ? m.label : m.texture.name).ToArray();
	}

	[Fact]
	public void MapGlidesTowardANearFixWithoutJumping()
	{
		Launch(1, false);
		Drive(0, 25);
		Run(Time.time + 3);
		// The second fix is 25 m north, about 40.500225. After 3 s the centre has moved past
		// 40.50005 but has not reached that point.
		Assert.InRange(OnlineMaps.instance.position.y, 40.50005f, 40.5002f);
	}

	[Fact]
	public void NightModeAndTrafficSwitchTheMapAndTheCar()
	{
		SpeedcamMonitor monitor = Launch(2);
		Run(2.5f, "night");
		Assert.Equal("nokia.normalnightmobile", OnlineMaps.instance.mapType);
		Assert.Equal("night", monitor.Background.mainTexture.name);
		Assert.Equal("DAY", monitor.NightModeButtonLabel.text);
		Assert.True(monitor.HeadLights.GetComponent<MeshRenderer>().enabled);
		Assert.Equal(0.3764706f, monitor.Car.transform.GetChild(0).GetComponent<MeshRenderer>().material.color.r);

		Run(3, "map", "traffic");
		Assert.True(OnlineMaps.instance.traffic);
		Assert.Equal("NO TRAFFIC", monitor.TrafficModeButtonLabel.text);
		Assert.Equal(Color.black, monitor.MapCurrentSpeedLbl.color);
		Run(3.5f, "traffic", "night");
		Assert.False(OnlineMaps.instance.traffic);
		Assert.Equal("nokia.normaldaymobile", OnlineMaps.instance.mapType);
		Assert.Equal(Color.white, monitor.MapCurrentSpeedLbl.color);
	}

	[Fact]
	public void LicenceLasts180DaysFromAConfirmedPurchaseAndAdsShowWhenUnpaid()
	{
		SpeedcamMonitor monitor = Launch(2, true, "purchase");
		Assert.Contains("refused", Log.ToString());
		// While unpaid, the log shows that the ad banner loaded.
		Assert.Contains("[Ads] banner loaded", Log.ToString());
		Assert.False(monitor.isValidPurchase());

		AppStore.SetPaidForTest(true);
		Run(3, "purchase");
		Assert.True(monitor.isValidPurchase());
		// 15552000 s is 180 days of 86400 s. A purchase 10 s short of that still counts; one
		// exactly that old does not.
		PlayerPrefs.SetInt("ALREADY_PAYED", TimeStampCalc.Current() - 15551990);
		Assert.True(monitor.isValidPurchase());
		PlayerPrefs.SetInt("ALREADY_PAYED", TimeStampCalc.Current() - 15552000);
		Assert.False(monitor.isValidPurchase());
	}
}
