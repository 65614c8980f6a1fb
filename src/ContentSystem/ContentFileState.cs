/*
 * Tracks one downloadable file of a content pack: its remote URL, its local path, the byte counts
 * and a download state. Creating or resetting an instance reads the local file's size from disk.
 * StartDownload moves to Downloading, asks the server for the file size, then starts a file
 * request whose completion sets Ready, DownloadPaused or Corrupted and calls the stored callback.
 * Process and GetDownloadProgression copy the running byte count from the active request;
 * PauseDownload stops it. GetStringLineInfo produces the line the pack info file stores for this
 * file.
 */
using UnityEngine;
using FTPManager;
using System.IO;
using MimeVex;
using System;

namespace ContentSystem
{
    public class ContentFileState
    {
        /// <summary>
        /// Corrupted is set when the size query or the download itself reports an error.
        /// </summary>
        public enum eState { Nothing, Downloading, DownloadPaused, Ready, Corrupted }

        public eState mState;
        /// <summary>
        /// Reset to zero on every SetState call.
        /// </summary>
        public float mElapsedTime;

        public eContentFileType mFileType;

        public string filename;
        public string folder;
        /// <summary>
        /// Built as data path, folder and file name; the remote url uses the same folder and file
        /// name under the host.
        /// </summary>
        public string localpathname;

        /// <summary>
        /// Expected total from the remote size query, while byteDownloaded is either the local
        /// file's length or the running count from the active request.
        /// </summary>
        public long byteToDownload;
        public long byteDownloaded;
        public bool localFileExist;

        public string remoteHost;
        public string url;

        /// <summary>
        /// Set while a request is running and cleared to null when that request reports completion
        /// or error.
        /// </summary>
        public FileRequestManager.cFileDownload fileDownload;
        /// <summary>
        /// Stored so the completion handler calls whatever callback StartDownload last received.
        /// </summary>
        public Action<bool> callback;
        
        public ContentFileState(eContentFileType _fileType, string _folder, string _remoteHost)
        {
            mFileType = _fileType;
            filename = Settings.GetFilenameByFileType(mFileType);
            folder = _folder;
            localpathname = Settings.LecteurDataPath + "/" + folder + "/" + filename;

            remoteHost = _remoteHost;
            url = remoteHost + "/" + folder + "/" + filename;

            // Reset looks at the disk, so a file already present starts with its length as
            // byteDownloaded.
            Reset();
        }

        /// <summary>
        /// Unlike ResetAfterDeleteLocalFile, this also clears byteToDownload.
        /// </summary>
        public void Reset()
        {
            mState = eState.Nothing;
            byteToDownload = 0;
            byteDownloaded = 0;

            // Check local File
            FileInfo fi = new FileInfo(localpathname);
            localFileExist = fi.Exists;
            if (localFileExist)
            {
                byteDownloaded = fi.Length;
            }
        }

        public void ResetAfterDeleteLocalFile()
        {
            mState = eState.Nothing;
            byteDownloaded = 0;

            // Check local File
            localFileExist = false;
            FileInfo fi = new FileInfo(localpathname);
            localFileExist = fi.Exists;
            if (localFileExist)
            {
                byteDownloaded = fi.Length;
            }
        }

        public void Process()
        {
            switch (mState)
            {
                case eState.Downloading:
                    if (fileDownload != null)
                    {
                        byteDownloaded = fileDownload.mTotalBytesRead;
                    }
                    break;
            }
        }

        /// <summary>
        /// Gives 0 when not downloading, when no request exists or when the expected size is zero;
        /// otherwise the fraction, for example 250 of 1000 bytes gives 0.25.
        /// </summary>
        public float GetDownloadProgression()
        {
            if(mState != eState.Downloading)
            {
                return 0;
            }
            if (fileDownload == null)
            {
                return 0;
            }

            byteDownloaded = fileDownload.mTotalBytesRead;

            if (byteToDownload == 0)
            {
                return 0f;
            }
            return (float)byteDownloaded / (float)byteToDownload;
        }

        public void ComputeByteToDownload(Action<bool, long> callback)
        {
            // The size is stored whether or not the query succeeded, before the callback receives
            // the result.
            RequestManagerUNet.GetFileSize(url, (bool res, int size, bool acceptRange) =>
            {
                if (!res)
                {
                    Debug.LogError("GetFileSize Error Request");
                }

                byteToDownload = size;
                Debug.Log("Size for " + filename + " : " + byteToDownload);

                if (callback != null)
                {
                    callback(res, size);
                }
            });
        }
        
        public void StartDownload(Action<bool> cbEnd)
        {
            Debug.Log("Start Download of file: " + folder + "/" + filename);

            this.callback = cbEnd;

            // The state changes before the size query, so a pause during the query is seen by the
            // guard in its callback.
            SetState(eState.Downloading);

            ComputeByteToDownload((bool res, long size) =>
            {
                // If the file was paused or changed state while the size was being fetched, the
                // download is not started.
                if(GetState() != eState.Downloading)
                {
                    return;
                }

                if(res)
                {
                    fileDownload = FileRequestManager.FileDownload(url, localpathname, true, (FileRequestManager.eRequestResult result, string err) =>
                    {
                        if (GetState() != eState.Downloading)
                        {
                            return;
                        }

                        // Any result other than Error counts as success: Complete gives Ready, any
                        // other result gives DownloadPaused, and both call the callback with true.
                        if (result != FileRequestManager.eRequestResult.Error)
                        {
                            byteDownloaded = fileDownload.mTotalBytesRead;

                            if (result == FileRequestManager.eRequestResult.Complete)
                            {
                                SetState(eState.Ready);
                            }
                            else
                            {
                                SetState(eState.DownloadPaused);
                            }

                            Debug.Log("End Download: " + filename);

                            if (callback != null)
                            {
                                callback(true);
                            }
                        }
                        else
                        {
                            byteDownloaded = fileDownload.mTotalBytesRead;

                            // An error marks the file Corrupted and reports false, keeping the
                            // bytes read so far in byteDownloaded.
                            SetState(eState.Corrupted);
                            Debug.Log("Error Download: " + filename);

                            if (callback != null)
                            {
                                callback(false);
                            }
                        }

                        fileDownload = null;

                    }, (float partProgress, float fileTotalprogress) =>
                    {
                    });
                }
                else
                {
                    // Without a remote size the download is skipped and the file is marked
                    // Corrupted.
                    SetState(eState.Corrupted);
                    Debug.LogError(eLogCat.ContentsManager + "    cFileState.StartDownload : enable to compute remote file size. Download avoid for " + folder + "/" + filename);

                    if (callback != null)
                    {
                        callback(false);
                    }
                }
            });
        }

        /// <summary>
        /// The byte count is captured before stopping; the state only moves to DownloadPaused if it
        /// was still Downloading.
        /// </summary>
        public void PauseDownload()
        {
            Debug.Log("Pause Ask   " + filename);
            if (fileDownload != null)
            {
                Debug.Log("Pause Exec !    " + filename);

                byteDownloaded = fileDownload.mTotalBytesRead;

                fileDownload.Stop();
            }

            if (GetState() == eState.Downloading)
            {
                SetState(eState.DownloadPaused);
            }
        }


        public string GetStringLineInfo()
        {
            // The four semicolon-separated fields match what ContentDesc.ReadInfoFile checks for.
            return filename + ";" + mState + ";" + byteToDownload + ";" + byteDownloaded;
        }

        //------------------------------
        // GESTION DES ETATS (STATE)

        public void SetState(eState st)
        {
            // No same-state check here, so setting the current state again still resets
            // mElapsedTime.
            OnExitState(mState);
            OnEnterState(st);

            mState = st;
            mElapsedTime = 0.0f;
        }

        public void OnExitState(eState exitedState)
        {
            switch (exitedState)
            {
                case eState.Nothing:
                    break;

                default:
                    break;
            }
        }

        public void OnEnterState(eState enteredState)
        {
            switch (enteredState)
            {
                case eState.Nothing:

                    break;
            }
        }

        public eState GetState()
        {
            return mState;
        }
    }
}
