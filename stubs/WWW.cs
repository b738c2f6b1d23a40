// Stand-in for Unity's WWW and WWWForm: a real HTTP request, made when the WWW is created. The
// setting hostMap (or the environment variable WWW_HOST_MAP, "from=to;from=to") points an address
// the code names at an address on this machine.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly NameValueCollection fields = new NameValueCollection();
		public void AddField(string fieldName, string value) { fields.Add(fieldName, value); }
	}

	public class WWW : IDisposable
	{
		public static Dictionary<string, string> hostMap = (Environment.GetEnvironmentVariable("WWW_HOST_MAP") ?? "")
			.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);

		public readonly byte[] bytes;
		public readonly string error;
		public string text { get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); } }

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			foreach (KeyValuePair<string, string> map in hostMap)
				if (url.StartsWith(map.Key)) url = map.Value + url.Substring(map.Key.Length);
			try
			{
				using (WebClient client = new WebClient())
					bytes = form == null ? client.DownloadData(url) : client.UploadValues(url, form.fields);
			}
			catch (WebException e) { error = e.Message; }
		}

		// The request is over when the constructor returns, so nothing is left to release.
		public void Dispose() { }
	}
}
