// Stand-in for the native ZipUtil plug-in: hands on to System.IO.Compression, overwriting what is there.
using System.IO;
using System.IO.Compression;

public static class ZipUtil
{
	public static void Unzip(string zipFilePath, string location)
	{
		using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
			foreach (ZipArchiveEntry entry in archive.Entries)
				entry.ExtractToFile(Path.Combine(location, entry.FullName), true);
	}
}
