// Stand-in for the Online Maps renderer: it keeps the map's centre, zoom, type, traffic flag and
// markers (each billboard marker a child of the map), and does real Web-Mercator tile maths.
// Nothing is drawn.
using System;
using System.Linq;
using UnityEngine;

public class OnlineMaps : MonoBehaviour
{
	public static OnlineMaps instance;
	public OnlineMapsMarker[] markers = new OnlineMapsMarker[0];
	public Vector2 position;
	public int zoom = 3;
	public string mapType;
	public bool traffic;
	public readonly OnlineMapsProjection projection = new OnlineMapsProjection();

	void Awake() { instance = this; }

	public OnlineMapsMarker AddMarker(Vector2 markerPosition, string label) { return AddMarker(markerPosition, null, label); }

	public OnlineMapsMarker AddMarker(Vector2 markerPosition, Texture2D texture, string label)
	{
		GameObject billboard = new GameObject(label);
		billboard.transform.parent = transform;
		OnlineMapsMarker marker = new OnlineMapsMarker { position = markerPosition, texture = texture, label = label, billboard = billboard.AddComponent<OnlineMapsMarkerBillboard>() };
		markers = markers.Concat(new[] { marker }).ToArray();
		return marker;
	}

	/// <summary>
	/// The dispose flag is ignored: the marker just leaves the array, and its billboard is detached
	/// from the map, not destroyed.
	/// </summary>
	public void RemoveMarker(OnlineMapsMarker marker, bool dispose)
	{
		markers = markers.Where(m => m != marker).ToArray();
		marker.billboard.transform.parent = null;
	}

	public void SetPositionAndZoom(float longitude, float latitude, int newZoom)
	{
		position = new Vector2(longitude, latitude);
		zoom = newZoom;
	}
}

public class OnlineMapsMarker
{
	public Vector2 position;
	public Texture2D texture;
	public string label;
	public float scale = 1;
	internal OnlineMapsMarkerBillboard billboard;
}

public class OnlineMapsMarkerBillboard : MonoBehaviour { public float rotationItselfValue; }

public class OnlineMapsTileSetControl : MonoBehaviour
{
	public static OnlineMapsTileSetControl instance;
	public Vector2 cameraRotation;
	void Awake() { instance = this; }
}

public class OnlineMapsProjection
{
	/// <summary>Web Mercator: longitude and latitude to tile coordinates at the zoom.</summary>
	public void CoordinatesToTile(double longitude, double latitude, int zoom, out double tx, out double ty)
	{
		double tiles = 1 << zoom;
		double sin = Math.Sin(latitude * Math.PI / 180);
		tx = (longitude + 180) / 360 * tiles;
		ty = (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * tiles;
	}
}

public static class OnlineMapsUtils
{
	public static double Magnitude(double x1, double y1, double x2, double y2)
	{
		return Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
	}
}
