/*
 * Checks whether one remote file exists on an FTP server and reads its size. It lists the folder
 * that holds the file and scans the listing for a file entry with the same name. The constructor
 * derives the name to look for from mUri. Start sends a LIST request for the parent folder and
 * handles the answer asynchronously, filling fileExist and fileSize before ending through
 * SetFinish or SetFinishWithError. Process and Stop add nothing to the base request.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;

namespace FTPManager
{
  public class FTPRequest_FileExistAndGetFileSize : FTPRequest
  {
      /// <summary>
      /// Size taken from the matching listing entry; it stays 0 when no file entry matches.
      /// </summary>
      public Int64 fileSize;
      public bool fileExist;

      private string    nameToSearch;
      private Dictionary<string, DirectoryItem> directories = new Dictionary<string, DirectoryItem>();

	    public FTPRequest_FileExistAndGetFileSize(string _ftpSourceFilePath, string _userName, string _password, Action<bool, FTPRequest> callback) : base(eTypeReqest.FileExistAndGetFileSize, _ftpSourceFilePath, _userName, _password, callback)
      {
        fileSize    = 0;
        fileExist   = false;
        nameToSearch= Path.GetFileName(mUri);
      }

      public override void  Process()
      {
        // No state needs work of its own here; every call falls through to base.Process.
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
        // The listing is taken from the parent folder of mUri, and its entries are matched by
        // name.
        mRequest              = FTPManager.CreateFtpWebRequest(mUri.Substring(0, mUri.LastIndexOf('/') + 1), mUserName, mPassword, true);
        mRequest.Method       = "LIST";
        // The completion callback runs only when the server answers, so fileExist and fileSize are
        // final only once SetFinish or SetFinishWithError has been called.
        mRequest.BeginGetResponse(
        (IAsyncResult result) =>
        {
            FtpWebRequest req = (FtpWebRequest)result.AsyncState;

            bool success = false;
            try{

              mResponse    = (FtpWebResponse)mRequest.EndGetResponse(result);
              // Success only means the listing was received: a folder without the file still
              // finishes without error, with fileExist left false.
              success      = true;

              var streamReader   = new StreamReader(mResponse.GetResponseStream());
              string line        = streamReader.ReadLine();

              // Reading ends at the end of the stream or at the first empty line.
              while (!String.IsNullOrEmpty(line))
              {
                  DirectoryItem directoryItem = new DirectoryItem(line);

                  // Folders with the searched name are skipped; if several file entries matched,
                  // the last one's size would be kept.
                  if(directoryItem.isFile && directoryItem.name == nameToSearch)
                  {
                      fileExist = true;
                      fileSize  = directoryItem.size;
                  }

                  line = streamReader.ReadLine();
              }
              streamReader.Close();
              mResponse.Close();
            }
            catch (WebException ex)
            {
              FtpWebResponse responseX = (FtpWebResponse)ex.Response;
              // An unavailable service is logged. A file-unavailable answer, for example for a
              // missing folder, also ends as an error here, unlike in the directory listing
              // request.
              if (responseX != null && responseX.StatusCode == FtpStatusCode.ServiceNotAvailable)
              {
                UnityEngine.Debug.LogError("FileExist ServiceNotAvailable on " + mUri);
                success = false;
              }
              if (responseX != null && responseX.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
              {
                success = false;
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
