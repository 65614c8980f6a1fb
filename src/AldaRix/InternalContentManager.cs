/*
 * Builds the list of contents that ship inside the application, one ContentDesc per content code,
 * with a localized entry for each video folder found under StreamingAssets. On Android those
 * folders cannot be read with System.IO, so Initialize first copies them to persistentDataPath
 * through web requests and sets mInitializationDone only after every copy sub-task has ended.
 * BuildInternalContentList then scans for video files, reads or creates each folder's
 * fvoinfo.fvoinf to get its code, language and themes, and marks every file as ready.
 * GetInternalContentList builds the list lazily on first use, and GetContentByCode merges folders
 * that share a code.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using ContentSystem;
using MimeVex;
using DaldeVio;

namespace AldaRix
{
    //--------------------------------------------------------------------
    //--------------------------------------------------------------------
    [Serializable]
    public class InternalContentInfo
    {
        public int id;
        /// <summary>
        /// Each new instance gets a fresh GUID-based code, so a folder's code stays the same across
        /// runs only because BuildInternalContentList writes the first one it makes to
        /// fvoinfo.fvoinf.
        /// </summary>
        public string code = "Code_"+System.Guid.NewGuid().ToString();
        public string date_maj = string.Empty;
        public string theme0 = string.Empty;
        public string theme1 = string.Empty;
        /// <summary>
        /// Stored as an enum name and read back with Enum.Parse, so it must match a SystemLanguage
        /// member exactly.
        /// </summary>
        public string langue = SystemLanguage.French.ToString();
        public string texte = string.Empty;
    }

    public class InternalContentManager
    {
        static List<ContentDesc> mInternalContent = new List<ContentDesc>();
        /// <summary>
        /// Set on other platforms at once, but on Android only from the callback of the last copy,
        /// so callers have to wait for it before building the list.
        /// </summary>
        public static bool mInitializationDone = false;

        //--------------------------------------------------------------------
        // FUNCTION
        //--------------------------------------------------------------------
        public static void Initialize()
        {
            mInitializationDone = false;
            // On Android, all file in Application.streamingAssetsPath are compressed
            // into the apk file. They cannot be read directly using a System.IO from the OS.
            // They are copied from StreamingAssets to persistentDataPath first.
            if (Application.platform == RuntimePlatform.Android)
            {
                CopyContentsInPersistantSpace(()=>{
                        mInitializationDone = true;
                    });
            }
            else
            {
                mInitializationDone = true;
            }
        }

        public static List<ContentDesc> GetInternalContentList()
        {
            // The list is built only when empty, so a scan that finds no videos is run again on
            // every call.
            if(mInternalContent.Count == 0)
            {
                BuildInternalContentList();
            }

            return mInternalContent;
        }

        public static void BuildInternalContentList()
        {
            mInternalContent.Clear();
            // Player sequence data is cleared before each scan.
            SequenceManager.CleanForPlayer();
            string path = Application.streamingAssetsPath;
            if (Application.platform == RuntimePlatform.Android)
            {
                path = Application.persistentDataPath + "/Contents";
            }
            // Check if folder exist
            if (!Directory.Exists(path))
            {
                Debug.LogError("Le folder StreamingAssets n'existe pas ! " + path);
                return ;
            }

            // Searches every subfolder for files with the video file name; each match's folder is
            // taken as one content version holding its description XML, thumbnail and
            // fvoinfo.fvoinf next to the video.
            string[] selectedVideo = Directory.GetFiles(path, Settings.GetFilenameByFileType(eContentFileType.Video), SearchOption.AllDirectories);
            foreach (string pathSelectedVideo in selectedVideo)
            {
                string directoryName = Path.GetDirectoryName(pathSelectedVideo);

                string filenameSv = Path.GetFileNameWithoutExtension(pathSelectedVideo);

                string pathSvDescription = directoryName + "/" + Settings.GetFilenameByFileType(eContentFileType.Xml);
                string pathSvSystemFile = directoryName + "/fvoinfo.fvoinf";
                string pathSvThumb = directoryName + "/" + Settings.GetFilenameByFileType(eContentFileType.Thumb);

                InternalContentInfo cInfo = new InternalContentInfo();

                // An existing info file is read back; otherwise the defaults, including the new
                // GUID code and French, are written, so the next scan finds the same code.
                if (File.Exists(pathSvSystemFile))
                {
                    TextReader reader = new StreamReader(pathSvSystemFile);
                    XmlSerializer sgSerializer = new XmlSerializer(typeof(InternalContentInfo));
                    cInfo = (InternalContentInfo)sgSerializer.Deserialize(reader);
                    reader.Close();
                }
                else
                {
                    TextWriter textWriter = new StreamWriter(pathSvSystemFile);
                    XmlSerializer sgSerializer = new XmlSerializer(typeof(InternalContentInfo));
                    sgSerializer.Serialize(textWriter, cInfo);
                    textWriter.Close();
                }

                // Check if Xml exist to determine if sv is TaggedVideo or simple VideoOnly
                bool isXmlExist;

                if (File.Exists(pathSvDescription))
                {
                    isXmlExist = true;
                }
                else
                {
                    isXmlExist = false;
                }

                // Folders whose info files share a code are merged into one ContentDesc, each
                // folder adding its own localized entry, usually one per language; the themes and
                // thumbnail come from whichever folder was found first.
                ContentDesc cItem = GetContentByCode(cInfo.code);

                if (cItem == null)
                {
                    cItem = new ContentDesc(eContentFromType.Internal, cInfo.code, cInfo.id, cInfo.date_maj, cInfo.theme0, cInfo.theme1, false);
                    mInternalContent.Add(cItem);

                    // Thumb
                    if(File.Exists(pathSvThumb))
                    {
                        cItem.mFileOfPack[eContentFileType.Thumb].mState = ContentFileState.eState.Ready;
                        cItem.BuildThumbSpriteByTextureFile(pathSvThumb);
                    }

                }

            
                // Throws ArgumentException if langue is not a SystemLanguage name, which stops the
                // scan for the remaining folders.
                SystemLanguage selectedLanguage = (SystemLanguage) Enum.Parse(typeof(SystemLanguage), cInfo.langue);
                string pathVideo = pathSelectedVideo;
                string pathXml = pathSvDescription;
                // File lengths stay 0 because these files are local and never downloaded.
                long fileLengthVideo = 0;
                long fileLengthXml = 0;

                LocalizedContentDesc.eType type = LocalizedContentDesc.eType.Unknow;
                if(isXmlExist)
                {
                    type = LocalizedContentDesc.eType.TaggedVideo;
                }
                else
                {
                    type = LocalizedContentDesc.eType.VideoOnly;
                }

                LocalizedContentDesc newLContent = cItem.AddLocalizedContent(eContentFromType.Internal, 
                    selectedLanguage,
                    cInfo.texte, 
                    type, 
                    pathVideo, 
                    pathXml, 
                    fileLengthVideo, 
                    fileLengthXml,
                    "Internal");
                // Entries are marked ready and fully downloaded, so nothing tries to fetch
                // internal content.
                newLContent.mState = LocalizedContentDesc.eState.Ready;
                newLContent.mDownloadProgression = 1f;
                newLContent.mFileOfPack[eContentFileType.Video].mState = ContentFileState.eState.Ready;
                // The XML entry is set only if the pack holds one, which VideoOnly content may
                // not.
                if (newLContent.mFileOfPack.ContainsKey(eContentFileType.Xml))
                {
                    newLContent.mFileOfPack[eContentFileType.Xml].mState = ContentFileState.eState.Ready;
                }
            }
        }

        public static void CopyFileFromUrl(string urlSource, string pathDest, Action cbEnd)
        {
            RequestManagerUNet.DownloadFile(
                urlSource,
                (res, buff, err) =>{
                    // cbEnd runs on success, on a failed write and on a failed download alike, so
                    // callers learn that the copy ended but not whether it worked.
                    if (res != RequestManagerUNet.eRequestResult.Error)
                    {
                        try
                        {
                            File.WriteAllBytes(pathDest, buff);
                            Debug.LogWarning("COPY to persistantPath [only Android] " + pathDest);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e);
                        }
    
                        if(cbEnd != null)
                            cbEnd();
                    }
                    else
                    {
                        if(cbEnd != null)
                            cbEnd();
                    }
                },
                (r)=>{
                });
        }

        public static void CopyContentsInPersistantSpace(Action cbEnd)
        {
            RequestManagerUNet.DownloadFile(
                Application.streamingAssetsPath+"/contents.mimevex",
                (res, buff, err) =>{
                    if (res != RequestManagerUNet.eRequestResult.Error)
                    {
                        string s = System.Text.Encoding.Default.GetString(buff);
                        string[] folderList = s.Split('\n');

                        string mainTask = "CopyAllContents";
                        // One main task holds four copy sub-tasks per folder, and its end callback
                        // below runs cbEnd.
                        AsynchronousTaskManager.CreateMainTask(mainTask, true);

                        foreach(string folderName in folderList)
                        {
                            if(folderName == string.Empty)
                                continue;

                            string dest = Application.persistentDataPath + "/Contents/" + folderName;
                            // Creates the full destination path, including the Contents folder,
                            // before any copy writes into it.
                            Directory.CreateDirectory(dest);

                            AsynchronousTaskManager.AddSubTask(mainTask, folderName + "_Video", (subTask, fc, et, o) =>
                            {
                                CopyFileFromUrl(Application.streamingAssetsPath + "/"+ folderName + "/" + Settings.GetFilenameByFileType(eContentFileType.Video),
                                     dest + "/" + Settings.GetFilenameByFileType(eContentFileType.Video),
                                     ()=>{
                                        AsynchronousTaskManager.AskToTerminateSubTask(mainTask, subTask.id);
                                    });
                                // The sub-task stays open after its callback returns and is closed
                                // only when the copy's own callback asks, which ties the main
                                // task's end to the real end of the downloads.
                                return AsynchronousTaskManager.eSubTaskReturn.StopCallbackButNotTerminate;
                            }, null);

                            AsynchronousTaskManager.AddSubTask(mainTask, folderName + "_Fvo", (subTask, fc, et, o) =>{
                                CopyFileFromUrl(Application.streamingAssetsPath + "/" + folderName + "/" + Settings.GetFilenameByFileType(eContentFileType.Xml),
                                    dest + "/" + Settings.GetFilenameByFileType(eContentFileType.Xml),
                                    ()=>{
                                        AsynchronousTaskManager.AskToTerminateSubTask(mainTask, subTask.id);
                                    });
                                    return AsynchronousTaskManager.eSubTaskReturn.StopCallbackButNotTerminate;
                            }, null);

                            AsynchronousTaskManager.AddSubTask(mainTask, folderName + "_Thunb", (subTask, fc, et, o) =>{
                                CopyFileFromUrl(Application.streamingAssetsPath + "/" + folderName + "/" + Settings.GetFilenameByFileType(eContentFileType.Thumb),
                                    dest + "/" + Settings.GetFilenameByFileType(eContentFileType.Thumb),
                                    ()=>{
                                        AsynchronousTaskManager.AskToTerminateSubTask(mainTask, subTask.id);
                                    });
                                    return AsynchronousTaskManager.eSubTaskReturn.StopCallbackButNotTerminate;
                            }, null);

                            AsynchronousTaskManager.AddSubTask(mainTask, folderName + "_Fvoinf", (subTask, fc, et, o) =>{
                                CopyFileFromUrl(Application.streamingAssetsPath + "/" + folderName + "/fvoinfo.fvoinf",
                                    dest + "/fvoinfo.fvoinf",
                                    ()=>{
                                        AsynchronousTaskManager.AskToTerminateSubTask(mainTask, subTask.id);
                                    });
                                    return AsynchronousTaskManager.eSubTaskReturn.StopCallbackButNotTerminate;
                            }, null);
                        }

                        AsynchronousTaskManager.StartMainTask(mainTask, taskName =>{
                                if(cbEnd != null)
                                    cbEnd();
                            });
                    }
                    else
                    {
                        // If the index cannot be read, cbEnd still runs, so Initialize reports
                        // done with nothing copied and the scan finds no Contents folder.
                        if(cbEnd != null)
                            cbEnd();
                    }
                },
                (r)=>{
                });
        }

        public static ContentDesc GetContentByCode(string code)
        {
            // A linear search by code; returns null when code is null or no content matches.
            if(code == null)
                return null;

            foreach (ContentDesc item in mInternalContent)
            {
                if (item.code == code)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
