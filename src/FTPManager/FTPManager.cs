using System.Collections.Generic;
using System.Net;

namespace FTPManager
{
  /// <summary>
  /// The queue of FTP requests: at most mMaxRequests run at once, and Process, called each frame
  /// by the player, starts the waiting ones and sends the finished ones' callbacks.
  /// </summary>
  public static class FTPManager
  {
    static int mMaxRequests = 1;
    static readonly List<FTPRequest> mWaiting = new List<FTPRequest>();
    static readonly List<FTPRequest> mRunning = new List<FTPRequest>();

    public static void SetMaxRequestsSimulteneously(int max)
    {
      mMaxRequests = max;
    }

    public static FtpWebRequest CreateFtpWebRequest(string uri, string user, string pwd, bool keepAlive)
    {
      FtpWebRequest req = (FtpWebRequest)WebRequest.Create(uri);
      req.Credentials   = new NetworkCredential(user, pwd);
      req.KeepAlive     = keepAlive;
      req.UsePassive    = true;
      return req;
    }

    public static void AddRequest(FTPRequest req)
    {
      mWaiting.Add(req);
    }

    public static void Process()
    {
      while (mRunning.Count < mMaxRequests && mWaiting.Count > 0)
      {
        FTPRequest req = mWaiting[0];
        mWaiting.RemoveAt(0);
        mRunning.Add(req);
        req.SetProcessing();
        req.Start();
      }
      foreach (FTPRequest req in mRunning.ToArray())
      {
        req.Process();
        if (req.GetState() == FTPRequest.eState.Finish)
          mRunning.Remove(req);
      }
    }
  }
}
