/*
 * Polls the device location service every frame while locating, and raises a static ready event
 * with millisecond times each time the fix timestamp changes. It raises a static fail event
 * instead when the user has location turned off or the service reports Failed. GPSLocateUser
 * starts the polling and StopGPS ends it. The events are static, so every instance shares the same
 * handlers.
 */
using System;
using UnityEngine;

namespace BrineRix
{
	/// <summary>
	/// Follows the device's location service and raises an event for each new fix. Timestamps
	/// are in milliseconds. Unity's LocationInfo has no speed, so speed is -100 ("none").
	/// </summary>
	public class GPSlocation : MonoBehaviour
	{
		public delegate void GPSLocationReady(float latitud, float longitud, float altitud, float accuracy, double oldTimeStamp, double timeStamp, float speed, float bearing);

		public static event GPSLocationReady onGPSLocationReady;
		public static event Action onGPSLocationFail;
		public static event Action onInfoGPSShown;

		private bool locating = false;
		/// <summary>
		/// Starts at 0, so the first fix reports an oldTimeStamp of 0, and a fix stamped exactly 0
		/// is never reported.
		/// </summary>
		private double lastTimeStamp = 0;

		void Start()
		{
			if (onInfoGPSShown != null)
				onInfoGPSShown();
		}

		public void GPSLocateUser()
		{
			if (!Input.location.isEnabledByUser)
			{
				Debug.Log("GPS desactivado por el usuario");
				Fail();
				return;
			}

			Input.compass.enabled = true;
			Input.location.Start();
			locating = true;
		}

		public void StopGPS()
		{
			Input.location.Stop();
			locating = false;
		}

		void Update()
		{
			if (!locating)
				return;

			if (Input.location.status == LocationServiceStatus.Failed)
			{
				Debug.Log("Fallo del servicio de GPS");
				locating = false;
				Fail();
			}
			else if (Input.location.status == LocationServiceStatus.Running && Input.location.lastData.timestamp != lastTimeStamp)
			{
				LocationInfo info = Input.location.lastData;
				double oldTimeStamp = lastTimeStamp;
				lastTimeStamp = info.timestamp;

				// Times are multiplied by 1000: a fix at 12.5 s that follows one at 12.0 s reports
				// 12000 and 12500.
				if (onGPSLocationReady != null)
					onGPSLocationReady(info.latitude, info.longitude, info.altitude, info.horizontalAccuracy, oldTimeStamp * 1000, info.timestamp * 1000, -100f, Input.compass.trueHeading);
			}
		}

		void Fail()
		{
			if (onGPSLocationFail != null)
				onGPSLocationFail();
		}
	}
}
