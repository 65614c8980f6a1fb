/*
 * Describes one language version of a content: its local folder, its server URI and the files that
 * make it up. A video is always included, plus an XML file for tagged videos. Per-file state lives
 * in ContentFileState objects keyed by file type, and this class combines them into progress,
 * readiness and error checks. Its own state and type, with one line per file, persist in an info
 * file in the language folder. The constructor reads that file back, so an interrupted download
 * comes back as paused. A download runs as one named asynchronous main task with a sub-task per
 * file, and on success it updates the shared contents file through ContentsManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using MimeVex;
using AldaRix;
using JsonFx.Json;
using ContentSystem;

namespace ContentSystem
{
    public class LocalizedContentDesc
    {
        /// <summary>
        /// Process turns Nothing into CanBeDonwloaded, and StartDownload sets Downloading.
        /// Main-task completion then sets Ready or DownloadPaused. CleanLocalContent returns to
        /// CanBeDonwloaded or Nothing. Members are saved by name in the info file, so renaming one
        /// stops existing files from parsing.
        /// </summary>
        public enum eState
        {
            Nothing,
            Downloading, // = 1
            DownloadPaused, // = 2
            Ready, // = 3
            Corrupted,
            CanBeDonwloaded,
            Error
        };
        /// <summary>
        /// TaggedVideo adds an XML file to the pack. Corrupted and Unknow make StartDownload refuse
        /// to run.
        /// </summary>
        public enum eType
        {
            Unknow,
            TaggedVideo,
            VideoOnly,
            Corrupted
        };
        /// <summary>
        /// Must be non-null: the constructor reads its folder, URI and code, and SetState reads its
        /// menu item.
        /// </summary>
        public ContentDesc mContentDesc;
        public UnityEngine.SystemLanguage mSystemLanguage;
        public string libelle;
        public eType mType;
        public eState mState;
        public eContentFromType mFromType; // origine : base locale ou base externe
        /// <summary>
        /// Reset to 0 on every SetState. This class does not advance it.
        /// </summary>
        public float mElapsedTime;
        public string mDataPath;
        public string mUri;
        /// <summary>
        /// Fraction from 0 to 1 produced by ComputeDownloadProgression. It is refreshed in the
        /// constructor and in CleanLocalContent.
        /// </summary>
        public float mDownloadProgression;
        public string pathVideo;
        public string pathFvo;
        public long mp4_last_updated;
        public long fvo_last_updated;
        /// <summary>
        /// Receives the parent's date when every file becomes Ready and is cleared by
        /// CleanLocalContent. It is saved in the contents file, not in the info file.
        /// </summary>
        public string dateOfLocalContent;

        /// <summary>
        /// Dictionary enumeration order here is the order in which file lines are written to and
        /// read from the info file.
        /// </summary>
        public Dictionary<eContentFileType, ContentFileState> mFileOfPack = new Dictionary<eContentFileType, ContentFileState>();
        /// <summary>
        /// constructor
        /// </summary>
        public LocalizedContentDesc(eContentFromType fromType, UnityEngine.SystemLanguage _systemLanguage, ContentDesc _contentDesc, string _libelle, eType _type, string _pathVideo, string _pathFvo, long _mp4_last_updated, long _fvo_last_updated, string _dateOfLocalContent)
        {
            mFromType = fromType;
            mSystemLanguage = _systemLanguage;
            mContentDesc = _contentDesc;
            mType = _type;
            libelle = _libelle;
            pathVideo = _pathVideo;
            pathFvo = _pathFvo;
            mp4_last_updated = _mp4_last_updated;
            fvo_last_updated = _fvo_last_updated;
            dateOfLocalContent = _dateOfLocalContent;
            // External content lives in a language-named subfolder of the parent's folder; a
            // parent folder X with French gives "X/French/". For other content, the folder is that
            // of pathVideo.
            if(mFromType == eContentFromType.External)
            {
                mDataPath = mContentDesc.mDataPath + "/" + mSystemLanguage + "/";
            }
            else
            {
                mDataPath = Path.GetDirectoryName(pathVideo) + "/";
            }
            string host = MimeVex.Settings.GetHostServerHttp();
            mUri = mContentDesc.mUri + "/" + mSystemLanguage + "/";

            
            // The pack holds one entry, or two for TaggedVideo. That fixes the expected info file
            // length at two or three lines.
            mFileOfPack.Add(eContentFileType.Video, new ContentFileState(eContentFileType.Video, mContentDesc.code + "/" + mSystemLanguage , host));
            if (mType == eType.TaggedVideo)
            {
                mFileOfPack.Add(eContentFileType.Xml, new ContentFileState(eContentFileType.Xml, mContentDesc.code + "/" + mSystemLanguage, host));
            }
            // Sets a default state before ReadInfoFile, which keeps it when the info file is
            // missing or rejected.
            SetState(eState.Nothing);
            ReadInfoFile();
            // A saved Downloading state means the app stopped mid-download while no task is
            // running now. It becomes DownloadPaused and is saved at once. Other saved states are
            // kept as read.
            switch (mState)
            {
                case eState.Downloading:
                    SetState(eState.DownloadPaused);
                    RecordInfoFile();
                    break;
                case eState.DownloadPaused:
                    break;
                case eState.Error:
                    break;
                case eState.Nothing:
                    break;
                case eState.Ready:
                    break;
            }
            mDownloadProgression = ComputeDownloadProgression();
            // A Ready state is checked against the files on disk, and a missing file clears the
            // whole language version.
            CheckLocalIntegrity();
        }
        public void Process()
        {
            // Nothing moves on to CanBeDonwloaded on the first tick. While Downloading, each file
            // is ticked and the menu item refreshed every frame. Other states do nothing here.
            switch (mState)
            {
                case eState.Nothing:
                    SetState(eState.CanBeDonwloaded);
                    break;
                case eState.Downloading:
                    foreach (KeyValuePair<eContentFileType, ContentFileState> entry in mFileOfPack)
                    {
                        entry.Value.Process();
                    }
                    if (mContentDesc.mItemMenu != null)
                    {
                        mContentDesc.mItemMenu.UpdateDisplay();
                    }
                    break;
            }
        }
        public void OnQuit()
        {
            // Saves the info file only while Downloading. The next constructor then sees
            // Downloading and switches it to DownloadPaused.
            switch (mState)
            {
                case eState.Downloading:
                    RecordInfoFile();
                    break;
                default:
                    break;
            }
        }

        public void StartDownload()
        {
            // The name depends on code and language, so only one download per language version can
            // be registered. A second call while it exists returns with no effect.
            string mainTaskName = "LocalizedContentDesc_GetAllFilesOfPack_" + mContentDesc.code + "_" + mSystemLanguage;
            if (AsynchronousTaskManager.mTaskDic.ContainsKey(mainTaskName))
            {
                return;
            }
            if (mType == eType.Corrupted || mType == eType.Unknow)
            {
                LogManager.LogError(eLogCat.ContentsManager + string.Empty, "StartDownload impossible car le type actuel est : " + mType, true);
                EventsManagerLecteur.OnUserStartDownloadOnBadContent(this);
                return;
            }
            // The Downloading state is saved before any work starts, so a quit during the download
            // can be detected on the next start.
            SetState(eState.Downloading);
            RecordInfoFile();
            mContentDesc.mItemMenu.UpdateDisplay();
            Debug.Log("StartDownload Content : ");

            AsynchronousTaskManager.CreateMainTask(mainTaskName, false);
            foreach (KeyValuePair<eContentFileType, ContentFileState> entry in mFileOfPack)
            {
                ContentFileState fs = entry.Value;
                // Each sub-task is keyed by file name and starts its file's download once. It
                // returns StopCallbackButNotTerminate so it stays alive until the file's
                // completion callback asks to end it.
                AsynchronousTaskManager.AddSubTask(mainTaskName, fs.filename,
                    delegate (AsynchronousTaskManager.cSubItem subTask, int frameCount, float elapsedTime, object datas)
                    {
                        fs.StartDownload(delegate (bool res)
                        {
                            AsynchronousTaskManager.AskToTerminateSubTask(mainTaskName, subTask.id);
                            mContentDesc.mItemMenu.UpdateDisplay();
                        }
                        );
                        return AsynchronousTaskManager.eSubTaskReturn.StopCallbackButNotTerminate;
                    }
                );
            }

            // Runs after every sub-task has ended. Any Corrupted file takes the error path. If all
            // files are Ready, the state becomes Ready, the parent's date is stored and the
            // contents file rewritten. Otherwise, for example with a file still Downloading, the
            // state becomes DownloadPaused.
            AsynchronousTaskManager.StartMainTask(mainTaskName, delegate (string subTaskId)
            {
                if (!AtLeastOneFileError())
                {
                    if (AllFileAreReady())
                    {
                        SetState(eState.Ready);
                        dateOfLocalContent = mContentDesc.date;
                        string str = dateOfLocalContent;
                        ContentsManager.WriteContenuFile();

                    }
                    else
                    {
                        SetState(eState.DownloadPaused);
                    }
                }
                else
                {
                    // Error is set first. CleanLocalContent then deletes the files and moves the
                    // state to CanBeDonwloaded, or to Nothing for Corrupted or Unknow types. So
                    // the saved state after a failure is not Error.
                    EventsManagerLecteur.OnLoadContentsError(this);
                    SetState(eState.Error);
                    CleanLocalContent();
                }
                RecordInfoFile();
                mContentDesc.mItemMenu.UpdateDisplay();
            }
            );
        }

        public void PauseDownload()
        {
            // Acts only while Downloading: it kills the registered main task, if any, then pauses
            // each file. mState itself is not changed here.
            if (GetState() == eState.Downloading)
            {
                string mainTaskName = "LocalizedContentDesc_GetAllFilesOfPack_" + mContentDesc.code + "_" + mSystemLanguage;
                if (AsynchronousTaskManager.mTaskDic.ContainsKey(mainTaskName))
                {
                    AsynchronousTaskManager.KillMainTask(mainTaskName, true);
                }

                foreach (KeyValuePair<eContentFileType, ContentFileState> entry in mFileOfPack)
                {
                    ContentFileState fs = entry.Value;
                    fs.PauseDownload();
                }
            }
        }

        /// <summary>
        /// Delete local content /////////!!!!!!!!! ca n'est pas Content mais juste le langage de Content !!!!!!!!!!!
        /// </summary>
        public void CleanLocalContent()
        {
            // The state is reset first: Corrupted and Unknow types go to Nothing, others to
            // CanBeDonwloaded so they can be fetched again.
            if (mType == eType.Corrupted || mType == eType.Unknow)
            {
                SetState(eState.Nothing);
            }
            else
            {
                SetState(eState.CanBeDonwloaded);
            }
            // The info file and each pack file are deleted in separate try blocks. A failure shows
            // a dialog but does not stop the rest, and every ContentFileState is reset even if its
            // delete failed.
            try
            {
                if (File.Exists(mDataPath + "/" + MimeVex.Settings.LecteurContent_InfoFilename))
                {
                    File.Delete(mDataPath + "/" + MimeVex.Settings.LecteurContent_InfoFilename);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("CleanLocalContent: " + e.Message);
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_MSG_010"));
            }
            foreach (KeyValuePair<eContentFileType, ContentFileState> entry in mFileOfPack)
            {
                ContentFileState fs = entry.Value;
                try
                {
                    if (File.Exists(fs.localpathname))
                    {
                        File.Delete(fs.localpathname);
                    }
                    fs.localFileExist = false;
                }
                catch (Exception e)
                {
                    Debug.LogError("CleanLocalContent: " + e.Message);
                    DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_MSG_010"));
                }
                fs.ResetAfterDeleteLocalFile();
            }
            // The info file is rewritten with the reset state, so the next constructor reads it
            // instead of finding no file. The date is cleared and the contents file rewritten, so
            // the list on disk no longer shows this language as local.
            mDownloadProgression = ComputeDownloadProgression();
            RecordInfoFile();
            dateOfLocalContent = string.Empty;
            ContentsManager.WriteContenuFile();
            if (mContentDesc.mItemMenu != null)
            {
                mContentDesc.mItemMenu.UpdateDisplay();
            }
        }
        public void CheckLocalIntegrity()
        {
            // Only Ready is checked. Any file without a local copy triggers CleanLocalContent and
            // an error log. Other states are not compared with the disk.
            if (mState == eState.Ready)
            {
                foreach (KeyValuePair<eContentFileType, ContentFileState> entry in mFileOfPack)
                {
                    ContentFileState fs = entry.Value;
                    if (!fs.localFileExist)
                    {
                        CleanLocalContent();
                        LogManager.LogError(eLogCat.ContentsManager+string.Empty,"CheckLocalIntegrity: Une incoherence a été détectée, l'ensemble du content a donc été supprimé.", true);
                    }
                }
            }
        }
        public bool AllFileAreDownLoaded()
        {
            // True when no file is still Downloading. Paused, corrupted or ready files all count,
            // and an empty pack gives true.
            foreach (KeyValuePair<eContentFileType, ContentFileState> entry in mFileOfPack)
            {
                ContentFileState fs = entry.Value;
                if (fs.mState == ContentFileState.eState.Downloading)
                {
                    return false;
                }
            }
            return true;
        }
        public bool AllFileAreReady()
        {
            // A single file that is not Ready, such as one still Downloading or Corrupted, gives
            // false.
            foreach (KeyValuePair<eContentFileType, ContentFileState> entry in mFileOfPack)
            {
                ContentFileState fs = entry.Value;
                if (fs.mState != ContentFileState.eState.Ready)
                {
                    return false;
                }
            }
            return true;
        }
        public bool AtLeastOneFileError()
        {
            // Only Corrupted counts as an error. Any other file state is treated as non-failing.
            foreach (KeyValuePair<eContentFileType, ContentFileState> entry in mFileOfPack)
            {
                ContentFileState fs = entry.Value;
                if (fs.mState == ContentFileState.eState.Corrupted)
                {
                    return true;
                }
            }
            return false;
        }
        public float ComputeDownloadProgression()
        {
            if(mFromType == eContentFromType.Internal)
            {
                return 1f;
            }
            //Pour un contentFromType.Internal on a toujours 100%

            long byteToDownload = 0;
            long byteDownloaded = 0;
            // Example: video at 900 of 1000 bytes and XML at 100 of 200 give 1000 / 1200 ≈ 0.83.
            foreach (KeyValuePair<eContentFileType, ContentFileState> entry in mFileOfPack)
            {
                ContentFileState fs = entry.Value;
                byteToDownload += fs.byteToDownload;
                byteDownloaded += fs.byteDownloaded;
            }
            // With no known sizes the result is 0, which also avoids dividing by zero.
            if (byteToDownload == 0)
            {
                return 0f;
            }
            return (float)byteDownloaded / (float)byteToDownload;
        }

        /// <summary>
        /// The first line is state and type by enum name, joined by ';'. One line per pack file
        /// follows, from GetStringLineInfo in dictionary order. The folder is created if needed. A
        /// write failure shows a dialog and is not thrown.
        /// </summary>
        public void RecordInfoFile()
        {
            string pathname = mDataPath + "/" + MimeVex.Settings.LecteurContent_InfoFilename;
            if (!System.IO.Directory.Exists(mDataPath))
            {
                // Try to create the directory.
                System.IO.Directory.CreateDirectory(mDataPath);
            }
            string fileContent = string.Empty
                            + mState + ";" + mType;


            int p = 0;
            foreach (KeyValuePair<eContentFileType, ContentFileState> entry in mFileOfPack)
            {
                fileContent += "\n" + entry.Value.GetStringLineInfo();
                p++;
            }
            try
            {
                System.IO.File.WriteAllText(pathname, fileContent);
            }
            catch (Exception)
            {
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_023") + "\nContentSystem.LocalizedContentDesc.RecordInfoFile");
            }
        }
        /// <summary>
        /// A missing file leaves the state set before the call. The whole file is rejected, with a
        /// log, when its line count differs from pack size + 1 or the first line lacks exactly two
        /// fields.
        /// </summary>
        public void ReadInfoFile()
        {
            try
            {
                string pathname = mDataPath + "/" + MimeVex.Settings.LecteurContent_InfoFilename;
                if (System.IO.File.Exists(pathname))
                {
                    string[] lines = System.IO.File.ReadAllLines(pathname);
                    // A TaggedVideo pack has video and XML files, so three lines are expected; a
                    // VideoOnly pack expects two.
                    if (lines.Length != mFileOfPack.Count + 1)
                    {
                        LogManager.LogError(eLogCat.ContentsManager + string.Empty, "ReadInfoFile: Le nombr ede ligens du fichier ne correspond pas à ce qui est attendu (" + (mFileOfPack.Count + 1) + ") : " + lines.Length, true);
                        return;
                    }
                    int p = 0;
                    string[] param = lines[p].Split(';');
                    if (param.Length != 2)
                    {
                        LogManager.LogError(eLogCat.ContentsManager + string.Empty, "ReadInfoFile: Pas le bon nombre de parametres en 1ere ligne de ce fichier: " + lines[p], true);
                        return;
                    }
                    mState = (eState)Enum.Parse(typeof(eState), param[0]);
                    // The saved type replaces the constructor's type. The pack was already built
                    // from the constructor's type and is not rebuilt here.
                    mType = (eType)Enum.Parse(typeof(eType), param[1]);
                    p++;
                    foreach (KeyValuePair<eContentFileType, ContentFileState> entry in mFileOfPack)
                    {
                        ContentFileState fs = entry.Value;

                        param = lines[p].Split(';');
                        // Each file line needs four fields and must start with that file's name.
                        // Only its state and byte count are taken, and mismatched lines are logged
                        // and skipped. A bad enum or number throws into the catch below. Values
                        // assigned before that failure stay.
                        if (param.Length == 4)
                        {
                            if (fs.filename == param[0])
                            {
                                fs.mState = (ContentFileState.eState)Enum.Parse(typeof(ContentFileState.eState), param[1]);
                                fs.byteToDownload = Int32.Parse(param[2]);
                            }
                            else
                            {
                                LogManager.LogError(eLogCat.ContentsManager + string.Empty, "ReadInfoFile: Cette ligne ne correspond pas a la description du fichier attendu (" + fs.filename + ") : " + lines[p], true);
                            }
                        }
                        else
                        {
                            LogManager.LogError(eLogCat.ContentsManager + string.Empty, "ReadInfoFile: Pas le bon nombre de parametres dans une ligne de ce fichier: " + lines[p], true);
                        }
                        p++;
                    }
                }
            }
            catch (Exception)
            {
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_023") + "\nContentSystem.ReadInfoFile");
            }
        }


        public string GetVideoPathname()
        {
            return "truc";
        }
        public string GetFvoPathname()
        {
            return "truc";
        }
        public bool IsAvailableLanguage(string lang)
        {
            return true;
        }

        /// <summary>
        /// Same file lines as the info file, but the first line holds only the state, without the
        /// type.
        /// </summary>
        public string GetDebugString()
        {
            string tmp = string.Empty;
            tmp += mState;
            foreach (KeyValuePair<eContentFileType, ContentFileState> entry in mFileOfPack)
            {
                tmp += "\n" + entry.Value.GetStringLineInfo();
            }
            return tmp;
        }
        public void SetState(eState st)
        {
            // The hooks run before mState is assigned, so they still see the old state. Nothing is
            // saved here; callers that need persistence call RecordInfoFile afterwards.
            OnExitState(mState);
            OnEnterState(st);
            mState = st;
            mElapsedTime = 0;
            if (mContentDesc.mItemMenu != null)
            {
                mContentDesc.mItemMenu.UpdateDisplay();
            }
        }
        public void OnExitState(eState exitedState)
        {
            switch (exitedState)
            {
                case eState.Downloading:
                    break;
            }
        }
        public void OnEnterState(eState enteredState)
        {
            switch (enteredState)
            {
                case eState.Downloading:
                    break;
                case eState.Ready:
                    break;
                default:
                    break;
            }
        }
        public eState GetState()
        {
            return mState;
        }

    }
}
