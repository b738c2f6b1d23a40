using System;

namespace Geolocation
{
	/// <summary>
	/// Great-circle distances and speeds, in km and km/h, or in miles and mph when inKm is false.
	/// </summary>
	public static class GeoCalculator
	{
		public static bool inKm = true;

		internal static double EarthRadius
		{
			get { return inKm ? 6371.0 : 3958.8; }
		}

		/// <summary>Haversine distance between two points, in km or miles, not rounded.</summary>
		public static double GetDistance(double latitude1, double longitude1, double latitude2, double longitude2)
		{
			double dLatitude = (latitude2 - latitude1) * Math.PI / 180;
			double dLongitude = (longitude2 - longitude1) * Math.PI / 180;
			double a = Math.Pow(Math.Sin(dLatitude / 2), 2) +
				Math.Cos(latitude1 * Math.PI / 180) * Math.Cos(latitude2 * Math.PI / 180) * Math.Pow(Math.Sin(dLongitude / 2), 2);

			return EarthRadius * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
		}

		/// <summary>A distance in km, or in miles, to metres.</summary>
		public static double ConvertToMetres(double distance)
		{
			return distance * (inKm ? 1000 : 1609.344);
		}

		/// <summary>Metres covered in the given seconds, as km/h or mph.</summary>
		public static int GetSpeed(float metres, double seconds)
		{
			return GetSpeedFromMetresPerSecond(metres / seconds);
		}

		public static int GetSpeedFromMetresPerSecond(double metresPerSecond)
		{
			return (int)Math.Round(metresPerSecond * (inKm ? 3.6 : 3600 / 1609.344));
		}
	}
}
