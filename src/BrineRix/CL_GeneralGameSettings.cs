/*
 * Holds per-platform bundle identifiers and a version string in a ScriptableObject loaded lazily
 * from Resources by the name in settingsAssetName. If no such asset loads, a fresh in-memory
 * object with default values is used instead. Static getters read through the cached Instance and
 * log a warning when a value still equals its default. Setters also write through Instance and
 * call dirtyEditor only when the value actually changes. ReloadInstance drops the cache and loads
 * again.
 */
using UnityEngine;

namespace BrineRix
{
	public class CL_GeneralGameSettings : ScriptableObject
	{
#region GeneralGameSettingsManager
		private const string settingsAssetName = "CL_GeneralGameSettings";
		private const string settingsPath = "BrineRix/Common/GeneralGameSettings/Resources";
		private const string settingsAssetExtension = ".asset";
		
		private const string versionLabel = "";
		
		/// <summary>
		/// These defaults seed the serialized fields below, and the getters compare against them,
		/// so a field still equal to its label counts as not configured.
		/// </summary>
		private static string bundleIdAndroidLabel = "com.quadabex.battlefieldinterstellar";
		private static string bundleIdIOSLabel = "com.quadabex.battlefieldinterstellar";
		private static string bundleIdWP8Label = "com.quadabex.battlefieldinterstellar";
	
		[SerializeField] public string bundleIdAndroid = bundleIdAndroidLabel;
		[SerializeField] public string bundleIdIOS = bundleIdIOSLabel;
		[SerializeField] public string bundleIdWP8 = bundleIdWP8Label;
		
		[SerializeField] public string version = string.Empty;
		
		private static CL_GeneralGameSettings instance;
	
		/// <summary>
		/// Every getter shares this flag, so after the first unconfigured value is read, no further
		/// warning is logged for the rest of the run, even for a different field.
		/// </summary>
		private static bool settingsWarning = false;
		
		/// <summary>
		/// Loads on first access; later calls return the cached object until ReloadInstance clears
		/// it.
		/// </summary>
		public static CL_GeneralGameSettings Instance
		{
			get
			{
				if (instance == null)
				{
					loadResourceIntoInstance();
				}
				
				return instance;
			}
		}
		
		/// <summary>
		/// Writes to the shared Instance rather than to this object, so calling it on another
		/// loaded copy leaves that copy's field unchanged.
		/// </summary>
		public void setPackageIDAndroid(string value)
		{
			Debug.Log("Ajustando a valor: " + value );
			if (!Instance.bundleIdAndroid.Equals(value))
			{
				Instance.bundleIdAndroid = value;
				dirtyEditor();
			}
		}
		
		public static string getPackageIDAndroid()
		{
			if (Instance.bundleIdAndroid.Equals(bundleIdAndroidLabel))
			{
				showSettingsWarning();
			}
			
			return Instance.bundleIdAndroid;
		}
		
		public void setVersion(string value)
		{
			Debug.Log("Ajustando a valor: " + value );
			if (!Instance.version.Equals(value))
			{
				Instance.version = value;
				dirtyEditor();
			}
		}
		
		public static string getVersion()
		{
			// The version has no default label, so an empty string marks it as unset; with default
			// values, the warning fires on the first read.
			if (Instance.version.Equals(string.Empty))
			{	
				showSettingsWarning();
			}
			
			return Instance.version;
		}
		
		public void setPackageIDiOS(string value)
		{
			if (!Instance.bundleIdIOS.Equals(value))
			{
				Instance.bundleIdIOS = value;
				dirtyEditor();
			}
		}
		
		public static string getPackageIDiOS()
		{
			if (Instance.bundleIdIOS.Equals(bundleIdIOSLabel))
			{
				showSettingsWarning();
			}
			
			return Instance.bundleIdIOS;
		}
		
		public void setPackageIDWP8(string value)
		{
			if (!Instance.bundleIdWP8.Equals(value))
			{
				Instance.bundleIdWP8 = value;
				dirtyEditor();
			}
		}
		
		public static string getPackageIDWP8()
		{
			if (Instance.bundleIdWP8.Equals(bundleIdWP8Label))
			{
				showSettingsWarning();
			}
			
			return Instance.bundleIdWP8;
		}
		
		public static void ReloadInstance()
		{
			instance = null;
			loadResourceIntoInstance();
			dirtyEditor();
		}
		
		private static void loadResourceIntoInstance()
		{
			Debug.Log("Loading General Game Settings from Asset file");
			
			instance = Resources.Load(settingsAssetName) as CL_GeneralGameSettings;
			if (instance == null)
			{
				// If not found, autocreate the asset object.
				Debug.Log("Asset file not found or empty, loading default settings values");
				instance = CreateInstance<CL_GeneralGameSettings>();
			}
		}
		
		private static void dirtyEditor()
		{
		}
		
		private static void showSettingsWarning()
		{
			if (!settingsWarning)
			{
				settingsWarning = true;
				Debug.LogWarning("[BrineRix] General Game Settings!");
			}
		}
#endregion
	}
}
