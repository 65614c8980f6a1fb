/*
 * Keeps one static in-memory list of content descriptors and mirrors it to a single text file
 * under the data path. Each content is one line in that file, with its per-language entries
 * appended. LoadContentFile rebuilds the list from the file, and CleanAll, the login merge and the
 * language-level download code write it back through WriteContenuFile. Process and OnQuit pass the
 * host's per-frame and shutdown calls on to every listed content. Subfolders of the data path are
 * matched to contents by folder name, and thumbnail fetching runs as one named main task with a
 * sub-task per external content.
 */
using System.Collections.Generic;
using UnityEngine;
using AldaRix;
using MimeVex;
using System;
using ContentSystem;
using System.IO;

namespace AldaRix
{
    /// <summary>
    /// Every field and method is static, so an instance made with the public constructor carries no
    /// state of its own.
    /// </summary>
    public class ContentsManager
    {
        /// <summary>
        /// LoadContentFile fills this shared list and WriteContenuFile serialises it.
        /// GetContentList hands out this same object, so a caller that changes the returned list
        /// changes the managed one. Lookups by code return the first match.
        /// </summary>
        static private List<ContentDesc> mContentsList = new List<ContentSystem.ContentDesc>();
	    /// <summary>
	    /// Set only through SetCurrentContent and read only through GetCurrentContent. CleanAll and
	    /// RemoveContent leave it as it is.
	    /// </summary>
	    static private ContentSystem.ContentDesc mCurrentContent;
  
	    public ContentsManager ()
	    {
	    }

        /// <summary>
        /// The list starts empty. Only LoadContentFile, IntegrateContentListOfUserJustLogged or
        /// SimulWriteContenuFile fill it.
        /// </summary>
        static public void Init() 
        {
        }
        /// <summary>
        /// Sends the per-frame tick to each content in list order. The list must not be changed
        /// during this loop, or the foreach enumerator throws.
        /// </summary>
        static public void Process()
        {
            foreach (ContentSystem.ContentDesc cd in mContentsList)
            {
                cd.Process();
            }
        }
        /// <summary>
        /// Passes the shutdown notification to every listed content in list order.
        /// </summary>
        static public void OnQuit()
        {
            foreach (ContentSystem.ContentDesc cd in mContentsList)
            {
                cd.OnQuit();
            }
        }
        
        /// <summary>
        /// Removes the whole data folder, including every content subfolder, then empties the list
        /// and rewrites the contents file. A failed delete is only logged, and the list is still
        /// cleared. WriteContenuFile then recreates the folder and writes an empty file, so no
        /// content stays listed even if files remain on disk.
        /// </summary>
        static public void CleanAll() 
        {
            try
            {
                if (Directory.Exists(MimeVex.Settings.LecteurDataPath))
                {
                    Directory.Delete(MimeVex.Settings.LecteurDataPath, true);
                }
            }
            catch (Exception Ex)
            {
                Debug.LogError(Ex.Message);
            }
            mContentsList.Clear();
            WriteContenuFile();
        }
        /// <summary>
        /// Removes orphan folders. Each direct subfolder of the data path whose name matches no
        /// listed code is deleted recursively. For example, with folders A and B and only A listed,
        /// B is deleted. A missing data path makes GetDirectories throw, which is caught and
        /// logged. A failed delete also stops the loop, so later folders are kept.
        /// </summary>
        static public void DeleteLocalContentIfNecessary() 
        {
            try
            {
                string[] dirs = Directory.GetDirectories(MimeVex.Settings.LecteurDataPath);
                foreach (string sDir in dirs)
                {
                    string path = Path.GetDirectoryName(sDir);
                    // The folder name is used as the content code, so each content's files are
                    // expected in a subfolder named exactly after its code.
                    string code = Path.GetFileName(sDir);
                    ContentDesc Contentcd = ContentsListContainGivenName(code);
                    if (Contentcd == null)
                    {
                        Debug.LogWarning("DeleteLocalContentIfNecessary: Delete folder " + sDir);
                        Directory.Delete(sDir, true);
                    }
                }
            }
            catch (Exception Ex)
            {
                Debug.LogError(Ex.Message);
            }
        }
        /// <summary>
        /// Linear search by code using string equality. It returns the first listed match or null,
        /// which is how the folder cleanup and the login merge test whether a code exists.
        /// </summary>
        static public ContentSystem.ContentDesc ContentsListContainGivenName(string name)
        {
            foreach(ContentDesc cd in mContentsList)
            {
                if(cd.code == name)
                {
                    return cd;
                }
            }
            return null;
        }

        /// <summary>
        /// Joins the codes of the managed list with ';' through the overload below.
        /// </summary>
        static public string BuildStringOfContenusCodes()
        {
            return BuildStringOfContenusCodes(mContentsList);
        }
        /// <summary>
        /// The separator is added only once tmp is non-empty, so there is no leading or trailing
        /// ';'. Codes A, B, C give "A;B;C", and an empty list gives an empty string.
        /// </summary>
        static public string BuildStringOfContenusCodes(List<ContentDesc> lst)
        {
            string tmp = string.Empty;
            foreach (ContentDesc cd in lst)
            {
                tmp += ((tmp == string.Empty) ? string.Empty : ";")+cd.code;
            }
            return tmp;
        }
        /// <summary>
        /// Copies each code into a new list in the same order, keeping duplicates. An empty input
        /// gives an empty list.
        /// </summary>
        static public List<string> BuildListOfContenusCodes(List<ContentDesc> lst)
        {
            string tmp = string.Empty;
            List<string> tmp2 = new List<string>();
            foreach (ContentDesc cd in lst)
            {
                tmp2.Add(cd.code);
            }
            return tmp2;
        }

        /// <summary>
        /// Null or unlisted descriptors are ignored. A listed one first has its local files cleaned
        /// and is then removed from the list. The contents file is not rewritten here, so the
        /// removal reaches disk only at the next WriteContenuFile.
        /// </summary>
        static public void RemoveContent(ContentDesc cd)
        {
            if(cd == null)
            {
                return;
            }
            if (mContentsList.Contains(cd))
            {
                cd.CleanLocalContent();
                mContentsList.Remove(cd);
            }
        }

        /// <summary>
        /// Lorqu'une personne se connecte sous compte avec 'killSessionIfAlreadyAssigned'=false, il faut integrer le Content recu dans le serveur.
        /// S'il s'échit d'un content que j'avais déjà, il faut que je récupère les informations de mon content local
        /// </summary>
        /// <param name="newContents"></param>
        static public void IntegrateContentListOfUserJustLogged(List<ContentDesc> newContents)
        {
            // Old entries replaced by received ones are collected here and removed only after the
            // loop. This way, lookups by code in later iterations still find them, and the date
            // copy below can read from them.
            List<ContentDesc> contentsAlreadlyExistToRemove = new List<ContentDesc>();
            // Counts every received content, whether new or replacing, so any non-empty input ends
            // in one file write.
            int nbContentsMoved = 0;
            foreach (ContentDesc receivedContent in newContents)
            {
                ContentDesc localContent = ContentsListContainGivenName(receivedContent.code);
                if (localContent == null)
                {
                    mContentsList.Add(receivedContent);
                    nbContentsMoved++;
                }
                else
                {
                    contentsAlreadlyExistToRemove.Add(localContent);
                    // En premier on met le nouveau content dans mContentsList (ca met a jour le Reference !!!!!!)
                    mContentsList.Add(receivedContent);
                    /* et on copie les dates des contenus locaux qui sont déjà present dans l'ancien ContentDesc
                    */
                    foreach (var entry in receivedContent.mLocalizedContents)
                    {
                        // Only languages present in both the received and the old descriptor keep
                        // the old local date. A language that is new from the server keeps the
                        // date it arrived with. A language the server dropped disappears along
                        // with the old descriptor.
                        if(localContent.mLocalizedContents.ContainsKey(entry.Key))
                        {
                            receivedContent.mLocalizedContents[entry.Key].dateOfLocalContent = localContent.mLocalizedContents[entry.Key].dateOfLocalContent;
                        }
                    }
                    nbContentsMoved++;
                }
            }
            // Each Remove call drops the first matching item. The replaced entries sit earlier in
            // the list than the received ones appended during the loop.
            while(contentsAlreadlyExistToRemove.Count > 0)
            {
                mContentsList.Remove(contentsAlreadlyExistToRemove[0]);
                contentsAlreadlyExistToRemove.RemoveAt(0);
            }
            if (nbContentsMoved > 0)
            {
                WriteContenuFile();
            }
        }


        /// <summary>
        /// Deletes only the contents file; the in-memory list and the data folders stay. A later
        /// WriteContenuFile recreates the file from the list. Errors are logged, not thrown.
        /// </summary>
        static public void DeleteContentFile()
        {
            try
            {
                if (System.IO.File.Exists(MimeVex.Settings.LecteurContentPathname))
                {
                    System.IO.File.Delete(MimeVex.Settings.LecteurContentPathname);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Clear Content file error: " + e.Message);
            }
        }
        /// <summary>
        /// The list is cleared first, so a missing file leaves it empty. Lines are split on '\n'
        /// and empty ones are skipped. A line with too few fields, a non-integer id or a wrong
        /// field count logs an error and stops the loop: earlier lines stay loaded and later ones
        /// are not read. Exceptions from int.Parse, long.Parse or Enum.Parse are not caught here
        /// and leave the list partly filled.
        /// </summary>
        static public void LoadContentFile()
        {
            mContentsList.Clear();
            if (System.IO.File.Exists(MimeVex.Settings.LecteurContentPathname))
            {
                string content = System.IO.File.ReadAllText(MimeVex.Settings.LecteurContentPathname);
                string[] allConents = content.Split('\n');
                foreach (string singleContent in allConents)
                {
                    if (!string.IsNullOrEmpty(singleContent))
                    {
                        // Line layout is 7 fixed fields:
                        // id;code;date;theme;subTheme;nbLang;obsolete. Then 8 fields follow per
                        // language. A ';' inside a value is stored as '\u001F' and restored here.
                        string[] param = singleContent.Split(';');
                        if (param.Length < 7)
                        {
                            Debug.LogError("Pas le bom nombre de parametres dans Content: " + singleContent); break;
                        }
                        int ID = 0;
                        if (!int.TryParse(param[0], out ID))
                        {
                            Debug.LogError("ID content not int !! : " + singleContent); break;
                        }
                        string code = UnescapeField(param[1]);
                        string date = UnescapeField(param[2]);
                        string theme = UnescapeField(param[3]);
                        string subTheme = UnescapeField(param[4]);
                        int nbLocalizedContent = int.Parse(param[5]);

                        bool hasBeenDetectedObsolete = false;
                        // A missing or non-boolean obsolete field parses to false instead of
                        // stopping the load.
                        bool.TryParse(param[6], out hasBeenDetectedObsolete);
                        // The language count sets the exact expected length. With 2 languages, the
                        // line must have 7 + 2*8 = 23 fields. More or fewer fields are rejected.
                        if (param.Length != (7+nbLocalizedContent*8))
                        {
                            Debug.LogError("Pas le bom nombre de parametres dans Content: " + singleContent); break;
                        }
                        // Pour les contents de type local ID = -1, pour externe c'est l'ID db !
                        ContentSystem.ContentDesc cd = new ContentSystem.ContentDesc(ContentSystem.eContentFromType.External, code, ID, date, theme, subTheme, hasBeenDetectedObsolete);
                        //Pour les localizedContent
                        int p = 7;
                        // Each block read from p holds, in order: language enum name, label, type
                        // enum name, video path, fvo path, two long timestamps and the local date.
                        // Enum names must match the ToString output that WriteContenuFile
                        // produced.
                        for (int i = 0; i < nbLocalizedContent; i++)
                        {
                            UnityEngine.SystemLanguage lang = (UnityEngine.SystemLanguage)System.Enum.Parse(typeof(UnityEngine.SystemLanguage), param[p]);
                            string libelle = UnescapeField(param[p + 1]);
                            ContentSystem.LocalizedContentDesc.eType type = (ContentSystem.LocalizedContentDesc.eType)System.Enum.Parse(typeof(ContentSystem.LocalizedContentDesc.eType), param[p + 2]);
                            string pathVideo = UnescapeField(param[p + 3]);
                            string pathFvo = UnescapeField(param[p + 4]);
                            long mp4_last_updated = long.Parse(param[p + 5]);
                            long fvo_last_updated = long.Parse(param[p + 6]);
                            string dateOfLocalContent = UnescapeField(param[p + 7]);
                            cd.AddLocalizedContent(ContentSystem.eContentFromType.External, lang, libelle, type, pathVideo, pathFvo, mp4_last_updated, fvo_last_updated, dateOfLocalContent);
                            p += 8;
                        }
                        mContentsList.Add(cd);
                    }
                }
            }
            else
            {
                Debug.Log("No Content file exist (not a problem).");
            }
        }
        /// <summary>
        /// Builds the whole file as one string and overwrites it. Lines are joined by '\n' with
        /// none trailing, and fields are joined by ';' in the order LoadContentFile reads them.
        /// Free-text fields go through EscapeField so a ';' inside them cannot shift columns. Any
        /// failure is logged and shown in a localized error dialog instead of being thrown.
        /// </summary>
        static public void WriteContenuFile()
        {
            try
            {
                Debug.Log("[" + Time.time + "]Start WriteContenuFile: " + MimeVex.Settings.LecteurContentPathname);
                // The data folder may have been removed, for example by CleanAll, so it is
                // recreated before writing.
                if (!System.IO.Directory.Exists(MimeVex.Settings.LecteurDataPath))
                {
                    // Try to create the directory.
                    System.IO.Directory.CreateDirectory(MimeVex.Settings.LecteurDataPath);
                }
                string content = string.Empty;

                foreach (ContentDesc cd in mContentsList)
                {
                    // The count written is the number of language entries. It must equal the
                    // number of 8-field blocks appended below, or the load-time length check
                    // rejects the line.
                    content += ((content == string.Empty) ? string.Empty : "\n")
                        + cd.id + ";" + EscapeField(cd.code) + ";" + EscapeField(cd.date) + ";" + EscapeField(cd.theme) + ";" + EscapeField(cd.subTheme) + ";"
                        + cd.mLocalizedContents.Count + ";" + cd.hasBeenDetectedObsolete;
                    foreach (var entry in cd.mLocalizedContents)
                    {
                        ContentSystem.LocalizedContentDesc lcd = entry.Value;
                        content += ";" + lcd.mSystemLanguage + ";" + EscapeField(lcd.libelle) + ";" + lcd.mType + ";" + EscapeField(lcd.pathVideo) + ";" + EscapeField(lcd.pathFvo)
                            + ";" + lcd.mp4_last_updated + ";" + lcd.fvo_last_updated + ";" + EscapeField(lcd.dateOfLocalContent);
                    }
                }
                System.IO.File.WriteAllText(MimeVex.Settings.LecteurContentPathname, content);
                Debug.Log("[" + Time.time + "]End WriteContenuFile: " + MimeVex.Settings.LecteurContentPathname);
            }
            catch (Exception Ex)
            {
                Debug.LogError(Ex.Message);
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_023") + "\nAldaRix.WriteContenuFile");
            }
        }

        /// <summary>
        /// Discards the current list and replaces it with one sample external content holding
        /// French and English entries. It then writes that list over the real contents file.
        /// </summary>
        static public void SimulWriteContenuFile()
        {
            mContentsList.Clear();
            List<ContentDesc> list = mContentsList;
            ContentDesc cd = null;
            cd = new ContentDesc(ContentSystem.eContentFromType.External, "CodeFormation1", 5, "date1", string.Empty, string.Empty, false);
            cd.AddLocalizedContent(ContentSystem.eContentFromType.External, UnityEngine.SystemLanguage.French, "Formation 1 fr", LocalizedContentDesc.eType.TaggedVideo, "pathVideo", "pathFvo", 0, 0, "dateOfLocalContent");
            cd.AddLocalizedContent(ContentSystem.eContentFromType.External, UnityEngine.SystemLanguage.English, "Formation 1 en", LocalizedContentDesc.eType.TaggedVideo, "pathVideo", "pathFvo", 0, 0, "dateOfLocalContent");
            list.Add(cd);
            WriteContenuFile();
        }

        /// <summary>
        /// endCallback runs at once when no user is connected or when a batch under the same task
        /// name is still registered. Otherwise it runs when the main task finishes. Only external
        /// contents get a sub-task.
        /// </summary>
        static public void DownloadAllContentsThumbsIfNeededForUserAsync(System.Action endCallback)
        {
            if(!UsersManager.IsUserConnected())
            {
                if (endCallback != null)
                {
                    endCallback();
                }
                return;
            }
            List<ContentDesc> contents = UsersManager.GetUserContentList();
            if (AsynchronousTaskManager.mTaskDic.ContainsKey("DownloadAllContentsThumbsIfNeededForUserAsync"))
            {
                if (endCallback != null)
                {
                    endCallback();
                }
                return;
            }
            // The main task is registered before its sub-tasks are added, and it is started only
            // after all of them exist.
            AsynchronousTaskManager.CreateMainTask("DownloadAllContentsThumbsIfNeededForUserAsync", false);
            foreach (ContentDesc cd in contents)
            {
                if (cd.mContentFromType == eContentFromType.External)
                {
                    // Each delegate captures this per-iteration local, so every sub-task works on
                    // its own content.
                    ContentDesc cdCopy = cd;
                    AsynchronousTaskManager.AddSubTask("DownloadAllContentsThumbsIfNeededForUserAsync", cdCopy.code,
                        delegate(AsynchronousTaskManager.cSubItem subTask, int frameCount, float elapsedTime, object datas)
                        {
                            string host = MimeVex.Settings.GetHostServerHttp();
                            // The thumbnail URI is the server host, then the content code, then
                            // the configured thumbnail file name, separated by '/'.
                            string uri = host + "/" + cdCopy.code + "/" + MimeVex.Settings.LecteurContent_ThumbFilename;
                            string localpathname = cdCopy.GetThumbPathname();
                            // If the thumbnail is already on disk, the sprite is built at once and
                            // the sub-task ends. If not, a download starts and the sub-task
                            // returns StopCallbackButNotTerminate, staying open until the download
                            // callback asks to end it.
                            if (!System.IO.File.Exists(localpathname))
                            {
                                FileRequestManager.FileDownload(uri, localpathname, false,
                                    delegate(FileRequestManager.eRequestResult result, string err)
                                    {
                                        // Any result other than Error counts as success. The file
                                        // size is then stored as the Thumb entry's downloaded
                                        // bytes before the sprite is built. In both cases the menu
                                        // is refreshed, the info file is recorded and the sub-task
                                        // is ended, so a failed thumbnail does not block the
                                        // batch.
                                        if (result != FileRequestManager.eRequestResult.Error)
                                        { // Fichier Thumb download
                                            UnityEngine.Debug.LogWarning("Ok Thumb loaded for " + cdCopy.code);
                                            System.IO.FileInfo fInfo = new System.IO.FileInfo(localpathname);
                                            if (fInfo.Exists)
                                            {
                                                cdCopy.mFileOfPack[eContentFileType.Thumb].byteDownloaded = fInfo.Length;
                                            }
                                            cdCopy.BuildThumbSpriteByTextureFile(localpathname);
                                        }
                                        else
                                        { // Fichier Thumb pas download !
                                            UnityEngine.Debug.LogWarning("Ok Thumb NOT !!!! loaded for " + cdCopy.code);
                                        }
                                        if (cdCopy.mItemMenu != null)
                                        {
                                            cdCopy.mItemMenu.UpdateThumb();
                                            cdCopy.mItemMenu.UpdateDisplay();
                                        }
                                        cdCopy.RecordInfoFile();
                                        AsynchronousTaskManager.AskToTerminateSubTask("DownloadAllContentsThumbsIfNeededForUserAsync", cdCopy.code);
                                    },
                                    delegate(float partProgress, float fileTotalProgress)
                                    {
                                    }
                                    );
                            }
                            else
                            { // Le fichier existe déjà
                                cdCopy.BuildThumbSpriteByTextureFile(localpathname);
                                if (cdCopy.mItemMenu != null)
                                {
                                    cdCopy.mItemMenu.UpdateThumb();
                                    cdCopy.mItemMenu.UpdateDisplay();
                                }
                                return AsynchronousTaskManager.eSubTaskReturn.Terminate;
                            }
                            return AsynchronousTaskManager.eSubTaskReturn.StopCallbackButNotTerminate;
                        }
                    );
                }
            }

            // The completion callback only forwards to endCallback. It reports nothing about which
            // thumbnails failed.
            AsynchronousTaskManager.StartMainTask("DownloadAllContentsThumbsIfNeededForUserAsync", delegate(string taskId)
            {
                if (endCallback != null)
                {
                    endCallback();
                }
            });
        }

        static public List<ContentDesc> GetContentList()
        {   // Shortcut
            return mContentsList;
        }
        static public ContentDesc GetCurrentContent()
        {
            return mCurrentContent;
        }
        static public void SetCurrentContent(ContentDesc c)
        {
            mCurrentContent = c;
        }

        /// <summary>
        /// Replaces every ';' with the U+001F control character so a value cannot split into two
        /// fields; null passes through. A value that already contains U+001F comes back as ';'
        /// after UnescapeField.
        /// </summary>
        static private string EscapeField(string s)
        {
            return (s == null) ? s : s.Replace(";", "\u001F");
        }
        /// <summary>
        /// Inverse of EscapeField, applied to each free-text field read by LoadContentFile.
        /// </summary>
        static private string UnescapeField(string s)
        {
            return (s == null) ? s : s.Replace("\u001F", ";");
        }

        }
}
