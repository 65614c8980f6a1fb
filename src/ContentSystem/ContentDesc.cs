/*
 * Describes one content item: its code, theme, date, the files of its pack (a thumbnail entry is
 * always added) and its versions per language. The constructor derives the local folder and remote
 * URI from the code, reloads the saved state of the pack files from a small info file in that
 * folder, sets a default thumbnail sprite and checks the local integrity of each language version.
 * RecordInfoFile and ReadInfoFile write and read that info file, one semicolon-separated line per
 * pack file, in the order the pack dictionary enumerates. Language choice falls back from a saved
 * preference to the system language, then English, then any available language, and is stored per
 * content code in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using FTPManager;

namespace ContentSystem
{
    /// <summary>
    /// Each instance holds a per-language set of LocalizedContentDesc objects and a per-file-type
    /// set of ContentFileState objects, and forwards Process, OnQuit, cleaning and integrity checks
    /// to the language versions.
    /// </summary>
    public class ContentDesc
    {
        /// <summary>
        /// Only the Thumb entry is added in the constructor, so the info file is expected to have
        /// exactly one line per entry here.
        /// </summary>
        public Dictionary<eContentFileType, ContentFileState> mFileOfPack = new Dictionary<eContentFileType, ContentFileState>();
        public Dictionary<SystemLanguage, LocalizedContentDesc> mLocalizedContents = new Dictionary<SystemLanguage, LocalizedContentDesc>();

        public string code;
        public int id;
        public string theme;
        public string subTheme;
        public string date;

        /// <summary>
        /// Optional menu item refreshed through UpdateDisplay after a language change or a clean;
        /// null means there is no item to refresh.
        /// </summary>
        public ItemMenu mItemMenu;

        public eContentFromType mContentFromType;

        public bool hasBeenDetectedObsolete;

        // Path folder where are stored the local file
        public string mDataPath;
        /// <summary>
        /// Remote base address for this content, built from the HTTP host and the code with a
        /// trailing slash.
        /// </summary>
        public string mUri;

        public Sprite mThumbSprite;
        public Sprite mThumbSpriteNB;

        /// <summary>
        /// Stays null after construction; only SetLanguage assigns it.
        /// </summary>
        public LocalizedContentDesc mSelectedLocalizedContent;


        public ContentDesc(eContentFromType from, string _code, int _id, string _date, string _theme, string _subTheme, bool _hasBeenDetectedObsolete)
        {
            mContentFromType = from;
            code = _code;
            id = _id;
            theme = _theme;
            subTheme = _subTheme;
            date = _date;
            mSelectedLocalizedContent = null;
            hasBeenDetectedObsolete = _hasBeenDetectedObsolete;

            // Semicolons are swapped for dots, so a code of "a;b" becomes "a.b", and that replaced
            // value forms the data path, the URI, the file paths and the language preference key.
            if (code.Contains(";"))
            {
                Debug.LogWarning("Le nom Name du contenu ne peut comporter de ';' alors ils sont remplacés par '.'.");
                code = code.Replace(";", ".");
            }

            // Les dossier sont à la racine de la DataPath
            mDataPath = MimeVex.Settings.LecteurDataPath + "/" + code;

            string hostIP = MimeVex.Settings.GetHostServerHttp();
            mUri = hostIP + "/" + code + "/";

            // The thumbnail entry has to exist before ReadInfoFile runs, because that method
            // compares the file's line count with the number of pack entries.
            mFileOfPack.Add(eContentFileType.Thumb, new ContentFileState(eContentFileType.Thumb, code, hostIP));

            ReadInfoFile();
            mSelectedLocalizedContent = null;

            Texture2D tex = Resources.Load<Texture2D>("Textures/BandeauVideoDefault_tex");
            // Until BuildThumbSpriteByTextureFile succeeds, the thumbnail is a sprite of the whole
            // default texture with a centered pivot.
            mThumbSprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));

            CheckLocalIntegrity();
        }

        /// <summary>
        /// Throws when no language exists (Unknown is not a key).
        /// </summary>
        public LocalizedContentDesc GetBestLocalizedLanguage()
        {
            return mLocalizedContents[GetBestLanguage()];
        }

        /// <summary>
        /// Falls back in order: saved preference, system language, English, then whichever entry
        /// the dictionary enumerates first, then Unknown. For example, a content in French and
        /// German, seen on an English system with no saved preference, returns the first enumerated
        /// of the two.
        /// </summary>
        public SystemLanguage GetBestLanguage()
        {
            // Get LanguageUserChoice if Exist in Preferences
            if (PlayerPrefs.HasKey(code + "_language"))
            {
                string lang = PlayerPrefs.GetString(code + "_language");

                // The saved value is used only if this content offers it; Enum.Parse throws if it
                // is not a SystemLanguage name.
                SystemLanguage saved = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), lang);
                if (mLocalizedContents.ContainsKey(saved))
                {
                    return saved;
                }
            }

            // If the language exists for this content we explore them
            if (mLocalizedContents.ContainsKey(Application.systemLanguage))
            {
                return Application.systemLanguage;
            }

            if (mLocalizedContents.ContainsKey(SystemLanguage.English))
            {
                return SystemLanguage.English;
            }

            // The loop returns on its first iteration, so it only picks the first available
            // language when the dictionary is not empty.
            foreach (KeyValuePair<SystemLanguage, LocalizedContentDesc> keyValue in mLocalizedContents)
            {
                return keyValue.Key;
            }

            // Unknown is returned only when the content has no language version at all.
            return SystemLanguage.Unknown;
        }

        public void SetLanguage(SystemLanguage l)
        {
            // Unknown, which GetBestLanguage returns for a content with no languages, is ignored
            // here instead of being stored.
            if (l == SystemLanguage.Unknown)
            {
                return;
            }

            // Record Language in Preferences
            PlayerPrefs.SetString(code + "_language", l.ToString());

            // The preference is written before this lookup, so a language the content lacks is
            // still saved but then throws here; GetBestLanguage skips such a saved value later.
            mSelectedLocalizedContent = mLocalizedContents[l];

            if (mItemMenu != null)
            {
                mItemMenu.UpdateDisplay();
            }
        }


        public void Process()
        {
            foreach (KeyValuePair<SystemLanguage, LocalizedContentDesc> keyPair in mLocalizedContents)
            {
                keyPair.Value.Process();
            }
        }

        public void OnQuit()
        {
            foreach (KeyValuePair<SystemLanguage, LocalizedContentDesc> keyPair in mLocalizedContents)
            {
                keyPair.Value.OnQuit();
            }
        }

        /// <summary>
        /// Does nothing if the file is missing; a read error shows a dialog and leaves bytes null,
        /// so the current sprite is kept.
        /// </summary>
        public void BuildThumbSpriteByTextureFile(string localpathname)
        {
            if (File.Exists(localpathname))
            {
                byte[] bytes = null;
                try
                {
                    bytes = System.IO.File.ReadAllBytes(localpathname);
                }
                catch (Exception e)
                {
                    DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_ERROR_023", false) + "\nContentSystem.ContentDesc.BuildThumbSpriteByTextureFile" });
                }

                if (bytes != null)
                {
                    // The 10 by 10 size is only a starting size, since LoadImage resizes the
                    // texture to the decoded image.
                    Texture2D texturePNG = new Texture2D(10, 10);
                    bool res = texturePNG.LoadImage(bytes);

                    if (!res)
                    {
                        LogManager.LogError("ContentDesc", "BuildThumbSpriteByTextureFile " + localpathname + " ERROR with file format !!! (not PNG or JPEG)", true);

                        try
                        {
                            // A file that cannot be decoded as PNG or JPEG is deleted, so the
                            // default sprite stays.
                            File.Delete(localpathname);
                        }
                        catch
                        {
                            LogManager.LogError("ContentDesc", "Impossible d'effacer l'image.", true);
                        }
                    }
                    else
                    {
                        mThumbSprite = Sprite.Create(texturePNG, new Rect(0, 0, texturePNG.width, texturePNG.height), new Vector2(0.5f, 0.5f));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the new version, or null if the language is already present, in which case the
        /// first version added for that language is kept.
        /// </summary>
        public LocalizedContentDesc AddLocalizedContent(eContentFromType fromType, SystemLanguage langue, string libelle, LocalizedContentDesc.eType type,
                                                        string pathVideo, string pathFvo,
                                                        long mp4_last_updated, long fvo_last_updated, string dateOfLocalContent)
        {
            LocalizedContentDesc newLocContent = null;

            if (!mLocalizedContents.ContainsKey(langue))
            {
                newLocContent = new LocalizedContentDesc(fromType, langue, this, libelle, type, pathVideo, pathFvo, mp4_last_updated, fvo_last_updated, dateOfLocalContent);
                mLocalizedContents.Add(langue, newLocContent);
            }
            else
            {
                Debug.LogError("Il y a un probleme: plusiuers langues identiques sont demandées !!!");
            }

            return newLocContent;
        }

        /// <summary>
        /// Cleans each language version, then deletes the pack files and saves their reset state in
        /// the info file.
        /// </summary>
        public void CleanLocalContent()
        {
            foreach (KeyValuePair<SystemLanguage, LocalizedContentDesc> kp in mLocalizedContents)
            {
                kp.Value.CleanLocalContent();
            }

            // Clean all master files of all packs
            foreach (KeyValuePair<eContentFileType, ContentFileState> kp in mFileOfPack)
            {
                ContentFileState fileState = kp.Value;
                try
                {
                    if (File.Exists(fileState.localpathname))
                    {
                        File.Delete(fileState.localpathname);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("CleanLocalContent: " + e.Message);
                    DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_MSG_010", false) });
                }

                // Runs even when the deletion failed; it rechecks the disk, so a file that
                // survived keeps its byte count.
                fileState.ResetAfterDeleteLocalFile();
            }

            if (mItemMenu != null)
            {
                mItemMenu.UpdateDisplay();
            }

            // Writing the info file after the reset stores the Nothing state, so the next
            // ReadInfoFile does not restore a state from before the clean.
            RecordInfoFile();
        }

        public void CheckLocalIntegrity()
        {
            foreach (KeyValuePair<SystemLanguage, LocalizedContentDesc> kp in mLocalizedContents)
            {
                string lang = kp.Key + "";
                LocalizedContentDesc lcd = kp.Value;
                lcd.CheckLocalIntegrity();
            }
        }

        /// <summary>
        /// The folder is created if needed; lines are joined with newlines and no trailing newline,
        /// so ReadAllLines later returns one line per pack entry.
        /// </summary>
        public void RecordInfoFile()
        {
            string localpathname = mDataPath + "/" + MimeVex.Settings.LecteurContent_InfoFilename;

            if (!System.IO.Directory.Exists(mDataPath))
            {
                System.IO.Directory.CreateDirectory(mDataPath);
            }

            string line = string.Empty;
            int index = 0;
            foreach (KeyValuePair<eContentFileType, ContentFileState> kp in mFileOfPack)
            {
                line += (line == string.Empty ? string.Empty : "\n") + kp.Value.GetStringLineInfo();
                index++;
            }

            try
            {
                System.IO.File.WriteAllText(localpathname, line);
            }
            catch (Exception e)
            {
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_ERROR_023", false) + "\nContentSystem.ContentDesc.RecordInfoFile" });
            }
        }

        /// <summary>
        /// Restores the state and expected size of each pack file from the info file. A line count
        /// mismatch logs and keeps the values set by the constructors; a parse failure jumps to the
        /// catch, keeping the lines already applied.
        /// </summary>
        public void ReadInfoFile()
        {
            try
            {
                string localpathname = mDataPath + "/" + MimeVex.Settings.LecteurContent_InfoFilename;

                if (File.Exists(localpathname))
                {
                    string[] str = System.IO.File.ReadAllLines(localpathname);

                    if (str.Length != mFileOfPack.Count)
                    {
                        LogManager.LogError(eLogCat.ContentsManager + "", "ReadInfoFile: Le nombre de ligens du fichier ne correspond pas à ce qui est attendu (" + mFileOfPack.Count + ") : " + str.Length, true);
                        return;
                    }

                    int index = 0;

                    // Pareil que dans le serveur
                    foreach (KeyValuePair<eContentFileType, ContentFileState> kp in mFileOfPack)
                    {
                        ContentFileState fileState = kp.Value;

                        string[] data = str[index].Split(new char[] { ';' });

                        if (data.Length == 4)
                        {
                            // The line must name the same file as the entry in that position,
                            // since the lines are matched to entries by order only.
                            if (fileState.filename == data[0])
                            {
                                fileState.mState = (ContentFileState.eState)Enum.Parse(typeof(ContentFileState.eState), data[1]);
                                fileState.byteToDownload = Int32.Parse(data[2]);
                            }
                            else
                            {
                                LogManager.LogError(eLogCat.ContentsManager + "", "ReadInfoFile: Cette ligne ne correspond pas a la description du fichier attendu (" + fileState.filename + ") : " + str[index], true);
                            }

                        }
                        else
                        {
                            LogManager.LogError(eLogCat.ContentsManager + "", "ReadInfoFile: Pas le bon nombre de parametres dans une ligne de ce fichier: " + str[index], true);
                        }

                        index++;
                    }
                }
            }
            catch (Exception e)
            {
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_ERROR_023", false) + "\nContentSystem.ContentDesc.ReadInfoFile" });
            }
        }

        /// <summary>
        /// Yields the same path as the thumbnail entry's local path, since both join the data path,
        /// the code and the file name for the Thumb type.
        /// </summary>
        public string GetThumbPathname()
        {
            return mDataPath + "/" + MimeVex.Settings.GetFilenameByFileType(eContentFileType.Thumb);
        }
    }
}
