using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace BrineRix
{
	/// <summary>
	/// File and server communications.
	/// </summary>
	public class COMSystem : MonoBehaviour
	{
		public IEnumerator LoadTXTFile(string path, Action<string> onLoaded)
		{
			yield return null;
			onLoaded(File.ReadAllText(path));
		}

		/// <summary>
		/// Posts message in the form field and hands the answer's bytes to onBytes, or calls
		/// onFail when the request fails.
		/// </summary>
		public void URLRequestBinary(string url, string field, string message, Action<byte[]> onBytes, Action onFail)
		{
			StartCoroutine(RequestBinary(url, field, message, onBytes, onFail));
		}

		IEnumerator RequestBinary(string url, string field, string message, Action<byte[]> onBytes, Action onFail)
		{
			WWWForm form = new WWWForm();
			form.AddField(field, message);
			WWW www = new WWW(url, form);

			yield return www;

			if (string.IsNullOrEmpty(www.error))
			{
				onBytes(www.bytes);
			}
			else
			{
				Debug.Log("Error en la petición " + url + ": " + www.error);
				onFail();
			}
			www.Dispose();
		}
	}
}
