using System;

namespace Geolocation
{
	/// <summary>
	/// The latitude and longitude box around a point, distance away on each side, in km or in
	/// miles as GeoCalculator.inKm says.
	/// </summary>
	public class CoordinateBoundaries
	{
		public double MinLatitude { get; private set; }
		public double MaxLatitude { get; private set; }
		public double MinLongitude { get; private set; }
		public double MaxLongitude { get; private set; }

		public CoordinateBoundaries(Coordinate origin, double distance) : this(origin.Latitude, origin.Longitude, distance)
		{
		}

		public CoordinateBoundaries(double latitude, double longitude, double distance)
		{
			double latitudeDelta = distance / GeoCalculator.EarthRadius * 180 / Math.PI;
			double longitudeDelta = latitudeDelta / Math.Cos(latitude * Math.PI / 180);

			MinLatitude = latitude - latitudeDelta;
			MaxLatitude = latitude + latitudeDelta;
			MinLongitude = longitude - longitudeDelta;
			MaxLongitude = longitude + longitudeDelta;
		}
	}
}
