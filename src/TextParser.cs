using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;
using System.Globalization;

using System.Collections.Generic;

public class TextParser : MonoBehaviour
{
    public TextAsset rawGPSData;
    public List<GPSInfo> GPSInfoList = new List<GPSInfo>();
	
    void Awake() {
        parseTextAsset();
    }
	
	/// <summary>
	/// Each line is "longitude,latitude" with dotted decimals, whatever the system's locale. A line
	/// without a comma is skipped, a field that fails to parse stays 0, and entries are appended,
	/// so a second call duplicates the route.
	/// </summary>
	public void parseTextAsset() {
        string allText = rawGPSData.text;
        string[] lines = Regex.Split(allText, "\r\n|\n|\r");
            // Length - 1 skips the empty piece after a trailing newline. A final line without one
            // is dropped.
            for (int i = 0; i < lines.Length - 1; i++) {
                string[] values = Regex.Split(lines[i], ",");
                if (values.Length < 2) continue;
                GPSInfo gpsInfo = new GPSInfo();
                float.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out gpsInfo.longitude);
                float.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out gpsInfo.latitude);
                GPSInfoList.Add(gpsInfo);
            }
	}

    public class GPSInfo
    {
        public float longitude;
        public float latitude;
        public int other;
    }
}
