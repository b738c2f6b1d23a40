// Stand-in for the NGUI user-interface library: widgets hold what they would draw, and
// Localization reads the project's shipped table (Resources/Localization.txt, a CSV whose first
// row is "KEY" followed by the language names).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour { public Color color = Color.white; }

public class UILabel : UIWidget
{
	public string text = string.Empty;
	public Color gradientTop, gradientBottom;
}

public class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced }
	public Type type;
}

public class UISprite : UIBasicSprite
{
	public string spriteName;
	/// <summary>
	/// Does nothing here; NGUI resizes the widget to its sprite's pixel size.
	/// </summary>
	public void MakePixelPerfect() { }
}

public class UITexture : UIBasicSprite { public Texture2D mainTexture; }
public class UIPanel : MonoBehaviour { }

public class UIButton : MonoBehaviour
{
	public Color defaultColor, hover;
	public string normalSprite, hoverSprite;
}

public class UITweener : MonoBehaviour
{
	/// <summary>
	/// Only enables the tweener here; NGUI would also animate it forward.
	/// </summary>
	public void PlayForward() { enabled = true; }
}

public class EventDelegate
{
	public delegate void Callback();
	readonly Callback callback;
	public EventDelegate(Callback call) { callback = call; }
	public void Execute() { callback(); }
}

public static class Localization
{
	static string[][] rows;
	static int column = 1;

	static string[][] Rows
	{
		get
		{
			if (rows == null)
			{
				TextAsset table = (TextAsset)Resources.Load("Localization");
				rows = table.text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split(',')).ToArray();
			}
			return rows;
		}
	}

	public static string[] knownLanguages { get { return Rows[0].Skip(1).ToArray(); } }

	public static string language
	{
		get { return Rows[0][column]; }
		set { column = Math.Max(1, Array.IndexOf(Rows[0], value)); }
	}

	public static string Get(string key, bool warnIfMissing)
	{
		string[] row = Rows.FirstOrDefault(r => r[0] == key);
		if (row == null && warnIfMissing) Debug.LogWarning("Localization key not found: " + key);
		return row == null ? key : row[column];
	}
}
