/*
 * Test screen that drives HTTP transfers from buttons: reading a remote file's size, downloading
 * it, pausing, resuming it into a local file, deleting that file and uploading a local image.
 * Start wires each button to a handler, and most handlers read the URL from the input field. A
 * handler disables its own button, logs to the infos text and re-enables the button in its
 * completion callback. Progress callbacks move the gauge. Pause stops whatever is held in mRequest
 * and mFileDownload.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class HttpTest : MonoBehaviour
{
    public Button   getSizeButton;
    public Button   startButton;
    public Button   pauseButton;
    public Button   repriseButton;
    public Button   deleteFileButton;
    public Button   uploadFileButton;

    public InputField   inputfieldUrl;
    public Image        gauge;
    public Image        imageFinale;
    public Text         infos;
    // Where the upload button sends Test3.png; the debug start points it at the server stand-in.
    public string       uploadUrl = "http://www.upload-server.example/A/receive.php";

    /// <summary>
    /// Shared by StartUpload and StartDownload, so it holds whichever of the two was started last,
    /// and that is the one Pause stops.
    /// </summary>
    private RequestManagerUNet.cRequest       mRequest;
    /// <summary>
    /// Set by Reprise and stopped by Pause alongside mRequest.
    /// </summary>
    private FileRequestManager.cFileDownload  mFileDownload;
    private UnityEngine.Networking.UnityWebRequest mReq;
    

    void Start()
    {
      getSizeButton.onClick.AddListener(()=>
      {
        GetSize(inputfieldUrl.text);
      });
      startButton.onClick.AddListener(()=>
      {
        StartDownload(inputfieldUrl.text);
      });
      pauseButton.onClick.AddListener(()=>
      {
        Pause(inputfieldUrl.text);
      });
      repriseButton.onClick.AddListener(()=>
      {
        Reprise(inputfieldUrl.text);
      });
      deleteFileButton.onClick.AddListener(()=>
      {
        try
        {
          // Deletes Test.jpg in the data folder, the path that StartDownload and Reprise write. A
          // missing file is skipped silently, and other failures are only logged.
          if(File.Exists(Application.dataPath + "/Test.jpg"))
          {
            File.Delete(Application.dataPath + "/Test.jpg");
            AddLineInfo("File Deleted");
          }
        }
        catch (System.Exception ex)
        {
          Debug.LogError(ex.Message);
        }
      });
      uploadFileButton.onClick.AddListener(()=>
      {
        StartUpload(Application.dataPath + "/Test3.png", uploadUrl);
      });
      // The gauge is a fill amount from 0 to 1; it is reset here and set to 1 when a transfer
      // completes.
      gauge.fillAmount = 0;
    }

    void Update()
    {
      
    }
    
    private void StartUpload(string pathname, string url)
    {
      uploadFileButton.enabled = false;
      AddLineInfo("START UPLOAD");
      byte[] fileData = null;
      // If the file cannot be read, the error is logged and the PUT below is still issued with
      // fileData left null.
      try
      {
        fileData = File.ReadAllBytes(pathname);
      }
      catch (System.Exception ex)
      {
        Debug.LogError(ex.Message);
      }

      mRequest = RequestManagerUNet.PUT(url, fileData, null,
        (RequestManagerUNet.cRequest req) =>
        {
            switch(req.mResult)
            {
              case RequestManagerUNet.eRequestResult.Complete:
              {
                AddLineInfo("Complete");
                gauge.fillAmount = 1.0f;
              }break;
              case RequestManagerUNet.eRequestResult.Aborded:
              {
                AddLineInfo("Aborded");
              }break;
              case RequestManagerUNet.eRequestResult.Error:
              {
                AddLineInfo("Error");
              }break;
            }
            // The button comes back after any result, so another upload can be started even after
            // an error or abort.
            uploadFileButton.enabled = true;
        },
        (RequestManagerUNet.cRequest req) =>
        {
          gauge.fillAmount = req.www.uploadProgress;
        });
    }

    private void GetSize(string url)
    {
      getSizeButton.enabled = false;
      AddLineInfo("GET SIZE");

      RequestManagerUNet.GetFileSize(url, (bool res, int size, bool acceptRange) =>
      {
        if(res)
        {
          AddLineInfo("FileSize=" + size + " Accept Range=" + acceptRange);
        }
        else
        {
          AddLineInfo("Error Request");
        }
        getSizeButton.enabled = true;
      });
    }

    private void StartDownload(string url)
    {
      startButton.enabled = false;
      AddLineInfo("START DOWNLOAD");

      mRequest = RequestManagerUNet.GET(url, null,
        (RequestManagerUNet.cRequest req) =>
        {
            switch(req.mResult)
            {
              case RequestManagerUNet.eRequestResult.Complete:
              {
                AddLineInfo("Complete");
                gauge.fillAmount = 1.0f;
              }break;
              // Only an aborted download is saved: the bytes received so far go to Test.jpg, the
              // same path Reprise passes to FileDownload. A complete download is reported but not
              // written.
              case RequestManagerUNet.eRequestResult.Aborded:
              {
                AddLineInfo("Aborded");
                File.WriteAllBytes(Application.dataPath + "/Test.jpg", req.www.downloadHandler.data);
                AddLineInfo("Write in file: " + req.www.downloadHandler.data.Length);
              }break;
              case RequestManagerUNet.eRequestResult.Error:
              {
                AddLineInfo("Error");
              }break;
            }
            startButton.enabled = true;
        },
        (RequestManagerUNet.cRequest req) =>
        {
          gauge.fillAmount = req.www.downloadProgress;
        });
    }

    private void Pause(string url)
    {
      AddLineInfo("PAUSE");
      
      // The two checks are independent, so one press stops a running GET or PUT and a running
      // resumed download together.
      if(mRequest != null)
      {
        mRequest.Stop();
      }

      if(mFileDownload != null)
      {
        mFileDownload.Stop();
      }
    }

    private void Reprise(string url)
    {
      repriseButton.enabled = false;

      AddLineInfo("REPRISE");

      // The callback treats any result other than Error as done, Aborded included, which only adds
      // a note to the message.
      mFileDownload = FileRequestManager.FileDownload(url, Application.dataPath + "/Test.jpg", true,
        (FileRequestManager.eRequestResult res, string err) 
        => {
          if(res != FileRequestManager.eRequestResult.Error)
          {
            AddLineInfo("REPRISE OK" + (res == FileRequestManager.eRequestResult.Aborded ? " but user ABORDED" : string.Empty));
          }
          else
          {
            AddLineInfo("REPRISE error: " + err);
          }
          repriseButton.enabled = true;
        },
        (float partProgress, float fileTotalProgress) 
        => {
          // Only fileTotalProgress drives the gauge; the per-part progress is ignored.
          gauge.fillAmount = fileTotalProgress;;
        });
    }

    private void AddLineInfo(string line)
    {
      // Each message goes on a new line below the earlier ones; nothing is ever removed.
      infos.text = infos.text + "\n" + line;
    }
}
