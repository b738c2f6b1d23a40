/*
 * Launches the scene with or without the local data server and checks what first and later
 * launches do. That covers downloading and storing the camera list, the licence popups and
 * purchases, the location popup and the choice of language. Each Launch closes the scene before
 * it, while PlayerPrefs and files in the data folder carry over between launches within one test.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class LaunchTests : SceneTest
{
	[Fact]
	public void FirstLaunchDownloadsTheCameraData()
	{
		Serve();
		SpeedcamMonitor monitor = Launch(0.5f);

		// The download is stored under Documents in the test's data folder, and its four entries
		// match the four in cameras.json.
		Assert.True(File.Exists(Data + "/Documents/data.txt"));
		Assert.Equal(4, monitor.speedcamFullSet.Count);
		// The popup keeps its UPDATING title even after it has been hidden.
		Assert.Equal("UPDATING", scene.popup.TitleLbl.text);
		Assert.False(scene.popup.gameObject.activeSelf);
		Assert.NotEqual("---", PlayerPrefs.GetString("LASTUPDATETIME", "---"));
		Assert.Equal(LocationServiceStatus.Running, Input.location.status);
	}

	[Fact]
	public void WithoutServerTheFailureIsLoggedAndThePopupHidden()
	{
		// Serve is not called here, so the request goes to the unserved loopback port set in the
		// constructor.
		SpeedcamMonitor monitor = Launch(0.5f);

		Assert.Contains("No server answer", Log.ToString());
		Assert.False(scene.popup.gameObject.activeSelf);
		Assert.False(monitor.speedcamDataSetLoaded);
	}

	[Fact]
	public void LaterLaunchLoadsTheDataOnDisk()
	{
		Serve();
		Launch(0.5f);
		// The host is pointed back at the unserved port, so the four cameras on the second launch
		// can only come from the file the first launch saved. The log is checked only from the
		// before mark on.
		WWW.hostMap["https://www.radar-service.example"] = "http://127.0.0.1:9";
		int before = Log.ToString().Length;
		SpeedcamMonitor monitor = Launch(0.5f);

		Assert.Equal(4, monitor.speedcamFullSet.Count);
		Assert.DoesNotContain("descargarlo", Log.ToString().Substring(before));
	}

	[Fact]
	public void FirstFixSetsUpAndLaterLaunchesAskForTheLicence()
	{
		Serve();
		SpeedcamMonitor monitor = Launch(2);

		// At the first fix, three of the four cameras go into the subset.
		Assert.Equal(3, monitor.speedcamSubset.Count);
		Assert.True(monitor.MainWindow.gameObject.activeSelf);
		Assert.False(monitor.LoadingWindow.gameObject.activeSelf);
		Assert.Equal("KM/H", PlayerPrefs.GetString("DEFAULT_SPEED_UNIT", ""));
		Assert.Equal("check-off", monitor.CheckMarkBlackSpot.spriteName);
		Assert.Equal(1, PlayerPrefs.GetInt("IS_FIRST_RUN", -1));
		Assert.False(scene.popup.gameObject.activeSelf);

		// With IS_FIRST_RUN already 1 and nothing paid, the next launch shows the expired-licence
		// popup.
		monitor = Launch(2);
		Assert.Equal("LICENCE EXPIRED", scene.popup.TitleLbl.text);
		Assert.True(scene.popup.gameObject.activeSelf);
		Run(3, "cancel");
		Assert.False(scene.popup.gameObject.activeSelf);
		Assert.True(monitor.Car.activeSelf);

		Launch(2);
		// The constructor set the store to refuse, so OK ends in a refused purchase and
		// ALREADY_PAYED stays 0.
		Run(3, "ok");
		Assert.Contains("purchase speedcam_license: refused", Log.ToString());
		Assert.Equal(0, PlayerPrefs.GetInt("ALREADY_PAYED", 0));
	}

	[Fact]
	public void CategoryRowTapOpensTheEnablePopupOnlyWithoutALicence()
	{
		Serve();
		Launch(2);
		Run(3, "row");
		Assert.Equal("ENABLE WARNINGS", scene.popup.TitleLbl.text);
		Run(4, "ok");
		Assert.Contains("purchase speedcam_license: refused", Log.ToString());

		// Once the store accepts, restore writes a non-zero ALREADY_PAYED. A new launch then sets
		// the row's check mark instead of opening the popup.
		AppStore.SetPaidForTest(true);
		Run(5, "restore");
		Assert.NotEqual(0, PlayerPrefs.GetInt("ALREADY_PAYED", 0));
		SpeedcamMonitor monitor = Launch(2);
		Run(3, "row");
		Assert.False(scene.popup.gameObject.activeSelf);
		Assert.Equal("check-on", monitor.CheckMarkTrafficLight.spriteName);
	}

	[Fact]
	public void LocationTurnedOffShowsTheStopPopup()
	{
		Serve();
		// The emulator is on, yet with location disabled by the user the STOP popup still appears,
		// and forcegps brings it back after it is hidden.
		Input.location.isEnabledByUser = false;
		Launch(1);

		Assert.True(scene.popup.gameObject.activeSelf);
		Assert.Equal("STOP!!", scene.popup.TitleLbl.text);
		scene.popup.hidePopup();
		Run(2, "forcegps");
		Assert.Equal("STOP!!", scene.popup.TitleLbl.text);
		Assert.True(scene.popup.gameObject.activeSelf);
	}

	[Fact]
	public void SystemLanguagePicksTheTableLanguageElseEnglish()
	{
		Application.systemLanguage = SystemLanguage.Spanish;
		Launch(0.1f);
		Assert.Equal("Spanish", Localization.language);
		Assert.Equal("CANCELAR", Localization.Get("CANCEL_TXT", true));

		// French has no column in the table, so the choice falls back to English and the miss is
		// logged.
		Application.systemLanguage = SystemLanguage.French;
		Launch(0.1f);
		Assert.Equal("English", Localization.language);
		Assert.Contains("Idioma French no encontrado", Log.ToString());
		Assert.Equal("CANCEL", Localization.Get("CANCEL_TXT", true));
	}
}
