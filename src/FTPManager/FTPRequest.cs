using System;
using System.Net;

namespace FTPManager
{
  /// <summary>
  /// One FTP request. A subclass does its work on a worker thread and ends it with SetFinish or
  /// SetFinishWithError; Process, called each frame on the main thread, then sends the callback.
  /// </summary>
  public abstract class FTPRequest
  {
    public enum eState { Nothing, Processing, CallbackMustBeSent, Finish }
    public enum eTypeReqest { FileExistAndGetFileSize, GetFileSize, ListDirectoryDetails }

    public eTypeReqest mType;
    protected string mUri;
    protected string mUserName;
    protected string mPassword;
    protected FtpWebRequest mRequest;
    protected FtpWebResponse mResponse;
    protected volatile eState mState = eState.Nothing;

    private Action<bool, FTPRequest> mCallback;
    private volatile bool mSuccess;

    public FTPRequest(eTypeReqest type, string uri, string user, string pwd, Action<bool, FTPRequest> cb)
    {
      mType     = type;
      mUri      = uri;
      mUserName = user;
      mPassword = pwd;
      mCallback = cb;
    }

    public eState GetState()
    {
      return mState;
    }

    internal void SetProcessing()
    {
      mState = eState.Processing;
    }

    public virtual void Start()
    {
    }

    public virtual void Stop()
    {
    }

    public virtual void Process()
    {
      if (mState != eState.CallbackMustBeSent)
        return;
      mState = eState.Finish;
      if (mCallback != null)
        mCallback(mSuccess, this);
    }

    protected void SetFinish()
    {
      mSuccess = true;
      mState   = eState.CallbackMustBeSent;
    }

    protected void SetFinishWithError()
    {
      mSuccess = false;
      mState   = eState.CallbackMustBeSent;
    }
  }
}
