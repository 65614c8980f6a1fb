using System.IO;

namespace DaldeVio
{
	/// <summary>
	/// Copies a folder tree into another one, creating the folders on the way. A missing source
	/// folder copies nothing.
	/// </summary>
	public static class CopyDir
	{
		public static void Copy(string sourceDir, string targetDir)
		{
			if (!Directory.Exists(sourceDir)) return;
			Directory.CreateDirectory(targetDir);
			foreach (string file in Directory.GetFiles(sourceDir))
				File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)), true);
			foreach (string dir in Directory.GetDirectories(sourceDir))
				Copy(dir, Path.Combine(targetDir, Path.GetFileName(dir)));
		}
	}
}
