using System;

public static class TimeStampCalc
{
	/// <summary>Seconds since the Unix epoch.</summary>
	public static int Current()
	{
		return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}
}
