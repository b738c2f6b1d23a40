using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// JSON exchanged with the radar data server.
/// </summary>
public static class ServerData
{
	/// <summary>The camera list. Decrypted text ends in zero chars, which are dropped first.</summary>
	public static List<DataServerExchange> GetDataFromJSON(string json)
	{
		return JsonConvert.DeserializeObject<List<DataServerExchange>>(json.TrimEnd('\0')) ?? new List<DataServerExchange>();
	}

	public static string GetJSONFromData(string key, string value)
	{
		return JsonConvert.SerializeObject(new Dictionary<string, string> { { key, value } });
	}
}
