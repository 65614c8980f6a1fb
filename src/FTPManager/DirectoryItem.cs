using System;

namespace FTPManager
{
  /// <summary>
  /// One line of a LIST answer in the Unix form, e.g.
  /// "-rw-r--r--    1 1000     1000         1234 Dec 14 09:30 video.mp4".
  /// </summary>
  public class DirectoryItem
  {
    public bool   isFile;
    public bool   isDir;
    public string name = string.Empty;
    public long   size;

    public DirectoryItem(string listLine)
    {
      string[] parts = listLine.Split(new[] { ' ' }, 9, StringSplitOptions.RemoveEmptyEntries);
      if (parts.Length < 9)
        return;
      isDir  = parts[0][0] == 'd';
      isFile = parts[0][0] == '-';
      long.TryParse(parts[4], out size);
      name   = parts[8];
    }
  }
}
