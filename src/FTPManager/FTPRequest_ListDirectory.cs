/*
 * Lists one FTP folder with LIST and collects its entries into the directories dictionary, keyed
 * by entry name and filtered to files, folders or both. The constructor records which kinds to
 * keep. Start sends the request for mUri itself. The asynchronous callback parses each returned
 * line into a DirectoryItem, then finishes through SetFinish or SetFinishWithError. The dictionary
 * is complete only after that finish.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;

namespace FTPManager
{
  public class FTPRequest_ListDirectory : FTPRequest
  {
    /// <summary>
    /// Set once by the constructor and read for every listed line; with both false the dictionary
    /// stays empty even on success.
    /// </summary>
    private bool mReturnFiles;
    private bool mReturnDirectories;

    /// <summary>
    /// Add throws on a name already present, for example a file and a folder sharing a name when
    /// both kinds are kept.
    /// </summary>
    public Dictionary<string, DirectoryItem> directories = new Dictionary<string, DirectoryItem>();

	  public FTPRequest_ListDirectory(string _ftpSourceFilePath, string _userName, string _password, Action<bool, FTPRequest> callback, bool returnFiles, bool returnDirectories) :
    base(eTypeReqest.ListDirectoryDetails, _ftpSourceFilePath, _userName, _password, callback)
    {
      mReturnFiles        = returnFiles;
      mReturnDirectories  = returnDirectories;
    }

    public override void  Process()
    {
      switch (mState)
      {
          case eState.Nothing: { } break;
          case eState.Processing: { } break;
          case eState.CallbackMustBeSent: { } break;
          case eState.Finish: { } break;
      }

      base.Process();
    }


    public override void  Stop()
    {
    }

    public override void Start()
    {
      mRequest              = FTPManager.CreateFtpWebRequest(mUri, mUserName, mPassword, true);
      mRequest.Method       = "LIST";
      mRequest.BeginGetResponse(
      (IAsyncResult result) =>
      {
          FtpWebRequest req = (FtpWebRequest)result.AsyncState;

          bool success = false;
          try{

            mResponse    = (FtpWebResponse)mRequest.EndGetResponse(result);
            success      = true;

            var streamReader   = new StreamReader(mResponse.GetResponseStream());
            string line        = streamReader.ReadLine();

            // Reading ends at the end of the stream or at the first empty line.
            while (!String.IsNullOrEmpty(line))
            {
                DirectoryItem directoryItem = new DirectoryItem(line);

                // An entry that DirectoryItem marks as neither a file nor a folder is dropped.
                if(directoryItem.isDir  && mReturnDirectories)
                {
                    directories.Add(directoryItem.name, directoryItem);
                }
                if(directoryItem.isFile && mReturnFiles)
                {
                    directories.Add(directoryItem.name, directoryItem);
                }

                line = streamReader.ReadLine();
            }
            streamReader.Close();
            mResponse.Close();
          }
          catch (WebException ex)
          {
            FtpWebResponse responseX = (FtpWebResponse)ex.Response;
            if (responseX != null && responseX.StatusCode == FtpStatusCode.ServiceNotAvailable)
            {
              UnityEngine.Debug.LogError("ListDirectory ServiceNotAvailable on " + mUri);
              success = false;
            }
            // A file-unavailable answer, such as for a folder that does not exist, finishes
            // without error and with no entries, the same result an empty folder gives.
            if (responseX != null && responseX.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
              success = true;
            }
            if (mResponse!=null)
            {
              mResponse.Close();
            }
            mResponse = null;
          }

          if(success)
            SetFinish();
          else
            SetFinishWithError();
      }
      , mRequest);
    }
  }
}
