/*
 * Keeps an OnlineMaps view and a "Player" marker on the latest fix from either the GPSlocation
 * event or GPSEmulator ticks, subscribed only while enabled. The first fix snaps the map there at
 * zoom 16; later fixes set toPosition, and the real feed also sets toBearing. OnGUI starts a glide
 * while the target is within 4 tiles, Update lerps map center, camera heading and marker toward
 * it, and every billboard is turned to the camera's heading each frame.
 */
using UnityEngine;

public class SetMapPosition : MonoBehaviour {

    OnlineMapsMarker marker;
    OnlineMapsMarkerBillboard[] markers;
    /// <summary>
    /// Animation time
    /// </summary>
    public float time = 3f;
    float progress;

    /// <summary>
    /// Flag is animation.
    /// </summary>
    private bool isMovement;

    /// <summary>
    /// Until set, OnGUI does nothing and the next fix snaps the map instead of gliding.
    /// </summary>
    private bool firstPosition;

    /// <summary>
    /// Positions hold longitude in x and latitude in y, the order SetPositionAndZoom and
    /// marker.position take here.
    /// </summary>
    private Vector2 fromPosition;
    private Vector2 toPosition;

    void Start() {
        marker = OnlineMaps.instance.AddMarker(new Vector2(), "Player");
    }

    private GameObject playerPointer;
    private bool playerMarkerFound = false;
    private void findMarkers()
    {
        markers = SpeedcamMonitor.Instance.Map.GetComponentsInChildren<OnlineMapsMarkerBillboard>();
        if (markers != null) {
            playerMarkerFound = true;
        }

    }
    bool addOnlineServices = false;
    void OnEnable()
    {
        BrineRix.GPSlocation.onGPSLocationReady += OnGetGPSLocation;
        GPSEmulator.OnSendGPSTick += GPSEmulator_OnSendGPSTick;
    }

    void OnDisable()
    {
        BrineRix.GPSlocation.onGPSLocationReady -= OnGetGPSLocation;
        GPSEmulator.OnSendGPSTick -= GPSEmulator_OnSendGPSTick;
    }




    /// <summary>
    /// The tick's bearing is dropped; toBearing is set only by the real feed, so with the emulator
    /// alone it stays (0,0) and Update turns the camera toward 0.
    /// </summary>
    void GPSEmulator_OnSendGPSTick(float latitud, float longitud, float bearing)
    {
        if (!firstPosition)
        {
            setFirstPositionUsingGPSEmulator(longitud, latitud);
        }
        else
        {
            toPosition = new Vector2(longitud, latitud);
        }
    }

    Vector2 fromBearing;
    float lastBearing;
    Vector2 toBearing;
	/// <summary>
	/// Smallest angle between two headings given in 0 to 360 degrees; for 10 and 350, max_clock is
	/// 340 and min_clock 20, so it returns 20.
	/// </summary>
	private float bearingDiff(float a, float b){
        float max_angle = Mathf.Max(a, b);
        float min_angle = Mathf.Min(a, b);

        float max_clock = max_angle - min_angle;
        float min_clock = (min_angle + 360) - max_angle;

        return Mathf.Min(max_clock, min_clock);
	}

    void setFirstPositionUsingGPSEmulator(float longitud, float latitud)
    {
        OnlineMaps.instance.SetPositionAndZoom(longitud, latitud, 16);
        marker.position = new Vector2(longitud, latitud);
        firstPosition = true;

    }

    /// <summary>
    /// Fixes that arrive while the map has no markers are dropped; after Start the Player marker
    /// makes the count at least 1.
    /// </summary>
    void OnGetGPSLocation(float latitud, float longitud, float altitud, float accuracy, double oldTimeStamp, double timeStamp, float speed, float bearing)
    {
        if (OnlineMaps.instance == null)
        {
            return;
        }

        if (OnlineMaps.instance.markers.Length > 0)
        {
            Vector2 newPosition = new Vector2(longitud, latitud);
            if (!firstPosition)
            {
                Debug.Log("Recibida primera coordenada: " + "Lat: " + newPosition.y + " Long: " + newPosition.x);
                 OnlineMaps.instance.SetPositionAndZoom(newPosition.x, newPosition.y, 16);
                marker.position = newPosition;
                OnlineMapsTileSetControl.instance.cameraRotation = new Vector2(0,bearing);
                firstPosition = true;
                lastBearing = bearing;
            }
            else
            {
                toPosition = newPosition;
                toBearing = new Vector2(0, bearing);

                lastBearing = bearing;

            }

            // The curtains are lifted on the first accepted fix; later calls find the panel
            // disabled and skip this.
            if (SpeedcamMonitor.Instance.PanelMapCurtains.enabled) {
                SpeedcamMonitor.Instance.PanelMapCurtains.enabled = false;
                SpeedcamMonitor.Instance.MapCurtains = false;
            }
        }
    }

    private void OnCompassChanged(float f)
    {
    }

    /// <summary>
    /// OnGUI runs at least once per frame, after Update. While the target is within 4 tiles, progress
    /// goes back to 0 every frame, so each Update lerps by only deltaTime / time. At 60 fps with
    /// time 3, that covers about 0.0056 of the remaining gap per frame, an eased glide.
    /// </summary>
    private void OnGUI() {
        if (firstPosition)
        {
            fromPosition = OnlineMaps.instance.position;
            fromBearing = OnlineMapsTileSetControl.instance.cameraRotation;

            double fX, fY, tX, tY;
            // Projecting both points to tile coordinates at the current zoom makes the 4 below a
            // distance in tiles.
            OnlineMaps.instance.projection.CoordinatesToTile(fromPosition.x, fromPosition.y, OnlineMaps.instance.zoom, out fX, out fY);
            OnlineMaps.instance.projection.CoordinatesToTile(toPosition.x, toPosition.y, OnlineMaps.instance.zoom, out tX, out tY);

            // A target 4 or more tiles away does not reset progress: a running glide continues and
            // snaps there once progress passes 1, otherwise the map stays put.
            if (OnlineMapsUtils.Magnitude(fX, fY, tX, tY) < 4)
            {
                progress = 0;
                isMovement = true;
            }
            else {
            }
        }
    }

    void Update() {
        SetAllMarkersRotation();
        

        if (!isMovement) return;

            // Reaching 1 snaps to the target and ends the movement.
            progress += Time.deltaTime / time;
            if (progress > 1)
            {
                isMovement = false;
                progress = 1;
            }

            if (OnlineMaps.instance != null)
            {
                OnlineMaps.instance.position = Vector2.Lerp(OnlineMaps.instance.position, toPosition, progress);
                // LerpAngle takes the short way round, so 350 toward 10 passes through 0 rather
                // than through 180.
                OnlineMapsTileSetControl.instance.cameraRotation.y = Mathf.LerpAngle(OnlineMapsTileSetControl.instance.cameraRotation.y, toBearing.y, progress);
                if (marker != null)
                {
                    marker.position = OnlineMaps.instance.position;
                }   
            }
    }


    /// <summary>
    /// Re-scans the map's children on every call, so billboards added later are picked up.
    /// </summary>
    private void SetAllMarkersRotation() {
        findMarkers();

        foreach (OnlineMapsMarkerBillboard m in markers)
        {
            m.rotationItselfValue = OnlineMapsTileSetControl.instance.cameraRotation.y;
        }


    }
}
