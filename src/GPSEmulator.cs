/*
 * Replays a parsed route as a simulated GPS feed. While the TextParser list has points, Update
 * adds up frame time and, once it passes periodInterval, raises the static OnSendGPSTick event
 * with the next point's latitude, longitude and the bearing from the point before it. The index
 * walks the list in order and wraps, so the route repeats without end.
 */
using UnityEngine;
 
public class GPSEmulator : MonoBehaviour
{
    public delegate void SendGPSTick(float latitud, float longitud, float bearing);
    /// <summary>
    /// Static, so subscribers receive ticks from every emulator instance; it is null while nobody
    /// is subscribed, hence the check before raising it.
    /// </summary>
    public static event SendGPSTick OnSendGPSTick;
	
	private bool enableGPSTick;
	private float period;
	/// <summary>
	/// Seconds between ticks, since period grows by Time.deltaTime.
	/// </summary>
	public float periodInterval = 0.8f;
	public TextParser textGPSInfoData;
	private int gpsCoordinateCounter = 1;
    // Use this for initialization
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
			// An empty list raises nothing and leaves the emulator unarmed.
			if(textGPSInfoData.GPSInfoList.Count != 0){
                if (enableGPSTick)
                {
                    if (period > periodInterval)
                    {
                        // Counter starts at 1, so the first tick heads from point 0 to point 1; a
                        // one-point list wraps it to 0. At 0 the previous index wraps to the last
                        // point, which closes the loop.
                        gpsCoordinateCounter %= textGPSInfoData.GPSInfoList.Count;
                        int previousCounter = gpsCoordinateCounter == 0 ? textGPSInfoData.GPSInfoList.Count - 1 : gpsCoordinateCounter - 1;
                        float bearing = CalculateBearing(textGPSInfoData.GPSInfoList[previousCounter].latitude,
                            textGPSInfoData.GPSInfoList[previousCounter].longitude,
                            textGPSInfoData.GPSInfoList[gpsCoordinateCounter].latitude,
                            textGPSInfoData.GPSInfoList[gpsCoordinateCounter].longitude);

                        if (OnSendGPSTick != null)
                        {
                            OnSendGPSTick(textGPSInfoData.GPSInfoList[gpsCoordinateCounter].latitude,
                            textGPSInfoData.GPSInfoList[gpsCoordinateCounter].longitude, bearing);
                        }

                        // Resetting before the add below makes the next tick count from this
                        // frame's deltaTime, so ticks land a little over periodInterval apart.
                        period = 0;
                        gpsCoordinateCounter++;
                        if (gpsCoordinateCounter > textGPSInfoData.GPSInfoList.Count - 1)
                        {
                            gpsCoordinateCounter = 0;
                        }
                    }
                    period += Time.deltaTime;
                }
                else {
                   // The first frame with data only arms the emulator, so time counting starts one
                   // frame later.
                   enableGPSTick = true;
                }
			}
    }

    /// <summary>
    /// Initial great-circle bearing in degrees, from -180 to 180, with 0 as north and positive
    /// clockwise. Example: two equator points with rising longitude give 90.
    /// </summary>
    float CalculateBearing(float oldLatitude, float oldLongitude, float latitude, float longitude)
    {
        float oldLatitudeRad = Mathf.Deg2Rad * oldLatitude;
        float latitudeRad = Mathf.Deg2Rad * latitude;
        // Sine and cosine repeat every 360 degrees, so a jump from 179 to -179 longitude still
        // reads as a short step east.
        float deltaLongitudeRad = Mathf.Deg2Rad * (longitude - oldLongitude);
        float y = Mathf.Sin(deltaLongitudeRad) * Mathf.Cos(latitudeRad);
        float x = Mathf.Cos(oldLatitudeRad) * Mathf.Sin(latitudeRad) - Mathf.Sin(oldLatitudeRad) * Mathf.Cos(latitudeRad) * Mathf.Cos(deltaLongitudeRad);
        return Mathf.Rad2Deg * Mathf.Atan2(y, x);
    }


    /// <summary>
    /// Same formula as CalculateBearing but returns radians, from -π to π; the eastward equator
    /// example gives about 1.571.
    /// </summary>
    float CalculateHeading(float oldLatitude, float oldLongitude, float latitude, float longitude)
    {
        float oldLatitudeRad = Mathf.Deg2Rad * oldLatitude;
        float latitudeRad = Mathf.Deg2Rad * latitude;
        float deltaLongitudeRad = Mathf.Deg2Rad * (longitude - oldLongitude);
        float y = Mathf.Sin(deltaLongitudeRad) * Mathf.Cos(latitudeRad);
        float x = Mathf.Cos(oldLatitudeRad) * Mathf.Sin(latitudeRad) - Mathf.Sin(oldLatitudeRad) * Mathf.Cos(latitudeRad) * Mathf.Cos(deltaLongitudeRad);
        return Mathf.Atan2(y, x);
    }
}
