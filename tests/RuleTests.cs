/*
 * Exercises the rules under the scene directly: distance, boundary-box and speed maths in both
 * units, the encrypted camera list and its JSON, the GPS fix and failure events, and the file and
 * web requests of the communication object.
 */
using System;
using System.Collections;
using System.IO;
using BrineRix;
using Geolocation;
using UnityEngine;
using Xunit;

public class RuleTests : SceneTest
{
	[Fact]
	public void DistanceBoundariesAndSpeedInKmAndInMiles()
	{
		// inKm is static and read by every GeoCalculator call, so each block sets it and the end
		// puts it back to km for the other tests.
		GeoCalculator.inKm = true;
		// One degree of latitude is 111.195 km, the same 111195 m per degree that Drive uses.
		Assert.Equal(111.195, GeoCalculator.GetDistance(40, -3, 41, -3), 3);
		Assert.Equal(2000, GeoCalculator.ConvertToMetres(2));
		CoordinateBoundaries box = new CoordinateBoundaries(new Coordinate { Latitude = 40.5, Longitude = -3.6 }, 2);
		// The box edges lie 2 km, the given radius, from its centre along each axis.
		Assert.Equal(2, GeoCalculator.GetDistance(40.5, -3.6, box.MaxLatitude, -3.6), 6);
		Assert.Equal(2, GeoCalculator.GetDistance(40.5, -3.6, 40.5, box.MinLongitude), 3);
		// 25 m in 0.9 s is 27.78 m/s, which is 100 km/h; in miles the same pair gives 62.
		Assert.Equal(100, GeoCalculator.GetSpeed(25, 0.9));
		Assert.Equal(36, GeoCalculator.GetSpeedFromMetresPerSecond(10));

		GeoCalculator.inKm = false;
		// 69.094 is 111.195 km divided by 1.609344.
		Assert.Equal(69.094, GeoCalculator.GetDistance(40, -3, 41, -3), 3);
		Assert.Equal(1609.344, GeoCalculator.ConvertToMetres(1), 6);
		box = new CoordinateBoundaries(40.5, -3.6, 2);
		Assert.Equal(2, GeoCalculator.GetDistance(40.5, -3.6, box.MinLatitude, -3.6), 6);
		Assert.Equal(62, GeoCalculator.GetSpeed(25, 0.9));
		GeoCalculator.inKm = true;
	}

	[Fact]
	public void ServerDataReadsTheDecryptedListAndWritesJson()
	{
		string json = File.ReadAllText(Path.Combine(Bin, "cameras.json"));
		string decrypted = crypt.DecryptRJ256(crypt.EncryptRJ256(json));
		// The round trip leaves a trailing NUL, and GetDataFromJSON is given the text with the NUL
		// still in it.
		Assert.EndsWith("\0", decrypted);

		var cameras = ServerData.GetDataFromJSON(decrypted);
		Assert.Equal(4, cameras.Count);
		Assert.Equal("Semaforo 50", cameras[0].velocidad);
		Assert.Equal("{\"licensed\":\"user free\"}", ServerData.GetJSONFromData("licensed", "user free"));
	}

	[Fact]
	public void GpsRaisesEachNewFixInMillisecondsAndFailsWhenOff()
	{
		GPSlocation gps = Scene.Child<GPSlocation>("GPS");
		double[] stamps = null;
		int failures = 0;
		// The handler keeps only the old and new timestamps and the speed.
		GPSlocation.GPSLocationReady onFix = (lat, lon, alt, acc, old, now, speed, bearing) => stamps = new[] { old, now, speed };
		Action onFail = () => failures++;
		GPSlocation.onGPSLocationReady += onFix;
		GPSlocation.onGPSLocationFail += onFail;
		try
		{
			gps.GPSLocateUser();
			Input.location.lastData.timestamp = 12;
			Player.Frame();
			Input.location.lastData.timestamp = 13.5;
			Player.Frame();
			// Fix timestamps in seconds come out in milliseconds, so 12 s and 13.5 s become 12000
			// and 13500.
			Assert.Equal(new[] { 12000, 13500, -100d }, stamps);
			stamps = null;
			// A frame with an unchanged timestamp raises no fix.
			Player.Frame();
			Assert.Null(stamps);

			Input.location.status = LocationServiceStatus.Failed;
			Player.Frame();
			Input.location.isEnabledByUser = false;
			gps.GPSLocateUser();
			// One failure comes from the Failed status on a frame, and the other from locating
			// while location is disabled.
			Assert.Equal(2, failures);
		}
		finally
		{
			// The events are static, so the handlers are removed even when an assertion throws.
			GPSlocation.onGPSLocationReady -= onFix;
			GPSlocation.onGPSLocationFail -= onFail;
		}
	}

	[Fact]
	public void ComSystemLoadsFilesAndReportsFailedRequests()
	{
		COMSystem com = Scene.Child<COMSystem>("COM");
		string path = Path.Combine(Bin, "route.txt"), loaded = null;
		bool failed = false;
		com.StartCoroutine(com.LoadTXTFile(path, text => loaded = text));
		// The host maps to the unserved loopback port, so the failure callback fires. One frame is
		// enough for both requests to finish.
		com.URLRequestBinary("https://www.radar-service.example/images/data.zip", "data", "{}", bytes => { }, () => failed = true);
		Player.Frame();

		Assert.Equal(File.ReadAllText(path), loaded);
		Assert.True(failed);
	}
}
