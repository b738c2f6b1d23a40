/*
 * Saves downloaded bytes under Documents in the persistent data folder, creating that folder first
 * and overwriting any file with the same name.
 */
using System.IO;
using UnityEngine;

namespace BrineRix
{
	public static class DownloadData
	{
		/// <summary>Writes the bytes to persistentDataPath/Documents/fileName.</summary>
		public static void BinarySaver(string fileName, byte[] data)
		{
			string folder = Application.persistentDataPath + "/Documents/";
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(folder + fileName, data);
		}
	}
}
