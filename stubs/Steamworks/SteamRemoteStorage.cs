// Stand-in for Steamworks.NET's SteamRemoteStorage (Steam Cloud): files in persistentDataPath/steam/remote.
using System;
using System.IO;

namespace Steamworks
{
	public static class SteamRemoteStorage
	{
		private static string PathOf(string pchFile)
		{
			return Path.Combine(SteamLocal.Folder("remote"), Path.GetFileName(pchFile));
		}

		public static bool FileExists(string pchFile)
		{
			return File.Exists(PathOf(pchFile));
		}

		public static int GetFileSize(string pchFile)
		{
			string path = PathOf(pchFile);
			return File.Exists(path) ? (int)new FileInfo(path).Length : 0;
		}

		public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
		{
			string path = PathOf(pchFile);
			if (!File.Exists(path)) return 0;
			byte[] data = File.ReadAllBytes(path);
			int n = Math.Max(0, Math.Min(data.Length, Math.Min(cubDataToRead, pvData.Length)));
			Array.Copy(data, pvData, n);
			return n;
		}

		public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
		{
			if (pvData == null || cubData < 0 || cubData > pvData.Length) return false;
			// No quota or size limit is checked here, while Steam Cloud fails a write beyond the
			// app's quota.
			using (FileStream f = File.Create(PathOf(pchFile))) f.Write(pvData, 0, cubData);
			return true;
		}
	}
}
