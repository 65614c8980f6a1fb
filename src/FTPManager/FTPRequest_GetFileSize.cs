/*
 * Asks an FTP server for the size of one file with the SIZE command and stores the answer in
 * fileSize. Start sends the request asynchronously. The callback reads the size, closes the
 * response and ends the request through SetFinish or SetFinishWithError, so fileSize is meaningful
 * only after a successful finish.
 */
using System;
using System.Net;

namespace FTPManager
{
  public class FTPRequest_GetFileSize : FTPRequest
  {
      /// <summary>
      /// Stays 0 when the request fails, so 0 alone does not tell an empty file from a failure; the
      /// finish result has to be checked.
      /// </summary>
      public Int64 fileSize;
	    public FTPRequest_GetFileSize(string _ftpSourceFilePath, string _userName, string _password, Action<bool, FTPRequest> callback) : base(eTypeReqest.GetFileSize,
      _ftpSourceFilePath, _userName, _password, callback)
      {
        fileSize    = 0;
      }

      public override void  Process()
      {
        base.Process();
      }

      public override void  Stop(){
        
      }

      public override void  Start(){
        mRequest              = FTPManager.CreateFtpWebRequest(mUri, mUserName, mPassword, true);
        mRequest.Method       = "SIZE";

        mRequest.BeginGetResponse(
        (IAsyncResult result) =>
        {
            FtpWebRequest req = (FtpWebRequest)result.AsyncState;

            bool success = false;
            try
            {
                mResponse    = (FtpWebResponse)mRequest.EndGetResponse(result);
                // For a SIZE request the server's reported byte count arrives as the response's
                // ContentLength, not in a body.
                fileSize     = mResponse.ContentLength;
                success      = true;
                mResponse.Close();
            }
            catch (WebException ex)
            {
              FtpWebResponse responseX = (FtpWebResponse)ex.Response;
              // Both recognised status codes end as an error; only the unavailable service is also
              // logged.
              if (responseX != null && responseX.StatusCode == FtpStatusCode.ServiceNotAvailable)
              {
                UnityEngine.Debug.LogError("GetFileSize ServiceNotAvailable on " + mUri);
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
