/*
 * Runs a speed-camera display. It loads an encrypted list of cameras from local storage,
 * downloading and unzipping it first when it is missing, then waits for GPS fixes. On each fix it
 * updates the shown speed and checks nearby cameras for two distance warnings. Startup goes Awake,
 * then Update once the GPS info flag is set, then InitializeSpeedcamInfoSystem, OnTXTFileLoaded
 * and StartGPSSystem; the first fix after the list loads builds a local subset and sets up the UI
 * and license state. Later fixes go through CalculateSpeed and GetRadarsClose, which share
 * lastLat/lastLong, the camera lists and the warning flags; the remaining methods toggle map,
 * night, traffic and options views, speed units, license checks and an ad banner.
 */
using UnityEngine;
using System.Collections;
using BrineRix;
using System.Collections.Generic;
using Geolocation;
using System;
using System.Text;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.IO;
using System.Globalization;
using GoogleMobileAds.Api;

public class SpeedcamMonitor : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake only; any later instance leaves it unchanged, so Instance keeps
	/// pointing at the first monitor.
	/// </summary>
	private static SpeedcamMonitor _instance = null;

	public static SpeedcamMonitor Instance
	{
			get {
				return _instance;
			}
	}

	#region PUBLICS
	public UILabel DirectionLb;
	public UILabel DistanceToRadarLbl;
	public UILabel SpeedcamLimitKMLbl;
	public UILabel SpeedcamLimitMilesLbl;
	public UILabel CurrentSpeedLbl;
	public UILabel CurrentSpeedSuffixLbl;
	public UILabel SpeedcamDescriptionLbl;
	public UILabel ClockLbl;
	public UILabel AppNameLbl;
	public UILabel AppNameLbl2;
	public UISprite ClockSprite;

	public UILabel MapDistanceToRadarLbl;
	public UILabel MapSpeedcamLimitKMLbl;
	public UILabel MapSpeedcamLimitMilesLbl;
	public UILabel MapCurrentSpeedLbl;
	public UILabel MapCurrentSpeedSuffixLbl;
	public UILabel MapSpeedcamDescriptionLbl;
    public UIButton ControlKMH;
    public UIButton ControlMPH;
	public UISprite Checkmark_KMH;
	public UISprite Checkmark_MPH;
	public UILabel Label_KMH;
	public UILabel Label_MPH;
	public UIPanel PanelMapCurtains;
    public UILabel UpdateDateLbl;
    public UISprite MenuButton;
    public UISprite CheckMarkSpeedcams;
    public UISprite CheckMarkMobileSpeedcams;
    public UISprite CheckMarkTrafficLight;
    public UISprite CheckMarkSectionSpeedcams;
    public UISprite CheckMarkBlackSpot;
    public UISprite CheckMarkDangerZones;
    public UISprite CheckMarkCamouflageCars;
    public UIPanel MainWindow;
    public UIPanel OptionsWindow;
    public UIPanel Clock;
    public UIPanel BasicInfoAlert;
    public UIPanel CurrentSpeed;
    public UIPanel SpeedcamLimitKm;
    public UIPanel SpeedcamLimitMiles;
    public UIPanel MapBasicInfoAlert;
    public UIPanel MapCurrentSpeed;
	public UIPanel MapSpeedcamLimitKm;
    public UIPanel MapSpeedcamLimitMiles;
    public UIPanel LoadingWindow;
    public UIWidget TopBar;
	public UITexture Background;
	public UITexture BackgroundTopBar;
    /// <summary>
    /// When true, SwitchToMapMode enables PanelMapCurtains each time map mode is turned on.
    /// </summary>
    public bool MapCurtains = true;
	/// <summary>
	/// Index 0 is the day background and index 1 the night background, as chosen in
	/// setMapDayLightMode.
	/// </summary>
	public Texture2D[] backgroundTextures = new Texture2D[2];
	public GameObject MapGPSLocation;
	public Camera CameraCar;
	public Camera CameraNGUI;
	public GameObject MapUIWindow;
	public GameObject MapModeButton;
	public GameObject NightModeButton;
	public GameObject TrafficModeButton;
	public GameObject Map;
	public GameObject HeadLights;
	public GameObject StopLights;
	public UILabel MapModeButtonLabel;
	public UISprite MapModeSprite;
	public UILabel NightModeButtonLabel;
	public UISprite NightModeSprite;
	public UILabel TrafficModeButtonLabel;
	public UISprite MapLimitBackgroundKM;
	public UISprite MapLimitBackgroundMPH;
	public UISprite MapCurrentSpeedBackground;
	public UISprite MapDistanceToRadarBackground;
	/// <summary>
	/// Toggled by SwitchToMapMode; it decides whether markers are added to the map and which set of
	/// labels SetSpeedcamInfoOnScreen fills.
	/// </summary>
	[HideInInspector] public bool MapMode = false;
	[HideInInspector] public bool NightMode = false;
	bool TrafficMode = false;

	public PopupController popupController;
	public Light BrakeLeft;
	public Light BrakeRight;
	public GameObject Car;
	public UITweener[] tweens;
    public UISprite Siren;
    public UISprite MapSiren;
	public UITexture MapTexture;

    
    /// <summary>
    /// Both constants serve as the value saved under defaultSpeedUnits and as the suffix text on
    /// the speed labels.
    /// </summary>
    private const string kmh = "KM/H";
    private const string mph = "MPH";

    
    /// <summary>
    /// PlayerPrefs keys: the first-run flag is -1 until the first initialised GPS fix, and the unit
    /// key holds kmh or mph.
    /// </summary>
    private const string isFirstRun = "IS_FIRST_RUN";
    private const string defaultSpeedUnits = "DEFAULT_SPEED_UNIT";
	

	public AudioSource sirena;
	
    #endregion

    #region PRIVATES
    /// <summary>
    /// Selects km/h or mph; it is copied into GeoCalculator.inKm before each subset or proximity
    /// search, and it picks the warning distances.
    /// </summary>
    [HideInInspector]
    public bool inKM = true;
	/// <summary>
	/// Cleared by the first GPS fix that arrives after the dataset has loaded, so the setup branch
	/// in ShowGPSLocation runs once.
	/// </summary>
	private bool initializing = true;
	
	[HideInInspector]
	public bool speedcamDataSetLoaded = false;
	/// <summary>
	/// Start at 99999 and are overwritten by each processed fix; CalculateSpeed measures from these
	/// to the new fix.
	/// </summary>
	public double lastLat = 99999;
	public double lastLong = 99999;
	[HideInInspector]
	public double _lastTimeStamp = 0;
	/// <summary>
	/// Set by the onInfoGPSShown event; Update waits for it before starting the data load.
	/// </summary>
	public bool infoGPSAlreadyShown = false;
	/// <summary>
	/// Lets Update start InitializeSpeedcamInfoSystem only once.
	/// </summary>
	private bool initDownloadData = true;
	
	private string radarInfoPath;
	private string Direction;
	private double distanceToRadar;
	/// <summary>
	/// Distance to the nearest camera at the previous fix; a warning is only considered when the
	/// new distance is smaller, that is, when approaching.
	/// </summary>
	private double lastDistanceToRadar;
    /// <summary>
    /// warn1 marks that the far warning has been shown and warn2 the near one; warn2 can only be
    /// set once warn1 is set.
    /// </summary>
    private bool warn1 = false;
    private bool warn2 = false;


    private int _lastSpeed = 0;
    private int _currentSpeed = 0;
	private bool _isCarTweened = false;
	private bool _alreadyPlayedTween1 = false;
	private bool _alreadyPlayedTween2 = false;

	private bool _isShowingSpeed = false;
    private bool processingKeyPress = false;
    private bool OptionsMenuWindow = false;
    /// <summary>
    /// Count the fixes that fell inside each warning band; a warning shows once its counter exceeds
    /// 3, and CleanRadarDetected resets both.
    /// </summary>
    private int radarDetectedCounterTimesWarn1 = 0;
    private int radarDetectedCounterTimesWarn2 = 0;

    #region ADS

    /// <summary>
    /// Becomes true only inside RequestBanner, after the status request has answered "1".
    /// </summary>
    private bool showingAdBanner = false;

    /// <summary>
    /// The 36 characters getRandomString picks from.
    /// </summary>
    private const string glyphs = "abcdefghijklmnopqrstuvwxyz0123456789";

    /// <summary>
    /// The random suffix from getRandomString is appended to this, so each status request has a
    /// different URL.
    /// </summary>
    string url = "https://www.radar-service.example/getAppStatus.php?f=ads&rnd=";

    #endregion


    #endregion

    #region LISTS
    /// <summary>
    /// Cameras inside the boundary around the first initialised fix; GetRadarsClose scans only this
    /// list.
    /// </summary>
    public List<DataServerExchange> speedcamSubset = new List<DataServerExchange>();
	/// <summary>
	/// The whole parsed list, replaced on each load of data.txt.
	/// </summary>
	public List<DataServerExchange> speedcamFullSet = new List<DataServerExchange>();
	/// <summary>
	/// Rebuilt on every fix with the cameras in the small boundary and their distance in metres.
	/// </summary>
	public List<DataServerExchangeWithDistance> speedcamsClose = new List<DataServerExchangeWithDistance>();
	#endregion
    
    #region OBJECTS
    /// <summary>
    /// The nearest entry from the latest GetRadarsClose; EvalIfWarnRequired reads it.
    /// </summary>
    DataServerExchangeWithDistance speedcamFound;    
	#endregion

    #region BANNERS

    BannerView bannerView;    
    AdRequest request;

    #endregion 

    /// <summary>
    /// Subscribes to the GPS events; OnDisable removes the same three handlers, so a disabled
    /// monitor gets no fixes.
    /// </summary>
    void OnEnable()
	{
		GPSlocation.onGPSLocationReady += ShowGPSLocation;
		GPSlocation.onGPSLocationFail += FailGPSLocation;
		GPSlocation.onInfoGPSShown += InfoGPSAlreadyShown;
    }

	
	void OnDisable()
	{
		GPSlocation.onGPSLocationReady -= ShowGPSLocation;
		GPSlocation.onGPSLocationFail -= FailGPSLocation;
		GPSlocation.onInfoGPSShown -= InfoGPSAlreadyShown;
	}
	
	/// <summary>
	/// The sleep timeout keeps the screen on while driving, and the tweens on Car are collected
	/// once here.
	/// </summary>
	void Awake()
	{
        if (_instance == null)
		{
			_instance = this;
		}

		// Folder under persistent storage where data.zip is saved and unzipped and where data.txt
		// is read.
		radarInfoPath = Application.persistentDataPath + "/Documents/";

        tweens = Car.GetComponents<UITweener>();

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        lastDistanceToRadar = 0d;
		
		SetLanguageSettings();

	}

	
	/// <summary>
	/// Starts the data load on the first frame after the GPS info flag is set; initDownloadData
	/// makes this happen once.
	/// </summary>
	private void Update()
	{
		if (infoGPSAlreadyShown && initDownloadData)
		{
			initDownloadData = false;
			this.InitializeSpeedcamInfoSystem();
		}
    }
	
	void InfoGPSAlreadyShown()
	{
		Debug.Log("Entro en infoGPSAlreadyShown");
		infoGPSAlreadyShown = true;
    }
	
	private void LaunchForEditor()
	{
    }
	
	private void StartGPSSystem()
	{
		Debug.Log("Inicializando GPS System");
        SystemCore.Instance.GPSSystem.GPSLocateUser();
    }
	
	/// <summary>
	/// Two roles. The first fix after the dataset loads only initialises: it stores the position,
	/// builds the subset around it, enables purchases, shows the UI, sets license check marks and
	/// units, and from the second run on checks the license. That fix does not compute speed. Every
	/// other fix, including those before the data loads, updates speed and nearby cameras, then
	/// stores the position for the next distance.
	/// </summary>
	private void ShowGPSLocation(float latitud, float longitud, float altitud, float accuracy, double oldTimeStamp, double timeStamp, float speed, float bearing)
	{
		if (speedcamDataSetLoaded && initializing)
        {
			lastLat = latitud;
			lastLong = longitud;

			initializing = false;

			Coordinate origin = new Coordinate();
			origin.Latitude = lastLat;
			origin.Longitude = lastLong;

			initRadarSubset(origin);

            this.GetComponent<Purchaser>().enabled = true;

			SetBasicUIVisible(true);

			SetTrialCheckMarksBasedOnLicense();

			EvalDefaultSpeedUnits();
			
			// On the very first run the flag is written and the license check is skipped; later
			// runs call EvalPurchasedLicense, which may show the expired popup.
			if (PlayerPrefs.GetInt(isFirstRun, -1) == -1)
			{
				PlayerPrefs.SetInt(isFirstRun, 1);
			}
			else
			{
				EvalPurchasedLicense();
			}
			
		}
		else
		{
			// Timestamps are divided by 1000 to give seconds, e.g. 12000 and 13500 give 1.5.
			double elapsedTime = (timeStamp / 1000) - (oldTimeStamp / 1000);

			this.CalculateSpeed(latitud, longitud, elapsedTime, speed);
			this.GetRadarsClose(latitud, longitud, elapsedTime);

			lastLat = latitud;
			lastLong = longitud;
		}
		
	}

    /// <summary>
    /// Reads the saved unit; an empty value saves and uses km/h, the exact kmh string uses km/h,
    /// and any other value means mph. The speed suffix labels are then refreshed.
    /// </summary>
    private void EvalDefaultSpeedUnits()
    {
		string value = PlayerPrefs.GetString(defaultSpeedUnits, string.Empty);

		Debug.Log("Valor inicial: " + value);

		if (value == string.Empty)
		{
           SavePlayerPrefs(defaultSpeedUnits, kmh);
           inKM = true;
        }
		else if(value == kmh)
        {
           inKM = true;
        }
		else
        {
           inKM = false;
        }

		SetSpeedUnitLabelsInMode();
    }

    private void SavePlayerPrefs(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();

        Debug.Log("Valor: "+ key + " ajustado a: " + value);
    }

    /// <summary>
    /// The "/" in the format is replaced by the current culture's date separator; the result is the
    /// text shown by UpdateDateLbl.
    /// </summary>
    private string GetCurrentDateTime()
    {
        string dateFormat = "M/d/yyyy";

        return DateTime.Now.ToString(dateFormat);
    }
	
	private void FailGPSLocation()
	{
		ShowPopupInfoGPS();
    }
    /// <summary>
    /// The -100 default marks that the caller passed no device speed. Speed is derived from the
    /// travelled metres and elapsed time only when elapsedTime is non-zero and speed is -100;
    /// otherwise the given metres-per-second value is converted. Any result of zero or less is
    /// shown as 0.
    /// </summary>
    void CalculateSpeed(float latitud, float longitud, double elapsedTime, float speed = -100f)
	{	
		double metres = GeoCalculator.ConvertToMetres(GeoCalculator.GetDistance(lastLat, lastLong, latitud, longitud));

        if (elapsedTime != 0 && speed == -100)
		{
			_currentSpeed = GeoCalculator.GetSpeed((float)metres, elapsedTime);
		}
		else
		{
			_currentSpeed = GeoCalculator.GetSpeedFromMetresPerSecond(speed);
		}
        
		if (_currentSpeed > 0)
		{
            SetVisualSpeed(_lastSpeed, _currentSpeed, elapsedTime);
		}
		else
		{
			_currentSpeed = 0;
			SetVisualSpeed(_lastSpeed, _currentSpeed, elapsedTime);
        }

	}

	/// <summary>
	/// The time argument is replaced by 0.25, so rate is 4 and the loop lasts about a quarter
	/// second. t is elapsedTime / 0.25, and Mathf.Lerp clamps t to 1, so from elapsedTime 0.25
	/// onward the label shows currentSpeed. For example, from 40 to 60, at elapsedTime 0.125 the
	/// label reads 50.
	/// </summary>
	IEnumerator SetSpeed(int oldSpeed, int currentSpeed, double time)
	{
		time = 0.25;

		float elapsedTime = 0;

		float rate = 1.0f / (float)time;

		while (elapsedTime < 1)
		{
			CurrentSpeedLbl.text = Mathf.Lerp(oldSpeed, currentSpeed, (elapsedTime / (float)time)).ToString("0");
			MapCurrentSpeedLbl.text = CurrentSpeedLbl.text;

            elapsedTime += Time.deltaTime * rate;

            yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// _lastSpeed is updated right after the coroutine starts; the coroutine has already received
	/// the old value as its argument, so the next fix animates from this fix's speed.
	/// </summary>
	void SetVisualSpeed(int oldSpeed, int newSpeed, double elapsedTime)
	{
		StartCoroutine(SetSpeed(oldSpeed, newSpeed, elapsedTime));
		_lastSpeed = _currentSpeed;
		
		_isShowingSpeed = false;
	}
	
	/// <summary>
	/// Animates the distance labels from the previous to the new distance over the seconds between
	/// fixes. With time 1.5, from 900 to 850, the label reads 875 at 0.75 s. If time is 0 or less
	/// the loop never runs and the labels keep their last text.
	/// </summary>
	IEnumerator SetDistanceToRadar(int lastDistance, int currentDistance, double time)
	{
		
		float elapsedTime = 0;

		while (elapsedTime < time)
		{
			string metres = Mathf.RoundToInt(Mathf.Lerp(lastDistance, currentDistance, (elapsedTime / (float)time))).ToString();

			DistanceToRadarLbl.text = metres;
			MapDistanceToRadarLbl.text = metres;

            elapsedTime += Time.deltaTime;

			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Compares absolute latitudes and absolute longitudes, so points mirrored across the equator
	/// or the prime meridian give a difference of 0.
	/// </summary>
	bool isEqual(float latitudeA, float latitudeB, float longitudeA, float longitudeB)
	{
		float latdiff = Math.Abs(latitudeA) - Math.Abs(latitudeB);
		latdiff = Math.Abs(latdiff);
		Debug.Log("LatDiff : " + latdiff);

		float longdiff = Math.Abs(longitudeA) - Math.Abs(longitudeB);
		longdiff = Math.Abs(longdiff);
		Debug.Log("LongDiff : " + longdiff);


		if (latdiff < 0.00000000000000015f && longdiff < 0.00000000000000015f)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	void initRadarSubset(Coordinate origin)
	{
		Debug.Log("Calculando SubSet de Radares");
		GeoCalculator.inKm = inKM;

		CoordinateBoundaries boundaries = new CoordinateBoundaries(origin, 600);

		double minlat = boundaries.MinLatitude;
		double maxlat = boundaries.MaxLatitude;
		double minlong = boundaries.MinLongitude;
		double maxlong = boundaries.MaxLongitude;

		speedcamSubset.Clear();

		if (OnlineMaps.instance != null)
        {
			// Marker 0 is kept, and markers from the last down to index 1 are removed.
			if (OnlineMaps.instance.markers.Length > 1)
            {
				for (int i = OnlineMaps.instance.markers.Length - 1; i >= 1; i--)
                {
					OnlineMaps.instance.RemoveMarker(OnlineMaps.instance.markers[i], false);
				}
					
        	}		
		}
		
		foreach (var speedcam in speedcamFullSet)
		{
			double _latitud = Convert.ToDouble(speedcam.latitud, CultureInfo.InvariantCulture);
			double _longitud = Convert.ToDouble(speedcam.longitud, CultureInfo.InvariantCulture);

			if (_latitud >= minlat && _latitud <= maxlat && _longitud >= minlong && _longitud <= maxlong)
			{
				speedcamSubset.Add(speedcam);

				if (MapMode && OnlineMaps.instance != null)
                {
					string spriteName = GetSpriteNameFromSpeedcamData(speedcam.velocidad);

					Debug.Log("Añadiendo Marcador con nombre: " + spriteName);

					Texture2D texture = Resources.Load(spriteName) as Texture2D;

					OnlineMaps.instance.AddMarker(new Vector2((float)_longitud, (float)_latitud), texture, "radar_" + GetSpeedFromRadarType(speedcam.velocidad));
                }		
			}
		}
	}

	/// <summary>
	/// A type containing "Semaforo" gets the "Redlight_" prefix and any other gets "Camera_"; the
	/// speed digits follow. For example, "Type 80" gives "Camera_80". The result is used as a
	/// Resources path for the marker texture.
	/// </summary>
	private string GetSpriteNameFromSpeedcamData(string type)
    {
		string speedcamType = string.Empty;
		if (type.Contains("Semaforo"))
        {
			speedcamType =  "Redlight_";
        }
		else
        {
			speedcamType =  "Camera_";
		}

		return speedcamType + this.GetSpeedFromRadarType(type);
    }

	/// <summary>
	/// Strips every non-digit character. "Type 80" gives "80", and "120/80" gives "12080" because
	/// separate digit groups are joined.
	/// </summary>
	private string GetSpeedFromRadarType(string type)
    {
		return Regex.Replace(type, "[^0-9]", "");
	}

	/// <summary>
	/// Keeps the subset cameras inside a boundary of size 2 around the fix and stores each one with
	/// its distance in metres. In map mode it adds a marker for any camera whose label is not on
	/// the map yet. The label is the MD5 of the latitude and longitude strings joined, so the same
	/// camera always gets the same label. Then it picks the nearest camera and either evaluates
	/// warnings or clears them.
	/// </summary>
	void GetRadarsClose(float latitud, float longitud, double elapsedTime)
	{
		GeoCalculator.inKm = inKM;

		CoordinateBoundaries boundaries = new CoordinateBoundaries(latitud, longitud, 2);

		double minlat = boundaries.MinLatitude;
		double maxlat = boundaries.MaxLatitude;
		double minlong = boundaries.MinLongitude;
		double maxlong = boundaries.MaxLongitude;

		speedcamsClose.Clear();
		
		foreach (var speedcam in speedcamSubset)
		{
			double _latitud = Convert.ToDouble(speedcam.latitud, CultureInfo.InvariantCulture);
			double _longitud = Convert.ToDouble(speedcam.longitud, CultureInfo.InvariantCulture);

			if (_latitud >= minlat && _latitud <= maxlat && _longitud >= minlong && _longitud <= maxlong)
			{
				DataServerExchangeWithDistance newDataServerExchange = new DataServerExchangeWithDistance();
				newDataServerExchange.latitud = _latitud;
				newDataServerExchange.longitud = _longitud;
				newDataServerExchange.velocidad = speedcam.velocidad;
				newDataServerExchange.descripcion = speedcam.descripcion;
				newDataServerExchange.distancia = GeoCalculator.ConvertToMetres(GeoCalculator.GetDistance(latitud, longitud, _latitud, _longitud));

				speedcamsClose.Add(newDataServerExchange);
				string markerLabel = Md5Sum(speedcam.latitud + speedcam.longitud);

                if (MapMode && !CheckIfRadarIsAlreadyAddedAsMarker(markerLabel) && OnlineMaps.instance != null)
                {
					string spriteName = GetSpriteNameFromSpeedcamData(speedcam.velocidad);

					Texture2D texture = Resources.Load(spriteName) as Texture2D;
					OnlineMapsMarker newMarker = OnlineMaps.instance.AddMarker(new Vector2((float)_longitud, (float)_latitud), texture, markerLabel);

					newMarker.scale = 1.5f;
				}
			}
		}

		int nearestIndex = -1;
		// Starting at 10000 means a camera 10000 or more metres away is never chosen; if none is
		// closer, nearestIndex stays -1 and the warnings are cleared.
		double nearestDistance = 10000;
		if (speedcamsClose.Count > 0)
		{
            for (int z = 0; z < speedcamsClose.Count; z++)
            {
				if (speedcamsClose[z].distancia < nearestDistance)
                {
					nearestDistance = speedcamsClose[z].distancia;
					nearestIndex = z;
				}
            }
		}

		if (nearestIndex != -1)
        {
			speedcamFound = speedcamsClose[nearestIndex];
			EvalIfWarnRequired(elapsedTime);
		}
        else
        {
			CleanRadarDetected();
		}
	}

	/// <summary>
	/// Linear scan over all markers, stopping at the first label match; it reads
	/// OnlineMaps.instance without a null check, so callers test that first.
	/// </summary>
	bool CheckIfRadarIsAlreadyAddedAsMarker(string radarCode)
    {
		bool IsAlreadyAddedAsMarker = false;
		foreach (var marker in OnlineMaps.instance.markers)
        {
            if (marker.label == radarCode)
            {
				IsAlreadyAddedAsMarker = true;
				break;
			}
        }
		return IsAlreadyAddedAsMarker;
    }

	/// <summary>
	/// Resets both warnings and counters, hides the camera info, and removes every map marker
	/// except index 0, going from the end so removal does not shift the indices still to visit.
	/// </summary>
	void CleanRadarDetected()
    {
		warn1 = false;
        warn2 = false;
		
		radarDetectedCounterTimesWarn1 = 0;
		radarDetectedCounterTimesWarn2 = 0;
		
		UnsetSpeedcamInfoOnScreen();
		
		if (OnlineMaps.instance != null)
        {
			if (OnlineMaps.instance.markers.Length > 1)
            {
				for (int i = OnlineMaps.instance.markers.Length - 1; i >= 1; i--)
                {
					OnlineMaps.instance.RemoveMarker(OnlineMaps.instance.markers[i], false);
					}
				}
		}
	}

	/// <summary>
	/// Returns the 16-byte MD5 of the UTF-8 text as lowercase hex. Each byte is padded to two
	/// digits, so 0x0a gives "0a"; the result is already 32 characters long before the final
	/// PadLeft.
	/// </summary>
	public string Md5Sum(string strToHash)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(strToHash);

		// hash bytes
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);

		// Convert the hash bytes to a string (base 16)
		string hashString = "";

		for (int i = 0; i < hashBytes.Length; i++)
		{
			hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}

		return hashString.PadLeft(32, '0');
	}

	/// <summary>
	/// Picks the two band limits for the unit in use. Only when the camera got closer than at the
	/// previous fix does it count and animate; otherwise everything is cleared. In km/h, with the
	/// distance going from 900 to 850, 850 lies in the 300–1000 band, so counter 1 rises. On the
	/// fourth such fix the far warning shows. The near band, 0–300, shows its warning only after
	/// warn1 and four fixes of its own. lastDistanceToRadar starts at 0, so the first nearest
	/// camera always clears.
	/// </summary>
	void EvalIfWarnRequired(double elapsedTime)
	{
		double warn1DistanceFactorKm = 1000;
		double warn2DistanceFactorKm = 300;

		double warn1DistanceFactorMiles = 3280;
		double warn2DistanceFactorMiles = 1386;

		double warn1DistanceFactor;
		double warn2DistanceFactor;

		if (inKM)
        {
			warn1DistanceFactor = warn1DistanceFactorKm;
			warn2DistanceFactor = warn2DistanceFactorKm;
		}
		else
        {
			warn1DistanceFactor = warn1DistanceFactorMiles;
			warn2DistanceFactor = warn2DistanceFactorMiles;
        }

        if (lastDistanceToRadar > speedcamFound.distancia)
        {
            if (speedcamFound.distancia >= warn2DistanceFactor && speedcamFound.distancia <= warn1DistanceFactor)
            {
				radarDetectedCounterTimesWarn1 = radarDetectedCounterTimesWarn1 + 1;
				
				StartCoroutine(SetDistanceToRadar(Mathf.RoundToInt((float)lastDistanceToRadar), Mathf.RoundToInt((float)speedcamFound.distancia), elapsedTime));

                if (!warn1 && radarDetectedCounterTimesWarn1 > 3)
                {
					SetSpeedcamInfoOnScreen(speedcamFound.distancia.ToString(), speedcamFound.velocidad, speedcamFound.descripcion);
                    warn1 = true;
                    radarDetectedCounterTimesWarn1 = 0;
                }
            }
            else if (speedcamFound.distancia >= 0 && speedcamFound.distancia <= warn2DistanceFactor)
            {
				radarDetectedCounterTimesWarn2 = radarDetectedCounterTimesWarn2 + 1;

				StartCoroutine(SetDistanceToRadar(Mathf.RoundToInt((float)lastDistanceToRadar), Mathf.RoundToInt((float)speedcamFound.distancia), elapsedTime));

                if (!warn2 && warn1 && radarDetectedCounterTimesWarn2 > 3)
                {
					SetSpeedcamInfoOnScreen(speedcamFound.distancia.ToString(), speedcamFound.velocidad, speedcamFound.descripcion);
                    warn2 = true;
                    radarDetectedCounterTimesWarn2 = 0;
                }
            }
        }
        else
        {
			CleanRadarDetected();
		}
					
		// Stored after the check so the next fix compares against this distance; after a clear it
		// still holds the current distance.
		lastDistanceToRadar = speedcamFound.distancia;

    }
	
	 
	/// <summary>
	/// In map mode it fills the map labels, shows the limit panel for the current unit and the
	/// alert panel, and plays the map siren tween; otherwise it fills the car-view labels and limit
	/// panel. The speed shown is the digits taken from velocidad. Both paths refresh the unit
	/// suffix and play the siren sound.
	/// </summary>
	void SetSpeedcamInfoOnScreen(string distance, string velocidad, string descripcion)
	{
		if (MapMode)
		{
			MapDistanceToRadarLbl.text = distance;
			if (inKM)
            {
				MapSpeedcamLimitKm.enabled = true;
				MapSpeedcamLimitKMLbl.text = GetSpeedFromRadarType(velocidad);
			}
			else
            {
				MapSpeedcamLimitMiles.enabled = true;
				MapSpeedcamLimitMilesLbl.text = GetSpeedFromRadarType(velocidad);
			}
			MapSpeedcamDescriptionLbl.text = descripcion;
			MapBasicInfoAlert.enabled = true;

			MapSiren.GetComponent<UITweener>().PlayForward();
        }
        else
        {
			DistanceToRadarLbl.text = distance;
            if (inKM)
            {
				SpeedcamLimitKMLbl.text = GetSpeedFromRadarType(velocidad);
				SpeedcamLimitKm.enabled = true;
            }
            else
            {
				SpeedcamLimitMilesLbl.text = GetSpeedFromRadarType(velocidad);
				SpeedcamLimitMiles.enabled = true;
            }
        }

		SetSpeedUnitLabelsInMode();
		sirena.Play();
    }

	private void SetSpeedUnitLabelsInMode()
    {
		if (inKM)
        {
			CurrentSpeedSuffixLbl.text = kmh;
			MapCurrentSpeedSuffixLbl.text = kmh;
		}
        else
        {
			CurrentSpeedSuffixLbl.text = mph;
			MapCurrentSpeedSuffixLbl.text = mph;
        }
    }

    /// <summary>
    /// Shows the saved date, or "---" when none has been saved.
    /// </summary>
    void UpdateLastTimeUpdateLabel()
    {        
        UpdateDateLbl.text = PlayerPrefs.GetString("LASTUPDATETIME", "---");
    }


    /// <summary>
    /// Toggles the options window. Opening it hides the mode buttons and the car, and in map mode
    /// it turns the background into a dark translucent overlay. Closing restores the view for the
    /// current mode and reloads the road texture onto a hidden background. The saved unit is read
    /// before and after so the labels and check marks follow it.
    /// </summary>
    public void SwitchOptionsMenu()
    {

		EvalDefaultSpeedUnits();
		OptionsMenuWindow = !OptionsMenuWindow;

		SetUnitsOptionsWindowDefaults();

		bool isBackgroundActive = Background.gameObject.activeInHierarchy;

        if (OptionsMenuWindow)
        {
            MapModeButton.SetActive(false);
			TrafficModeButton.SetActive(false);

			if (MapMode)
            {
				MapUIWindow.SetActive(false);
				Background.mainTexture = Resources.Load("blackdot") as Texture2D;
				Background.type = UIBasicSprite.Type.Sliced;
				Background.color = new Color(0f, 0f, 0f, 0.8235294f);
				Background.gameObject.SetActive(true);
            }
            
            UpdateLastTimeUpdateLabel();
			ActiveCar(false);

			MainWindow.gameObject.SetActive(false);
			OptionsWindow.gameObject.SetActive(true);

			Debug.Log("Activar Opciones");
		}
		else
        {
			MapModeButton.SetActive(true);
			ActiveCar(true);

			if (!MapMode)
            {
				MainWindow.gameObject.SetActive(true);
			}
            else 
            {
				TrafficModeButton.SetActive(true);
				MapUIWindow.SetActive(true);
				Background.mainTexture = Resources.Load("road") as Texture2D;
				Background.type = UIBasicSprite.Type.Simple;
				Background.color = Color.white;
				Background.gameObject.SetActive(false);
			}

            OptionsWindow.gameObject.SetActive(false);

			Debug.Log("Ocultar Opciones");
		}

		EvalDefaultSpeedUnits();
		
    }

	/// <summary>
	/// Highlights the chosen unit in green and greys the other, both on the check marks and on the
	/// button default colours.
	/// </summary>
	private void SetUnitsOptionsWindowDefaults()
    {
		if (inKM)
        {
			Label_KMH.color = Color.black;
			Label_MPH.color = new Color32(186, 186, 186, 255);
			Checkmark_MPH.color = new Color(0f, 0f, 0f, 0.15294118f);
			Checkmark_KMH.color = new Color32(11, 171, 5, 255);
			ControlKMH.defaultColor = new Color32(11, 171, 5, 255);
			ControlMPH.defaultColor = new Color(0f, 0f, 0f, 0.15294118f);
		}
        else
        {
			Label_KMH.color = new Color32(186, 186, 186, 255);
			Label_MPH.color = Color.black;
			Checkmark_MPH.color = new Color32(11, 171, 5, 255);
			Checkmark_KMH.color = new Color(0f, 0f, 0f, 0.15294118f);
			ControlKMH.defaultColor = new Color(0f, 0f, 0f, 0.15294118f);
			ControlMPH.defaultColor = new Color32(11, 171, 5, 255);
		}
    }

    /// <summary>
    /// Hides all four limit panels and the alert, shows both current-speed panels and stops the map
    /// siren tween.
    /// </summary>
    void UnsetSpeedcamInfoOnScreen()
	{
		SpeedcamLimitKm.enabled = false;
		MapSpeedcamLimitKm.enabled = false;
		SpeedcamLimitMiles.enabled = false;
		MapSpeedcamLimitMiles.enabled = false;
		
		CurrentSpeed.enabled = true;
		MapCurrentSpeed.enabled = true;
		
		MapSiren.GetComponent<UITweener>().enabled = false;
		MapBasicInfoAlert.enabled = false;
	}
	
	/// <summary>
	/// Saves the downloaded bytes as data.zip and unzips radarInfoPath + "data.zip" into the same
	/// folder, so the saved file must land there. InitializeSpeedcamInfoSystem then looks for
	/// data.txt again.
	/// </summary>
	void UncompressData(byte[] data)
	{		
		BrineRix.DownloadData.BinarySaver("data.zip", data);
		string filepath = radarInfoPath + "data.zip";
		ZipUtil.Unzip(filepath, radarInfoPath);

		InitializeSpeedcamInfoSystem();
	}
	
	/// <summary>
	/// Resets the speed animation start. A missing data.txt starts a download, whose success path
	/// comes back here; an existing one is read asynchronously and handed to OnTXTFileLoaded.
	/// </summary>
	void InitializeSpeedcamInfoSystem()
	{
		_lastSpeed = 0;

		if (!File.Exists(radarInfoPath + "data.txt"))
		{
			Debug.Log("El fichero data.txt no existe. Hay que descargarlo");
			DownloadData();
		}
		else
		{
			StartCoroutine(SystemCore.Instance.COMSystem.LoadTXTFile(radarInfoPath + "data.txt", OnTXTFileLoaded));			
		}
    }
	
	/// <summary>
	/// Decrypts the file text, parses it into the full set and hides any open popup. It marks the
	/// dataset as loaded only when at least one camera was parsed. GPS starts in either case, so
	/// with an empty list the fixes only update speed.
	/// </summary>
	void OnTXTFileLoaded(string data)
	{
		data = crypt.DecryptRJ256(data);
		
		speedcamFullSet.Clear();
		speedcamFullSet = ServerData.GetDataFromJSON(data);

		if (speedcamFullSet.Count > 0)
		{
			speedcamDataSetLoaded = true;
        }

		if (popupController.gameObject.activeInHierarchy)
        {
			popupController.hidePopup();
		}

		SetLastDataTimeUpdated();
		StartGPSSystem();
    }

    /// <summary>
    /// Runs after every load of data.txt, not only after a download, so the date shown is the last
    /// load time.
    /// </summary>
    void SetLastDataTimeUpdated()
    {
        PlayerPrefs.SetString("LASTUPDATETIME", GetCurrentDateTime());
        UpdateLastTimeUpdateLabel();
    }
	
	void FailDownload()
	{
		Debug.Log("No server answer. Error code 000001");
		popupController.hidePopup();
    }

	
	public void StopGPSLocation()
    {
        SystemCore.Instance.GPSSystem.StopGPS();
	}

    public void ForceGPSLocation()
    {
        SystemCore.Instance.GPSSystem.GPSLocateUser();
    }

	/// <summary>
	/// The updating popup is shown one frame later by the coroutine; the download then calls
	/// UncompressData on success or FailDownload on failure.
	/// </summary>
	public void DownloadData()
	{
		StartCoroutine(ShowPopupUpdating());

        string message = ServerData.GetJSONFromData("licensed", "user free");
		
		SystemCore.Instance.COMSystem.URLRequestBinary("https://www.radar-service.example/images/data.zip", "data", message, UncompressData, FailDownload);
	}

	/// <summary>
	/// With a valid license it downloads the data again; otherwise it starts the purchase instead.
	/// </summary>
	public void ManagePurchasedDownloads()
	{
        if (isValidPurchase())
        {
			DownloadData();
		}
		else
		{
			this.GetComponent<Purchaser>().BuyConsumable();
			Debug.Log("El usuario no ha comprado");
		}
	}

	/// <summary>
	/// SetKmh and SetMph save the chosen unit, so EvalDefaultSpeedUnits keeps it on later reads,
	/// and refresh the suffix labels and the options check marks.
	/// </summary>
	public void SetKmh()
    {
		inKM = true;
		Debug.Log("Entro en SetKmh");
		SavePlayerPrefs(defaultSpeedUnits, kmh);

		SetSpeedUnitLabelsInMode();
		SetUnitsOptionsWindowDefaults();
    }
	public void SetMph()
    {
		inKM = false;
		Debug.Log("Entro en SetMph");
		SavePlayerPrefs(defaultSpeedUnits, mph);

		SetSpeedUnitLabelsInMode();
		SetUnitsOptionsWindowDefaults();
    }

	public void RestoreIAP()
    {
		this.GetComponent<Purchaser>().RestorePurchases();
    }

		
	/// <summary>
	/// The license is valid while the time since the stored payment time is below 15552000 in
	/// TimeStampCalc units; the stored value defaults to 0 when nothing was saved. Besides
	/// returning the result, it destroys an existing banner when valid and starts the banner status
	/// request when invalid and no banner is shown yet.
	/// </summary>
	public bool isValidPurchase()
	{
        int last_time_license_payed = PlayerPrefs.GetInt("ALREADY_PAYED", 0);


        Debug.Log("License Time: " + last_time_license_payed);
		
		int current_timeStamp = TimeStampCalc.Current();

		int diff_time = current_timeStamp - last_time_license_payed;

		Debug.Log("Diff Time: " + diff_time);

		if (diff_time < 15552000)
		{
			Debug.Log("License is valid");

			if (bannerView != null)
				bannerView.Destroy();

			return true;
		}
		else
        {
			Debug.Log("License is invalid");

			if(!showingAdBanner)
            {
				RequestBannerIfApply();
			}			

			return false;
        }
	}
	
	/// <summary>
	/// The loading window is always shown in the opposite state to the main UI.
	/// </summary>
	public void SetBasicUIVisible(bool visible)
	{
		ActiveCar(visible);
		TopBar.gameObject.SetActive(visible);
		MainWindow.gameObject.SetActive(visible);
		Background.gameObject.SetActive(visible);
		LoadingWindow.gameObject.SetActive(!visible);
	}
	
	/// <summary>
	/// OK goes to DoPurchase and Cancel goes to DoCancelExpire.
	/// </summary>
	public void ShowPopupExpiredData()
	{
		popupController.showPopupOkCancel(Localization.Get("TITLE_EXPIRED_INFO_TXT", true), Localization.Get("DESCRIPTION_EXPIRED_INFO_TXT", true), Localization.Get("OK_TXT", true), Localization.Get("CANCEL_TXT", true), new EventDelegate(this.DoPurchase), new EventDelegate(this.DoCancelExpire));
	}
	
	public IEnumerator ShowPopupUpdating()
	{
		yield return null;
		popupController.showPopupMessage(Localization.Get("UPDATING_TITLE_TXT", true), Localization.Get("UPDATING_DESCRIPTION_TXT", true));
	}

	

	public void ShowPopupCheckingBox()
    {
		popupController.showPopupOkSingle(Localization.Get("ENABLE_TITLE_TXT", true), Localization.Get("ENABLE_DESCRIPTION_TXT", true), Localization.Get("OK_TXT", true), new EventDelegate(this.DoPurchase));
    }

	/// <summary>
	/// Shows its message only when location services are disabled by the user; any other GPS
	/// failure shows nothing.
	/// </summary>
	public void ShowPopupInfoGPS()
    {
		if (!Input.location.isEnabledByUser)
        {
			popupController.showPopupMessage("STOP!!", "GO TO SETTINGS AND ALLOW THIS APP TO USE GPS. THEN RESTART THE APP");
		}
	}
	
	public void DoPurchase()
	{
		ManagePurchasedDownloads();
    }
	
	public void DoCancelExpire()
	{
		SetTrialCheckMarks(false);
		ActiveCar(true);
	}

    public void DoCancel()
    {
		SetTrialCheckMarks(false);
		ActiveCar(true);
	}

	/// <summary>
	/// An invalid license shows the expired popup and leaves the check marks as they are; a valid
	/// one turns them all on.
	/// </summary>
	public void EvalPurchasedLicense()
    {
        if (!isValidPurchase())
		{
			Debug.Log("La licencia no es válida");
			ShowPopupExpiredData();
		}
        else
        {
			SetTrialCheckMarks(true);
		}
    }

    public void SetTrialCheckMarksBasedOnLicense()
    {
		Debug.Log("Entrando en SETTRIALCHECKMARKBASEDONLICENSE");
		if (!isValidPurchase())
        {
			SetTrialCheckMarks(false);
		}
		else
        {
			SetTrialCheckMarks(true);
		}
	}

	/// <summary>
	/// Uses the system language when Localization knows it, except Russian, Japanese and Chinese,
	/// which fall back to English like any unknown language.
	/// </summary>
	public void SetLanguageSettings()
	{
		if (Array.IndexOf(Localization.knownLanguages, Application.systemLanguage.ToString()) >= 0)
		{
			Localization.language = Application.systemLanguage.ToString();

            if (Localization.language == "Russian" || Localization.language == "Japanese" || Localization.language == "Chinese")
            {
					Localization.language = "English";
            }
		}
		else
		{
			Debug.Log("Idioma " + Application.systemLanguage.ToString() + " no encontrado, usando English por defecto");
			Localization.language = "English";
		}
	}
	
	/// <summary>
	/// The speedcam check mark is always enabled. With value true the other six are shown on and
	/// their parent colliders are disabled, so they cannot be tapped; with false they are shown off
	/// and their colliders are enabled.
	/// </summary>
	public void SetTrialCheckMarks(bool value)
    {
		CheckMarkSpeedcams.enabled = true;

		CheckMarkBlackSpot.transform.parent.GetComponent<BoxCollider>().enabled = !value;
		CheckMarkCamouflageCars.transform.parent.GetComponent<BoxCollider>().enabled = !value;
		CheckMarkDangerZones.transform.parent.GetComponent<BoxCollider>().enabled = !value;
		CheckMarkMobileSpeedcams.transform.parent.GetComponent<BoxCollider>().enabled = !value;
		CheckMarkSectionSpeedcams.transform.parent.GetComponent<BoxCollider>().enabled = !value;
		CheckMarkTrafficLight.transform.parent.GetComponent<BoxCollider>().enabled = !value;

        if (value)
        {
			CheckMarkBlackSpot.spriteName = "check-on";
            CheckMarkDangerZones.spriteName = "check-on";
            CheckMarkMobileSpeedcams.spriteName = "check-on";
            CheckMarkCamouflageCars.spriteName = "check-on";
            CheckMarkTrafficLight.spriteName = "check-on";
            CheckMarkSectionSpeedcams.spriteName = "check-on";
        }
        else
        {
			CheckMarkBlackSpot.spriteName = "check-off";
			CheckMarkDangerZones.spriteName = "check-off";
			CheckMarkMobileSpeedcams.spriteName = "check-off";
			CheckMarkCamouflageCars.spriteName = "check-off";
			CheckMarkTrafficLight.spriteName = "check-off";
			CheckMarkSectionSpeedcams.spriteName = "check-off";
		}
    }

    public void SetTrialChecksTrue()
    {
		SetTrialCheckMarks(true);
	}

    public void SetTrialChecksFalse()
    {
		SetTrialCheckMarks(false);
    }

	/// <summary>
	/// Toggles between map and car views by swapping the map GPS object, the car camera, the car,
	/// the main window and the map UI, and by raising the UI camera depth in map mode. It then
	/// reapplies the day or night map style, colours and button tint for the new mode.
	/// </summary>
	public void SwitchToMapMode()
	{
		MapMode = !MapMode;
		
		
		if(MapMode)
        {
            if (MapCurtains)
            {
				PanelMapCurtains.enabled = true;
            }
			
			MapGPSLocation.SetActive(true);
			CameraCar.gameObject.SetActive(false);
			ActiveCar(false);
			MainWindow.gameObject.SetActive(false);
			CameraNGUI.depth = 1;
			MapModeButtonLabel.text = "CAR";
			Background.gameObject.SetActive(false);
			TrafficModeButton.SetActive(true);
			MapUIWindow.SetActive(true);
			BackgroundTopBar.enabled = true;

		}
		else
        {
			
			MapGPSLocation.SetActive(false);
			CameraCar.gameObject.SetActive(true);
			ActiveCar(true);
			MainWindow.gameObject.SetActive(true);
			CameraNGUI.depth = 0;
			MapModeButtonLabel.text = "MAP";
			Background.gameObject.SetActive(true);
			TrafficModeButton.SetActive(false);
			MapUIWindow.SetActive(false);
			BackgroundTopBar.enabled = false;
        }

		setMapDayLightMode();
		SetNightSpeed(NightMode);
		setColorButtonAccordingToDayNight(MapModeSprite);
	}

	/// <summary>
	/// Only the night button swaps its sprite between day and night icons. Tint: white at night,
	/// black in map mode by day, and white otherwise. It reads the flags through Instance, so it
	/// follows the first monitor rather than this one.
	/// </summary>
	public void setColorButtonAccordingToDayNight(UISprite target)
    {
		if (target == NightModeSprite)
		{
			if (NightMode)
			{
				target.GetComponent<UIButton>().hoverSprite = "btn-day";
				target.GetComponent<UIButton>().normalSprite = "btn-day";
			
			}
			else
			{
				target.GetComponent<UIButton>().hoverSprite = "btn-night";
				target.GetComponent<UIButton>().normalSprite = "btn-night";

			}
		}

		if (SpeedcamMonitor.Instance.NightMode)
			{
				target.GetComponent<UIButton>().hover = Color.white;
				target.GetComponent<UIButton>().defaultColor = Color.white;
				target.color = Color.white;
		}
		else if (SpeedcamMonitor.Instance.MapMode)
			{
				target.GetComponent<UIButton>().hover = Color.black;
				target.GetComponent<UIButton>().defaultColor = Color.black;
			}
		else
			{
				target.GetComponent<UIButton>().hover = Color.white;
				target.GetComponent<UIButton>().defaultColor = Color.white;
			}



		    target.MakePixelPerfect();
    }

	/// <summary>
	/// Toggles night mode, updates the car colour and lights and the map style, then recolours
	/// labels and the night button.
	/// </summary>
	public void SwitchToNightMode()
	{
		NightMode = !NightMode;
		
			changeCarColor();
			setMapDayLightMode();

		SetNightSpeed(NightMode);
		setColorButtonAccordingToDayNight(NightModeSprite);
	}
	
	/// <summary>
	/// Sets the map style string, the button label and sprite, and the background texture from
	/// backgroundTextures. The map style is skipped when there is no OnlineMaps instance.
	/// </summary>
	public void setMapDayLightMode()
	{
		if (NightMode)
		{
			if (OnlineMaps.instance != null)
			{
				OnlineMaps.instance.mapType = "nokia.normalnightmobile";
			}

			NightModeButtonLabel.text = "DAY";
			NightModeSprite.spriteName = "btn-day";

            Background.mainTexture = backgroundTextures[1];

		}
		else
		{
			if (OnlineMaps.instance != null)
			{
				OnlineMaps.instance.mapType = "nokia.normaldaymobile";
			}

			NightModeButtonLabel.text = "NIGHT";
			NightModeSprite.spriteName = "btn-night";

            Background.mainTexture = backgroundTextures[0];

		}
	}

	/// <summary>
	/// Only map mode changes with night. At night the map labels turn black on white translucent
	/// boxes under a dark top bar; by day they turn white on black boxes under a light top bar.
	/// Outside map mode everything is set white whatever the night flag.
	/// </summary>
	public void SetNightSpeed(bool night)
	{
		if (MapMode)
        {
			if (night)
			{
				Debug.Log("Changing colors from night");
				MapCurrentSpeedLbl.color = Color.black;
				MapCurrentSpeedSuffixLbl.color = Color.black;
				MapDistanceToRadarLbl.color = Color.black;
				MapSpeedcamLimitKMLbl.color = Color.black;
				MapSpeedcamLimitMilesLbl.color = Color.black;
				MenuButton.spriteName = "btn-config";
				MenuButton.color = Color.white;

				NightModeSprite.color = Color.white;

				ClockLbl.color = Color.white;
				AppNameLbl.color = Color.white;
				AppNameLbl2.color = Color.white;
				ClockSprite.color = Color.white;
				
				NightModeButtonLabel.color = Color.white;
				MapModeButtonLabel.color = Color.white;
				MapModeSprite.color = Color.white;
				TrafficModeButtonLabel.color = Color.white;
				TrafficModeButton.GetComponent<UISprite>().color = Color.white;
				
				BackgroundTopBar.color = new Color(0f, 0f, 0f, 0.9137255f);
				MapLimitBackgroundKM.color = new Color(1f, 1f, 1f, 0.7019608f);
				MapLimitBackgroundMPH.color = new Color(1f, 1f, 1f, 0.7019608f);
				MapCurrentSpeedBackground.color = new Color(1f, 1f, 1f, 0.7019608f);
				MapDistanceToRadarBackground.color = new Color(1f, 1f, 1f, 0.7019608f);

			}
			else
			{
				Debug.Log("Changing colors from day");
				MapCurrentSpeedLbl.color = Color.white;
				MapCurrentSpeedSuffixLbl.color = Color.white;
				MapDistanceToRadarLbl.color = Color.white;
				MapSpeedcamLimitKMLbl.color = Color.white;
				MapSpeedcamLimitMilesLbl.color = Color.white;
				MenuButton.spriteName = "btn-config";
				MenuButton.color = Color.black;

				NightModeSprite.color = Color.black;

				ClockLbl.color = Color.black;
				AppNameLbl.color = Color.black;
				AppNameLbl2.color = Color.black;
				ClockSprite.color = Color.black;

				NightModeButtonLabel.color = Color.black;
				MapModeButtonLabel.color = Color.black;
				MapModeSprite.color = Color.black;
				MapModeSprite.MakePixelPerfect();
				TrafficModeButtonLabel.color = Color.black;
				TrafficModeButton.GetComponent<UISprite>().color = Color.black;

				BackgroundTopBar.color = new Color(0.9372549f, 0.93333334f, 0.88235295f, 0.9137255f);

				MapLimitBackgroundKM.color = new Color(0f, 0f, 0f, 0.7019608f);
				MapLimitBackgroundMPH.color = new Color(0f, 0f, 0f, 0.7019608f);
				MapCurrentSpeedBackground.color = new Color(0f, 0f, 0f, 0.7019608f);
				MapDistanceToRadarBackground.color = new Color(0f, 0f, 0f, 0.7019608f);


			}
        }
        else
        {
			Debug.Log("Changing Colors NO MAP DEFAULT");
			MapCurrentSpeedLbl.gradientTop = Color.white;
			MapCurrentSpeedLbl.gradientBottom = Color.white;
			MapCurrentSpeedSuffixLbl.gradientTop = Color.white;
			MapCurrentSpeedSuffixLbl.gradientBottom = Color.white;
			MenuButton.spriteName = "btn-config";
			MenuButton.color = Color.white;

			NightModeSprite.color = Color.white;
			MenuButton.GetComponent<UIButton>().normalSprite = "btn-config";
			MenuButton.GetComponent<UIButton>().hoverSprite = "btn-config";

			ClockLbl.color = Color.white;
			AppNameLbl.color = Color.white;
			AppNameLbl2.color = Color.white;
			ClockSprite.color = Color.white;

			NightModeButtonLabel.color = Color.white;
			MapModeButtonLabel.color = Color.white;
			MapModeSprite.color = Color.white;
			TrafficModeButtonLabel.color = Color.white;
			TrafficModeButton.GetComponent<UISprite>().color = Color.white;
		}
    }

	/// <summary>
	/// Tints the first child's mesh grey at night and white by day, then turns the head and stop
	/// light meshes on only at night.
	/// </summary>
	public void changeCarColor()
    {
		if (NightMode)
		{
			Car.transform.GetChild(0).GetComponent<MeshRenderer>().material.color = new Color(0.3764706f, 0.3764706f, 0.3764706f, 1f);
		}
		else
		{
			Car.transform.GetChild(0).GetComponent<MeshRenderer>().material.color = Color.white;
		}

		SetCarLights(NightMode);
	}

	public void SetCarLights(bool enabled)
    {
		HeadLights.GetComponent<MeshRenderer>().enabled = enabled;
		StopLights.GetComponent<MeshRenderer>().enabled = enabled;
	}

	/// <summary>
	/// Unlike the other map calls, this has no null check, so OnlineMaps.instance must exist when
	/// it runs.
	/// </summary>
	public void SwitchTrafficMode()
    {
		TrafficMode = !TrafficMode;
		if (TrafficMode)
        {
			OnlineMaps.instance.traffic = true;
			TrafficModeButtonLabel.text = "NO TRAFFIC";
        }
        else 
        {
			OnlineMaps.instance.traffic = false;
			TrafficModeButtonLabel.text = "TRAFFIC";
        }
    }

	public void ActiveCar(bool enabled)
	{
		Car.SetActive(enabled);
    }

    /// <summary>
    /// Starts the asynchronous status request; a banner appears only if the server answers "1".
    /// </summary>
    void RequestBannerIfApply()
    {
        Debug.Log("REQUESTING BANNER IF APPLY");

        ShouldShowBanners();
    }

    /// <summary>
    /// Creates a bottom banner, loads it with a request that registers the listed test devices, and
    /// marks the banner as shown.
    /// </summary>
    void RequestBanner()
    {

        string bannerId = "INSERT_ANDROID_BANNER_AD_UNIT_ID_HERE";

        bannerView = new BannerView(bannerId, AdSize.Banner, AdPosition.Bottom);

        request = new AdRequest.Builder()
                .AddTestDevice("SIMULATOR")
                .AddTestDevice("INSERT_TEST_DEVICE_ID_HERE")
                .Build();

        bannerView.LoadAd(request);

		showingAdBanner = true;
    }

    /// <summary>
    /// Any request error is treated as "0" and shows no banner; otherwise the reply text must be
    /// exactly "1" to request one. The WWW object is disposed in both cases.
    /// </summary>
    IEnumerator _urlRequest()
    {
        string requestUrl = url + getRandomString();

        Debug.Log("URL: " + requestUrl);

        WWW www = new WWW(requestUrl);
        string showAds = string.Empty;

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            showAds = "0";
            Debug.Log(www.error);
        }
        else
        {
            showAds = www.text;

            Debug.Log("RETRIEVED URL REQUEST: " + showAds);

            if (showAds == "1")
                RequestBanner();
        }
        www.Dispose();
    }

    void ShouldShowBanners()
    {
        StartCoroutine(_urlRequest());
    }


    /// <summary>
    /// Random.Range with ints excludes its upper bound, so the length is 8 to 15 and each character
    /// is one of the 36 glyphs.
    /// </summary>
    string getRandomString()
    {

        int minRandomStringLength = 8;
        int maxRandomStringLength = 16;

        string randomString = string.Empty;

        for (int i = 0, randomStringLength = UnityEngine.Random.Range(minRandomStringLength, maxRandomStringLength); i < randomStringLength; ++i)
        {
            randomString += glyphs[UnityEngine.Random.Range(0, glyphs.Length)];
        }

        return randomString;
    }
    
}
