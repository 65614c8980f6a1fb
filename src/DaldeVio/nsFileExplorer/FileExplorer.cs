/*
 * Builds and shows a browsable tree of the folders and files under MimeVex.Settings.ChutierPath,
 * and reads each file's media features and thumbnail in the background. UpdateFileList walks the
 * disk through AddDirectoriesToList into itemTree nodes, indexes them by root-relative path in
 * mDicItemsByPath and queues new or changed files in mAllFileItemsToProcess. Update then drains
 * that queue one item at a time, waiting on the first MediaPlayer for audio and video, and feeds
 * videos that have a picture into mExtractToProcess. The tree, list and thumbnail panels are
 * rebuilt from prefabs by UpdateDisplayTree and UpdateDisplayList. Static members reach the single
 * scene instance, and other code asks for refreshes through flags that Update consumes once per
 * frame.
 */
using DaldeVio.nsSelectionManager;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DaldeVio.nsFileExplorer
{
    public partial class FileExplorer : MonoBehaviour
    {
        /// <summary>
        /// Content object under which UpdateDisplayTree instantiates one line per visible folder.
        /// It is found in Start, so the display methods must not run before Start.
        /// </summary>
        private GameObject mTreeContent;
        /// <summary>
        /// Read only by the localisation handler added in Start, which rewrites its label text and
        /// skips that step while the field is null.
        /// </summary>
        private GameObject mImportButton;

        /// <summary>
        /// Queue item Update is working on. ProcessMediaPlayerEvent writes the player's results
        /// into it and then removes index 0 of the queue, so this item is expected to still sit at
        /// index 0 when a player result arrives.
        /// </summary>
        public itemTree mCurrentItemProcessing = null;
        /// <summary>
        /// Folder whose files the list and thumbnail panels show. Import, upload and new-folder use
        /// its path as the target folder, and UpdateDisplayTree resets it to null when the folder
        /// has no tree line.
        /// </summary>
        public itemTree mSelectedItemTree = null;
        /// <summary>
        /// Built once in Start as items with no parent, zero size and no file on disk.
        /// GetItemNewText, GetItemNewShape and GetItemNewButton hand them to callers adding text,
        /// shape or button clips, each with the clip duration taken from
        /// MimeVex.Settings.TextZoneClipDurationMS.
        /// </summary>
        public itemTree mItemNewText = null;
        public itemTree mItemNewShape = null;
        public itemTree mItemNewButton = null;

        /// <summary>
        /// Handler for the events of the first MediaPlayer. OpenMediaPlayer sets it, OnVideoEvent
        /// forwards to it, and ProcessMediaPlayerEvent clears it on ReadyToPlay or Error, so
        /// further events from the same open reach nothing.
        /// </summary>
        public Action<RenderHeads.Media.AVProVideo.MediaPlayer, RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType, RenderHeads.Media.AVProVideo.ErrorCode> mCallbackMediaPlayerEvent = null;

        /// <summary>
        /// instance statique
        /// </summary>
        public static FileExplorer mInstanceFileExplorer = null;

        /// <summary>
        /// Root list of the folder tree. UpdateFileList clears it and adds one node for the root
        /// folder, and every other node hangs below that node through mItems and mFiles.
        /// </summary>
        public List<itemTree> mItemsTree = new List<itemTree>();
        /// <summary>
        /// Files still waiting for their media features and thumbnail. Update always works on index
        /// 0 and removes it when done. While the list is non-empty the busy overlay shows and
        /// ExplorerIsProcessing returns true.
        /// </summary>
        public List<itemTree> mAllFileItemsToProcess = new List<itemTree>();
        /// <summary>
        /// Maps a path relative to ChutierPath, with leading slashes and backslashes cut, to its
        /// node, and is refilled on every UpdateFileList. With root Root, the file Root\clips\a.mp4
        /// is stored under clips\a.mp4.
        /// </summary>
        public Dictionary<string, itemTree> mDicItemsByPath = new Dictionary<string, itemTree>();
        /// <summary>
        /// Frame extraction jobs. Update advances only the first job, one step per frame, and
        /// removes it once its state is Finish.
        /// </summary>
        public List<extract> mExtractToProcess = new List<extract>();

        private RenderTexture mDisplaySheet = null;
        /// <summary>
        /// The list content and the thumbnail content share one scroll view. SetDisplayMode points
        /// the ScrollRect at the active one and hides the other.
        /// </summary>
        private GameObject mFileListContent = null;
        private GameObject mVigneteListContent = null;
        private GameObject mFileListScrollView = null;
        /// <summary>
        /// Type filter applied when file nodes are built: a file whose type differs gets
        /// hideByFilter set. Unknow means no filter.
        /// </summary>
        public eFileType mFilter = eFileType.Unknow;
        /// <summary>
        /// Overlay shown while mAllFileItemsToProcess is not empty.
        /// </summary>
        private GameObject mBusy = null;

        /// <summary>
        /// File selected in the list or thumbnail panel. It is cleared when another folder is
        /// selected and when a delete is confirmed.
        /// </summary>
        public itemTree mSelectedItemFileList = null;

        /// <summary>
        /// Both MediaPlayer components of this object are taken in component order in Start. The
        /// first reads file features for the queue and reports through OnVideoEvent; the second is
        /// handed to each extract job.
        /// </summary>
        public RenderHeads.Media.AVProVideo.MediaPlayer mp;
        public RenderHeads.Media.AVProVideo.MediaPlayer mpToExtract;

        /// <summary>
        /// Selects which of the two file panels UpdateDisplayList rebuilds.
        /// </summary>
        public eDisplayMode mDisplayMode = eDisplayMode.List;
        /// <summary>
        /// True while the first MediaPlayer has a queued file open. Update does not start the next
        /// item until ProcessMediaPlayerEvent clears it.
        /// </summary>
        bool mWaitingReadyToPlay = false;
        /// <summary>
        /// Set to 2 after each player result. Update decrements it before each item and returns
        /// while it is still positive: 2 becomes 1 and Update returns, and the next frame 1 becomes
        /// 0 and the next item runs, so at least one frame passes between two opens.
        /// </summary>
        int mFrameToWait = 0;
        /// <summary>
        /// Refresh requests run by Update after its queue step. When both are set only the hard one
        /// runs, and both are cleared in that frame, which is how NeedUpdateAll lets other classes
        /// defer a rebuild to the main loop.
        /// </summary>
        bool mNeedUpdateDisplay = false;
        bool mNeedUpdateDisplayHard = false;

        #region STATIC

        /// <summary>
        /// Renvoie true suivant si l'explorer travaille en background
        /// </summary>
        public static bool ExplorerIsProcessing()
        {
            // The instance is looked up lazily by the scene object name "FileExplorer", so static
            // calls work before Start has run. Start looks it up by the same name. Whichever of
            // the two runs first sets the field.
            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            // Any pending work counts: queued files, extract jobs, an open player waiting for its
            // result, or a refresh requested but not yet run by Update.
            return
                (mInstanceFileExplorer.mAllFileItemsToProcess.Count > 0) ||
                (mInstanceFileExplorer.mExtractToProcess.Count > 0) ||
                mInstanceFileExplorer.mWaitingReadyToPlay ||
                mInstanceFileExplorer.mNeedUpdateDisplay ||
                mInstanceFileExplorer.mNeedUpdateDisplayHard;
        }

        /// <summary>
        /// Renvoie la reference d'un item connu par son chemin path 
        /// </summary>
        public static itemTree GetItemByPath(string path)
        {
            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            // Without a root folder there is no index to search.
            if (MimeVex.Settings.ChutierPath == null) return null;

            // An absolute path is turned into the same root-relative key AddDirectoriesToList
            // stores, by cutting the length of ChutierPath and then any leading slashes or
            // backslashes. A path that does not contain the root is looked up as given.
            if (path.Contains(MimeVex.Settings.ChutierPath))
            {
                path = path.Substring(MimeVex.Settings.ChutierPath.Length);
                while (path.Length > 0 && (path[0] == '\\' || path[0] == '/')) path = path.Substring(1);
            }

            // Keys are compared as stored, so a path written with other separators or another
            // letter case than the disk listing returns null.
            if (!mInstanceFileExplorer.mDicItemsByPath.ContainsKey(path)) return null;
            return mInstanceFileExplorer.mDicItemsByPath[path];
        }

        /// <summary>
        /// Renvoie l'item référent pour les ajouts d'items texte dans la timeline
        /// </summary>
        public static itemTree GetItemNewText()
        {
            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            return mInstanceFileExplorer.mItemNewText;
        }

        /// <summary>
        /// Renvoie l'item référent pour les ajouts d'items Shape dans la timeline
        /// </summary>
        public static itemTree GetItemNewShape()
        {
            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            return mInstanceFileExplorer.mItemNewShape;
        }

        /// <summary>
        /// Renvoie l'item référent pour les ajouts d'items Button dans la timeline
        /// </summary>
        public static itemTree GetItemNewButton()
        {
            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            return mInstanceFileExplorer.mItemNewButton;
        }

        /// <summary>
        /// Activation de la methode Update
        /// </summary>
        public static void UpdateAll(bool hardUpdate = false)
        {
            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            // While files are still queued, a soft update returns without doing anything and a
            // hard one empties the queue first. With an empty queue the media feature cache is
            // reloaded from the file in the parent folder of the root before the tree is rebuilt.
            if (mInstanceFileExplorer.mAllFileItemsToProcess.Count > 0)
            {
                if (hardUpdate)
                    mInstanceFileExplorer.mAllFileItemsToProcess.Clear();
                else
                    return;
            }
            else
            {
                CacheMediaFeaturesManager.LoadDatas(MimeVex.Settings.ChutierPath + "/../" + MimeVex.Settings.CacheMediaFeatureFilename);
            }

            Debug.LogWarning("FileExplorer - UpdateAll  (hard=" + hardUpdate + ")");

            // Nodes are rebuilt before the tree panel, because UpdateDisplayTree reads mItemsTree
            // and the new nodes. onUpdateAll listeners then see the new tree.
            mInstanceFileExplorer.UpdateFileList(hardUpdate);
            mInstanceFileExplorer.UpdateDisplayTree();
            onUpdateAll.Invoke();

            // After a hard update the root folder is selected, replacing the folder UpdateFileList
            // selected by its old path.
            if (hardUpdate) mInstanceFileExplorer.OnSelectFirstFolder();
        }

        /// <summary>
        /// Methode a utiliser si besoin de déclencher un refresh depuis ne classe d'un autre namespace
        /// </summary>
        public static void NeedUpdateAll(bool hardUpdate = false)
        {
            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            // Only sets a flag; Update runs the refresh on its next frame, and a hard request
            // there replaces a soft one. Several calls before that frame give a single refresh.
            if (hardUpdate)
                mInstanceFileExplorer.mNeedUpdateDisplayHard = true;
            else
                mInstanceFileExplorer.mNeedUpdateDisplay = true;
        }

        /// <summary>
        /// Cache les informations du fichier
        /// </summary>
        public static void ClearFileInfo()
        {
            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            // Blanks the six value fields of the info panel and hides their rows. These paths are
            // relative to this object and must match the prefab hierarchy, as Find returns null
            // otherwise.
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Nom/Value").GetComponent<Text>().text = string.Empty;
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Format/Value").GetComponent<Text>().text = string.Empty;
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Resolution/Value").GetComponent<Text>().text = string.Empty;
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Poid/Value").GetComponent<Text>().text = string.Empty;
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Duree/Value").GetComponent<Text>().text = string.Empty;
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Audio/Value").GetComponent<Text>().text = string.Empty;
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Nom").gameObject.SetActive(false);
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Format").gameObject.SetActive(false);
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Resolution").gameObject.SetActive(false);
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Poid").gameObject.SetActive(false);
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Duree").gameObject.SetActive(false);
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Audio").gameObject.SetActive(false);
        }

        /// <summary>
        /// Met a jour les UIText pour l'affichage des informations d'un fichier
        /// </summary>
        public static void UpdateFileInfo(Texture2D tex, string filename, long filesize)
        {
            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            // For an image, name, extension, the pixel size of the given texture and the size in
            // megabytes are shown. Duration and audio get a dash and their rows stay hidden.
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Nom/Value").GetComponent<Text>().text = filename;
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Format/Value").GetComponent<Text>().text = Path.GetExtension(filename);
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Resolution/Value").GetComponent<Text>().text = tex.width + " x " + tex.height;
            // Bytes over 1024 times 1024 with two decimals: 5242880 bytes gives 5.00 Mo. The
            // decimal separator follows the current culture.
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Poid/Value").GetComponent<Text>().text = string.Format("{0:0.00} Mo", (filesize / (1024f * 1024f)));
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Duree/Value").GetComponent<Text>().text = "-";
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Audio/Value").GetComponent<Text>().text = "-";
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Nom").gameObject.SetActive(true);
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Format").gameObject.SetActive(true);
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Resolution").gameObject.SetActive(true);
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Poid").gameObject.SetActive(true);
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Duree").gameObject.SetActive(false);
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Audio").gameObject.SetActive(false);
        }

        /// <summary>
        /// Met a jour les UIText pour l'affichage des informations d'un fichier video
        /// </summary>
        public static void UpdateFileInfo(RenderHeads.Media.AVProVideo.MediaPlayer mp, string filename, long filesize)
        {
            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Nom/Value").GetComponent<Text>().text = filename;
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Format/Value").GetComponent<Text>().text = Path.GetExtension(filename);

            // A null player stands for a file that could not be opened: the format row shows the
            // localised error text instead of the extension, and only the name, format and size
            // rows are shown.
            if (mp != null)
            {
                // Resolution comes from the player's video track and duration is milliseconds over
                // 1000, so 12500 ms shows 12.50 Sec. The resolution and audio rows are shown only
                // when the file has a video track.
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Resolution/Value").GetComponent<Text>().text = mp.Info.GetVideoWidth() + " x " + mp.Info.GetVideoHeight();
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Poid/Value").GetComponent<Text>().text = string.Format("{0:0.00} Mo", (filesize / (1024f * 1024f)));
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Duree/Value").GetComponent<Text>().text = string.Format("{0:0.00} Sec", (mp.Info.GetDurationMs() / 1000f));
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Audio/Value").GetComponent<Text>().text = "" + mp.Info.HasAudio();
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Nom").gameObject.SetActive(true);
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Format").gameObject.SetActive(true);
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Resolution").gameObject.SetActive(mp.Info.HasVideo());
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Poid").gameObject.SetActive(true);
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Duree").gameObject.SetActive(true);
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Audio").gameObject.SetActive(mp.Info.HasVideo());
            }
            else
            {
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Format/Value").GetComponent<Text>().text = "[" + Localisation.GetString("Dialog_ERROR_030") + "]";
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Poid/Value").GetComponent<Text>().text = string.Format("{0:0.00} Mo", (filesize / (1024f * 1024f)));
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Nom").gameObject.SetActive(true);
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Format").gameObject.SetActive(true);
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Resolution").gameObject.SetActive(false);
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Poid").gameObject.SetActive(true);
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Duree").gameObject.SetActive(false);
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Audio").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Met a jour les UIText pour l'affichage des informations d'un fichier
        /// </summary>
        public static void UpdateFileInfo(string filename, long filesize, eFileType fileType)
        {
            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            // Used for files shown without a player or texture: only name, format and size appear,
            // and the other rows are hidden.
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Nom/Value").GetComponent<Text>().text = filename;
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Format/Value").GetComponent<Text>().text = Path.GetExtension(filename);
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Poid/Value").GetComponent<Text>().text = string.Format("{0:0.00} Mo", (filesize / (1024f * 1024f)));
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Nom").gameObject.SetActive(true);
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Format").gameObject.SetActive(true);
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Resolution").gameObject.SetActive(false);
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Poid").gameObject.SetActive(true);
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Duree").gameObject.SetActive(false);
            mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Audio").gameObject.SetActive(false);
            // An Error item keeps its name and size but shows the localised error text in the
            // format row.
            if (fileType == eFileType.Error)
            {
                mInstanceFileExplorer.transform.Find("HorizontalLayout/Part3/VerticalLayout/Part2/VerticalLayout/LayoutField_Format/Value").GetComponent<Text>().text = "[" + Localisation.GetString("Dialog_ERROR_030") + "]";
            }
        }

        /// <summary>
        /// Raised by the static actions below. onDelete and onRename fire right after their dialog
        /// opens, before the user answers. onImportFile fires per copied file with source and
        /// destination, onUploadFile with the URL and destination from the upload window,
        /// onMoveFile with the old and new full paths, onNewFolder with the created path.
        /// </summary>
        static public FileExplorerEvent_Item onDelete = new FileExplorerEvent_Item();
        static public FileExplorerEvent_Item onRename = new FileExplorerEvent_Item();
        static public FileExplorerEvent_ImportFile onImportFile = new FileExplorerEvent_ImportFile();
        static public FileExplorerEvent_ImportFile onUploadFile = new FileExplorerEvent_ImportFile();
        static public FileExplorerEvent_MoveFile onMoveFile = new FileExplorerEvent_MoveFile();
        static public FileExplorerEvent_NewFolder onNewFolder = new FileExplorerEvent_NewFolder();

        /// <summary>
        /// Raised at the end of each UpdateAll that is not dropped, after the nodes and the tree
        /// panel are rebuilt.
        /// </summary>
        static public UnityEvent onUpdateAll = new UnityEvent();

        /// <summary>
        /// Suppression d'un item
        /// </summary>
        public static void DeleteItem(itemTree it, bool updateDisplayAtEnd = true, Action deleteDone = null)
        {
            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            // Only opens the confirmation dialog; the file is removed later in its callback, so
            // onDelete below fires before anything is deleted, and also when the user cancels.
            mInstanceFileExplorer.OnClicDelete(it);
            onDelete.Invoke(it);
        }

        /// <summary>
        /// Renome un item
        /// </summary>
        public static void RenameItem(itemTree it)
        {
            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            // Opens the rename dialog; onRename fires before the user has entered a name.
            mInstanceFileExplorer.OnRenameItem(it);
            onRename.Invoke(it);
        }

        /// <summary>
        /// Montre l'item dans l'explorer window
        /// </summary>
        public static void ShowInExplorer(itemTree it)
        {
            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            // Opens the folder itself, or the folder holding a file, in the system file browser.
            mInstanceFileExplorer.OnShowInExplorer(it);
        }

        /// <summary>
        /// Fenetre pour import un ou plusieurs fichiers externes vers le chutier
        /// </summary>
        public static void InportFile()
        {
            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            // The target is the selected folder, so one must be selected; Start selects the root
            // through UpdateFileList.
            Debug.Log("IMPORT on " + mInstanceFileExplorer.mSelectedItemTree.path);

            // The browser callback gets every picked file. Each is copied into the selected folder
            // under its own name; a name already present there is skipped with a warning, and a
            // failed copy shows an error and moves on to the next file.
            FileBrowserManager.Open((string[] filePathArray) =>
            {
                for (int i = 0; i < filePathArray.Length; ++i)
                {
                    try
                    {
                        Debug.Log("[Open Multiple Files] Selected file #" + i + ": " + filePathArray[i]);
                        string destsalive = mInstanceFileExplorer.mSelectedItemTree.path + "/" + Path.GetFileName(filePathArray[i]);
                        if (File.Exists(destsalive))
                        {
                            DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Warning, null, new object[] { Localisation.GetString("Dialog_MSG_023") });
                            continue;
                        }

                        File.Copy(filePathArray[i], destsalive, true);

                        onImportFile.Invoke(filePathArray[i], destsalive);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarning(ex.Message);
                        DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_ERROR_023") + "\nFileExplorer.InportFile\n" + ex.Message });
                    }
                }
                // One soft refresh after the whole batch, so the copied files are indexed and
                // queued on the next frame.
                mInstanceFileExplorer.mNeedUpdateDisplay = true;
            },
            () => 
            {
                Debug.Log("[Open Multiple Files] Canceled");
            });
        }

        /// <summary>
        /// Upload les fichiers automatiquement depuis le serveur
        /// </summary>
        public static void UploadFile()
        {
            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            Debug.Log("UPLOAD on " + mInstanceFileExplorer.mSelectedItemTree.path);

            // Requires a connected session. The upload window gets the selected folder path and
            // reports each finished file as URL and destination path, which goes to onUploadFile;
            // no refresh is requested here.
            if (SessionManager.IsUserConnected())
            {
                WindowUploadFile.Open(mInstanceFileExplorer.mSelectedItemTree.path, null, (string url, string destPath) =>
                {
                    onUploadFile.Invoke(url, destPath);
                });
            }
            else
            {
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_MSG_017") });
            }
        }

        public static void NouveauDossier()
        {
            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            // Finds the first free name in the selected folder: New folder, then New folder (1),
            // New folder (2) and so on. If New folder and New folder (1) both exist, the loop
            // stops at New folder (2).
            string dest = mInstanceFileExplorer.mSelectedItemTree.path + "/New folder";
            string dest2 = dest;
            int i = 1;
            while (Directory.Exists(dest2))
            {
                dest2 = dest + " (" + i + ")";
                ++i;
            }
            try
            {
                Directory.CreateDirectory(dest2);
                // The parent is marked open so the new folder shows in the tree after the refresh.
                mInstanceFileExplorer.mSelectedItemTree.SetOpen(true);

                onNewFolder.Invoke(dest2);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
            // The refresh is requested even when creating the folder failed.
            mInstanceFileExplorer.mNeedUpdateDisplay = true;
        }

        /// <summary>
        /// Change le mode d'affichage central, liste ou texture
        /// </summary>
        public static void SetDisplayMode(eDisplayMode mode)
        {
            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            // Nothing changes when the mode is already current. mDisplayMode starts as List, so
            // the call in Start only acts if the inspector value differs.
            if (mode != mInstanceFileExplorer.mDisplayMode)
            {
                mInstanceFileExplorer.mDisplayMode = mode;
                switch (mInstanceFileExplorer.mDisplayMode)
                {
                    case eDisplayMode.List:
                        mInstanceFileExplorer.mFileListScrollView.GetComponent<ScrollRect>().content = mInstanceFileExplorer.mFileListContent.GetComponent<RectTransform>();
                        mInstanceFileExplorer.mFileListContent.SetActive(true);
                        mInstanceFileExplorer.mVigneteListContent.SetActive(false);
                        break;
                    case eDisplayMode.Vignetes:
                        mInstanceFileExplorer.mFileListScrollView.GetComponent<ScrollRect>().content = mInstanceFileExplorer.mVigneteListContent.GetComponent<RectTransform>();
                        mInstanceFileExplorer.mFileListContent.SetActive(false);
                        mInstanceFileExplorer.mVigneteListContent.SetActive(true);
                        break;
                }
                mInstanceFileExplorer.mFileListScrollView.GetComponent<ScrollRect>().content = mode == eDisplayMode.List ? mInstanceFileExplorer.mFileListContent.GetComponent<RectTransform>() : mInstanceFileExplorer.mVigneteListContent.GetComponent<RectTransform>();
                // The panel itself is rebuilt by the soft refresh on the next Update.
                mInstanceFileExplorer.mNeedUpdateDisplay = true;
            }
        }

        /// <summary>
        /// Applique un filtre sur le type d'élément affiché
        /// </summary>
        public static void SetFilter(eFileType ft, bool update = true)
        {
            // Reads the instance field directly, so the instance must already be set. The filter
            // is read only when file nodes are built; a soft update reuses existing nodes, so only
            // the hard update here reapplies it to every file.
            mInstanceFileExplorer.mFilter = ft;
            if (update) UpdateAll(true);
        }

        /// <summary>
        /// Enleve le filtre sur le type d'élément affiché
        /// </summary>
        public static void RemoveFilter(bool update = true)
        {
            mInstanceFileExplorer.mFilter = eFileType.Unknow;
            if (update) UpdateAll(true);
        }

        #endregion

        #region Private Methods

        private void Start()
        {
            // Each pseudo-item has no parent, zero size and date, is closed and unselected, and
            // gets the clip duration from settings with no video size, audio or video track.
            mItemNewText = new itemTree(null, eFileType.TextZone, "New Text", "\\#Text#", 0, 0, 0, false, false, false, null, null);
            mItemNewText.videoDurationMs = MimeVex.Settings.TextZoneClipDurationMS;
            mItemNewText.videoWidth = 0;
            mItemNewText.videoHeight = 0;
            mItemNewText.videohasAudio = false;
            mItemNewText.videohasVideo = false;

            mItemNewShape = new itemTree(null, eFileType.Shape, "Shape", "\\#Shape#", 0, 0, 0, false, false, false, null, null);
            mItemNewShape.videoDurationMs = MimeVex.Settings.TextZoneClipDurationMS;
            mItemNewShape.videoWidth = 0;
            mItemNewShape.videoHeight = 0;
            mItemNewShape.videohasAudio = false;
            mItemNewShape.videohasVideo = false;

            mItemNewButton = new itemTree(null, eFileType.Button, "Button", "\\#Button#", 0, 0, 0, false, false, false, null, null);
            mItemNewButton.videoDurationMs = MimeVex.Settings.TextZoneClipDurationMS;
            mItemNewButton.videoWidth = 0;
            mItemNewButton.videoHeight = 0;
            mItemNewButton.videohasAudio = false;
            mItemNewButton.videohasVideo = false;

            // These lookups must come before the first UpdateFileList, since it selects the root
            // through OnSelectFolder, which rebuilds the tree and file panels from these objects.
            mTreeContent = transform.Find("HorizontalLayout/Part1/VerticalLayout/Tree/Scroll View/Viewport/Content").gameObject;
            mFileListScrollView = transform.Find("HorizontalLayout/Part2/VerticalLayout/FileList/Scroll View").gameObject;
            mFileListContent = transform.Find("HorizontalLayout/Part2/VerticalLayout/FileList/Scroll View/Viewport/Content").gameObject;
            mVigneteListContent = transform.Find("HorizontalLayout/Part2/VerticalLayout/FileList/Scroll View/Viewport/ContentVignetes").gameObject;
            mBusy = transform.Find("Busy").gameObject;

            // Hidden at first; Update shows it while files are queued.
            mBusy.SetActive(false);

            // The first build has no old nodes to reuse, so every file under the root is queued.
            UpdateFileList();
            UpdateDisplayTree();

            // The first MediaPlayer serves the processing queue and the second the extract jobs.
            // Exactly two are expected; any other count is logged as an error.
            RenderHeads.Media.AVProVideo.MediaPlayer[] _mp = GetComponents<RenderHeads.Media.AVProVideo.MediaPlayer>();
            if (_mp.Length != 2)
            {
                Debug.LogError("le FileExplorer doit disposer de 2 MediaPlayer !!!");
            }
            mp = _mp[0];
            mp.Events.AddListener(OnVideoEvent);
            mpToExtract = _mp[1];

            if (mInstanceFileExplorer == null) mInstanceFileExplorer = UnityEngine.GameObject.Find("FileExplorer").GetComponent<FileExplorer>();

            // The import button label is translated again whenever the language is applied.
            Localisation.onApplyLocalisation += (object sender, EventArgs args) => 
            {
                if (mImportButton != null) mImportButton.transform.Find("LineOfFileList/Text").GetComponent<Text>().text = Localisation.GetString("Editeur_Chutier_ButtonImport");
            };

            // The panel buttons call the static actions, which act on the scene instance.
            transform.Find("HorizontalLayout/Part2/VerticalLayout/Buttons/Button_Importer").GetComponent<Button>().onClick.AddListener(delegate { InportFile(); });
            transform.Find("HorizontalLayout/Part2/VerticalLayout/Buttons/Button_Download").GetComponent<Button>().onClick.AddListener(delegate { UploadFile(); });
            transform.Find("HorizontalLayout/Part1/VerticalLayout/ZoneButton/Button_NouveauDossier").GetComponent<Button>().onClick.AddListener(delegate { NouveauDossier(); });
            transform.Find("HorizontalLayout/Part2/VerticalLayout/FileList/Barre/Button_display_vignetes").GetComponent<Button>().onClick.AddListener(delegate { SetDisplayMode(eDisplayMode.Vignetes); });
            transform.Find("HorizontalLayout/Part2/VerticalLayout/FileList/Barre/Button_display_list").GetComponent<Button>().onClick.AddListener(delegate { SetDisplayMode(eDisplayMode.List); });

            SetDisplayMode(eDisplayMode.List);
        }

        /// <summary>
        /// Listener registered on the first MediaPlayer in Start. Each event goes to the handler
        /// set by OpenMediaPlayer and is dropped when none is set.
        /// </summary>
        public void OnVideoEvent(RenderHeads.Media.AVProVideo.MediaPlayer _mp, RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType et, RenderHeads.Media.AVProVideo.ErrorCode err)
        {
            if (mCallbackMediaPlayerEvent != null) mCallbackMediaPlayerEvent(_mp, et, err);
        }

        /// <summary>
        /// Each frame runs in order: the busy overlay, the processing queue, pending refresh
        /// requests, the F5 key, and one step of the first extract job.
        /// </summary>
        private void Update()
        {
            // When files are queued and the overlay is hidden, it is shown and the frame ends, so
            // it is visible for at least one frame before work starts.
            if(!mBusy.activeSelf && mAllFileItemsToProcess.Count > 0)
            {
                mBusy.SetActive(true);
                return;
            }
            else mBusy.SetActive(mAllFileItemsToProcess.Count > 0);

            // Items served from the caches finish in the same pass, so several can complete in one
            // frame. The loop stops once an item opens the player, since mWaitingReadyToPlay stays
            // true until ProcessMediaPlayerEvent clears it.
            while (mAllFileItemsToProcess.Count > 0 && !mWaitingReadyToPlay)
            {
                --mFrameToWait;
                // This return ends the whole Update, so refresh requests, F5 and extract jobs also
                // wait for that frame.
                if (mFrameToWait > 0) return;

                // The item stays at index 0 until its work is done; each branch below, or the
                // player result, removes it.
                mCurrentItemProcessing = mAllFileItemsToProcess[0];

                Debug.Log("---------- Update, va processer item 0 / " + mAllFileItemsToProcess.Count + "      Process:" + mCurrentItemProcessing.fileType + "     path=" + mCurrentItemProcessing.path);

                switch (mCurrentItemProcessing.fileType)
                {
                    case eFileType.Video:
                        // A video is opened only when the feature cache has no entry with the
                        // file's current date or no thumbnail exists. Otherwise both come from the
                        // caches and the item finishes at once.
                        bool hasCache = CacheMediaFeaturesManager.HasMediaWithSameDate(mCurrentItemProcessing.path);
                        bool hasThumb = ThumbsManager.ExistThumb(mCurrentItemProcessing.path);

                        if (!hasCache || !hasThumb)
                        {
                            // Set before opening so the while loop exits after this pass and waits
                            // for the player result.
                            mWaitingReadyToPlay = true;
                            // The file is opened without playing. The callback saves the cache
                            // when this was the last queued item, because the save at the end of
                            // this loop has already run while the item was still queued.
                            bool _open = OpenMediaPlayer(mCurrentItemProcessing.path, (RenderHeads.Media.AVProVideo.MediaPlayer _mp, RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType et, RenderHeads.Media.AVProVideo.ErrorCode err) =>
                            {
                                ProcessMediaPlayerEvent(_mp, et, err);

                                if (mAllFileItemsToProcess.Count == 0)
                                {
                                    CacheMediaFeaturesManager.SaveDatas(MimeVex.Settings.ChutierPath + "/../" + MimeVex.Settings.CacheMediaFeatureFilename);
                                }
                            }, false);
                            // If the open fails, the item is handled as a player error, so the
                            // queue moves on.
                            if (!_open)
                            {
                                Debug.LogError("OpenVideoFromFile Return FALSE !!! on " + mCurrentItemProcessing.path);
                                ProcessMediaPlayerEvent(mp, RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.Error, default(RenderHeads.Media.AVProVideo.ErrorCode));
                            }
                        }
                        else
                        {
                            // A cached video skips the player and therefore gets no extract job;
                            // its thumbnail is loaded into the item's vignette texture.
                            mWaitingReadyToPlay = false;
                            mCurrentItemProcessing.UpdateDataByMediaPlayer(CacheMediaFeaturesManager.GetMediaFeature(mCurrentItemProcessing.path));
                            ThumbsManager.GetThumb(mCurrentItemProcessing.path, mCurrentItemProcessing.GetVigneteTexture());
                            mAllFileItemsToProcess.RemoveAt(0);
                        }
                        break;
                    case eFileType.Audio:
                        // Audio needs only the feature cache, with no thumbnail check; a cached
                        // file finishes the same way as a cached video.
                        bool ex = CacheMediaFeaturesManager.HasMediaWithSameDate(mCurrentItemProcessing.path);
                        bool exis = !ex;
                        if (exis)
                        {
                            mWaitingReadyToPlay = true;
                            bool _open = OpenMediaPlayer(mCurrentItemProcessing.path, (RenderHeads.Media.AVProVideo.MediaPlayer _mp, RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType et, RenderHeads.Media.AVProVideo.ErrorCode err) =>
                            {
                                ProcessMediaPlayerEvent(_mp, et, err);

                                if (mAllFileItemsToProcess.Count == 0)
                                {
                                    CacheMediaFeaturesManager.SaveDatas(MimeVex.Settings.ChutierPath + "/../" + MimeVex.Settings.CacheMediaFeatureFilename);
                                }
                            }, false);
                            if (!_open)
                            {
                                Debug.LogError("OpenVideoFromFile Return FALSE !!! on " + mCurrentItemProcessing.path);
                                ProcessMediaPlayerEvent(mp, RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.Error, default(RenderHeads.Media.AVProVideo.ErrorCode));
                            }
                        }
                        else
                        {
                            mWaitingReadyToPlay = false;
                            mCurrentItemProcessing.UpdateDataByMediaPlayer(CacheMediaFeaturesManager.GetMediaFeature(mCurrentItemProcessing.path));
                            ThumbsManager.GetThumb(mCurrentItemProcessing.path, mCurrentItemProcessing.GetVigneteTexture());
                            mAllFileItemsToProcess.RemoveAt(0);
                        }
                        break;
                    case eFileType.Image:
                        // Images never use the player. On a cache hit the features are copied;
                        // otherwise the file is decoded for its size, and a cache entry and a
                        // thumbnail are written.
                        mWaitingReadyToPlay = false;
                        if (CacheMediaFeaturesManager.HasMediaWithSameDate(mCurrentItemProcessing.path))
                        {
                            mCurrentItemProcessing.UpdateDataByMediaPlayer(CacheMediaFeaturesManager.GetMediaFeature(mCurrentItemProcessing.path));
                        }
                        else
                        {
                            // The 8 x 8 texture is only a container that LoadImage resizes to the
                            // decoded image; it is destroyed after the try in every case.
                            Texture2D tt = new Texture2D(8, 8);
                            try
                            {
                                byte[] x = File.ReadAllBytes(mCurrentItemProcessing.path);
                                bool t = tt.LoadImage(x);
                                if (t)
                                {
                                    mCurrentItemProcessing.UpdateDataByMediaPlayer(tt);
                                    CacheMediaFeaturesManager.AddMediaImage(mCurrentItemProcessing.path, mCurrentItemProcessing.videoWidth, mCurrentItemProcessing.videoHeight);
                                    ThumbsManager.AddThumb(tt, mCurrentItemProcessing.path, mCurrentItemProcessing.GetVigneteTexture());
                                }
                                else
                                {
                                    Debug.LogWarning("Image non lisible. " + mCurrentItemProcessing.path);
                                }
                            }
                            catch (Exception)
                            {
                                // A read failure shows an error dialog, and the item is still
                                // removed below, so one bad file does not stall the queue.
                                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_ERROR_023") + "\nDaldeVio.FileExplorer.Update"});
                            }
                            Destroy(tt);
                        }
                        // The thumbnail is reused only when it exists and settings don't force
                        // ignoring the cache; otherwise the file is decoded again to build it.
                        if (ThumbsManager.ExistThumb(mCurrentItemProcessing.path) && mCurrentItemProcessing.path != null && !MimeVex.Settings.FileExplorerForceIgnoreCache)
                        {
                            ThumbsManager.GetThumb(mCurrentItemProcessing.path, mCurrentItemProcessing.GetVigneteTexture());
                        }
                        else
                        {
                            Texture2D tt = new Texture2D(8, 8);
                            try
                            {
                                byte[] x = File.ReadAllBytes(mCurrentItemProcessing.path);
                                bool t = tt.LoadImage(x);
                                if (t)
                                {
                                    ThumbsManager.AddThumb(tt, mCurrentItemProcessing.path, mCurrentItemProcessing.GetVigneteTexture());
                                }
                                else
                                {
                                    Debug.LogWarning("Image non lisible. " + mCurrentItemProcessing.path);
                                }
                            }
                            catch (Exception)
                            {
                                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_ERROR_023") + "\nDaldeVio.FileExplorer.Update" });
                            }
                            Destroy(tt);
                        }
                        mAllFileItemsToProcess.RemoveAt(0);
                        break;
                    // Text zones and every other type need no reading and leave the queue at once.
                    case eFileType.TextZone:
                        mAllFileItemsToProcess.RemoveAt(0);
                        mWaitingReadyToPlay = false;
                        break;
                    default:
                        mAllFileItemsToProcess.RemoveAt(0);
                        mWaitingReadyToPlay = false;
                        break;
                }

                // Saves the cache once the queue empties after an item finished in this loop;
                // items finished by the player save in their own callback.
                if (mAllFileItemsToProcess.Count == 0)
                {
                    CacheMediaFeaturesManager.SaveDatas(MimeVex.Settings.ChutierPath + "/../" + MimeVex.Settings.CacheMediaFeatureFilename);
                }
            }

            // A hard request absorbs a soft one, so only one rebuild runs. Each clears the queue
            // before UpdateAll, because UpdateAll drops a soft update while files are queued.
            if (mNeedUpdateDisplayHard && mNeedUpdateDisplay) mNeedUpdateDisplay = false;
            if (mNeedUpdateDisplay)
            {
                mAllFileItemsToProcess.Clear();
                UpdateAll();
            }
            if (mNeedUpdateDisplayHard)
            {
                mAllFileItemsToProcess.Clear();
                UpdateAll(true);
            }
            mNeedUpdateDisplay = false;
            mNeedUpdateDisplayHard = false;

            // F5 requests a hard rebuild, which runs in the next frame.
            if (Input.GetKeyDown(KeyCode.F5))
            {
                mNeedUpdateDisplayHard = true;
            }

            // Only the first job moves, one step per frame: a NotStarted job is started with an
            // empty completion callback, a running job is polled through Process, and a finished
            // one is removed so the next starts a frame later.
            if (mExtractToProcess.Count > 0)
            {
                switch (mExtractToProcess[0].state)
                {
                    case extract.eState.NotStarted:
                        mExtractToProcess[0].StartExtraction(() =>
                        {

                        });
                        break;
                    case extract.eState.Running_WaitingVideoReady:
                    case extract.eState.Running_WaitingExtractCallback:
                        mExtractToProcess[0].Process();
                        break;
                    case extract.eState.Finish:
                        mExtractToProcess.RemoveAt(0);
                        break;
                }
            }
        }

        /// <summary>
        /// Completes the current queue item from a player result. Only ReadyToPlay and Error finish
        /// it; other event types leave the player open and the queue waiting.
        /// </summary>
        public void ProcessMediaPlayerEvent(RenderHeads.Media.AVProVideo.MediaPlayer _mp, RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType et, RenderHeads.Media.AVProVideo.ErrorCode err)
        {
            Debug.Log("ProcessMediaPlayerEvent   ev=" + et);
            switch (et)
            {
                case RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.ReadyToPlay:
                    // Cleared first so further events from this open are not forwarded here again.
                    mCallbackMediaPlayerEvent = null;
                    // Features are read from the first player field; OnVideoEvent is registered
                    // only on that player, so it is the same object as the one passed in.
                    mCurrentItemProcessing.UpdateDataByMediaPlayer(mp);
                    CacheMediaFeaturesManager.AddMediaVideo(mCurrentItemProcessing.path, mCurrentItemProcessing.videoWidth, mCurrentItemProcessing.videoHeight, mCurrentItemProcessing.videoDurationMs, mCurrentItemProcessing.videohasVideo, mCurrentItemProcessing.videohasAudio);
                    // Only files with a video track get an extract job, and at most one per item:
                    // ExistItemPredicate compares against the static itemToFind set just before.
                    if (mp.Info.HasVideo())
                    {
                        extract.itemToFind = mCurrentItemProcessing;
                        if (!mExtractToProcess.Exists(extract.ExistItemPredicate))
                        {
                            mExtractToProcess.Add(new extract(mCurrentItemProcessing, mpToExtract));
                        }
                    }
                    // The item leaves the queue and the two-frame pause described at mFrameToWait
                    // starts.
                    mAllFileItemsToProcess.RemoveAt(0);
                    mWaitingReadyToPlay = false;
                    mFrameToWait = 2;
                    break;
                case RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.FirstFrameReady:
                    break;
                case RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.FinishedPlaying:
                    break;
                case RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.Error:
                    mCallbackMediaPlayerEvent = null;
                    // The item becomes an Error file: its name text turns red and its icon becomes
                    // the generic file icon when that UI exists, and error data is filled in. It
                    // still leaves the queue, so processing goes on.
                    mCurrentItemProcessing.fileType = eFileType.Error;
                    if (mCurrentItemProcessing.mUiTextInfoName != null)
                    {
                        mCurrentItemProcessing.mUiTextInfoName.color = Color.red;
                    }
                    if (mCurrentItemProcessing.mUiIcon != null)
                    {
                        mCurrentItemProcessing.mUiIcon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/NewUI2017/FileExplorer/icon_bt_file");
                    }
                    mCurrentItemProcessing.UpdateDataByMediaPlayerIfVideoError();
                    mAllFileItemsToProcess.RemoveAt(0);
                    mWaitingReadyToPlay = false;
                    mFrameToWait = 2;
                    break;
            }
        }

        /// <summary>
        /// Open un fichier video par MediaPlayer pour pouvoir l'afficher et l'extraire
        /// </summary>
        public bool OpenMediaPlayer(string path, Action<RenderHeads.Media.AVProVideo.MediaPlayer, RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType, RenderHeads.Media.AVProVideo.ErrorCode> cbEvents, bool autoPlay = true)
        {
            // The handler is stored before the open call, so events raised during the open already
            // reach it. The path is taken as an absolute path or URL, and the player's open result
            // is returned.
            mCallbackMediaPlayerEvent = cbEvents;

            bool op = mp.OpenVideoFromFile(RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.AbsolutePathOrURL, path, autoPlay);

            return op;
        }

        /// <summary>
        /// Deplace un fichier d'un dossier vers un autre
        /// </summary>
        public void OnMoveFileOnFolder(itemTree file, itemTree folder)
        {
            try
            {
                // Both paths are made absolute so they can be compared. An existing target asks
                // for confirmation; on OK it is deleted and replaced, unless it is the same file
                // as the source, and then nothing happens.
                string orig = Path.GetFullPath(file.path);
                string dest = folder.path + "/" + Path.GetFileName(file.path);
                Debug.LogWarning("Move file " + orig + "   ---->   " + dest);
                string dest2 = Path.GetFullPath(dest);
                if (File.Exists(dest2))
                {
                    DialogBox.Open(DialogBox.eType.MessageOkCancel, (rep, parametres) =>
                    {
                        switch (rep)
                        {
                            case DialogBox.eResponse.OK:
                                try
                                {
                                    if (orig != dest2)
                                    {
                                        File.Delete(dest2);
                                        File.Move(orig, dest2);
                                        UpdateAll();
                                        onMoveFile.Invoke(orig, dest2);
                                    }
                                }
                                catch (Exception ex2)
                                {
                                    DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_ERROR_023") + "\nFileExplorer.OnMoveFileOnFolder\n" + ex2.Message });
                                }
                                break;
                            case DialogBox.eResponse.CANCEL:
                                break;
                        }
                    }, new object[] { Localisation.GetString("Dialog_MSG_019") });
                }
                else
                {
                    // UpdateAll runs at once here rather than through the flag, and is dropped
                    // while files are still queued. onMoveFile follows only a successful move.
                    File.Move(orig, dest2);
                    UpdateAll();
                    onMoveFile.Invoke(orig, dest2);
                }
            }
            catch (Exception e)
            {
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_ERROR_023") + "\nFileExplorer.OnMoveFileOnFolder\n" + e.Message });
            }
        }

        /// <summary>
        /// Open un repertoire
        /// </summary>
        public void OnOpenFolder(itemTree it)
        {
            // Open state lives on the node and is carried across soft refreshes through the saved
            // nodes; only the tree panel is rebuilt.
            it.SetOpen(true);
            UpdateDisplayTree();
        }

        /// <summary>
        /// Close un repertoire
        /// </summary>
        public void OnCloseFolder(itemTree it)
        {
            it.SetOpen(false);
            UpdateDisplayTree();
        }

        /// <summary>
        /// Selection d'un repertoire
        /// </summary>
        public void OnSelectFolder(itemTree it)
        {
            // Selecting the current folder does nothing. Otherwise the file selection is dropped
            // and both the tree and the file panel are rebuilt for the new folder.
            if (mSelectedItemTree == it) return;
            if (mSelectedItemTree != null) mSelectedItemTree.Select(false);

            mSelectedItemTree = it;
            mSelectedItemFileList = null;
            it.Select(true);

            UpdateDisplayTree();
            UpdateDisplayList();
        }

        /// <summary>
        /// Selection du premier repertoire
        /// </summary>
        public void OnSelectFirstFolder()
        {
            // The first root node is the root folder itself.
            if (mItemsTree == null || mItemsTree.Count == 0) return;
            OnSelectFolder(mItemsTree[0]);
        }

        /// <summary>
        /// Selection d'un  fichier
        /// </summary>
        public void OnSelectFile(itemTree it)
        {
            // Clicking the selected file again only marks its list line and thumbnail again in
            // SelectionManager; no editor event is raised again.
            if (mSelectedItemFileList == it)
            {
                if (mSelectedItemFileList.lof != null) SelectionManager.Select(mSelectedItemFileList.lof.gameObject, false);
                if (mSelectedItemFileList.lov != null) SelectionManager.Select(mSelectedItemFileList.lov.gameObject, false);
                return;
            }
            if (mSelectedItemFileList != null) mSelectedItemFileList.Select(false);

            mSelectedItemFileList = it;
            Debug.Log("Select");
            it.Select(true);

            UpdateDisplayList();

            // One editor event per type; types not listed here raise none.
            switch (it.fileType)
            {
                case eFileType.Video:
                    EventsManagerEditeur.OnSelectVideoFileOnExplorer(mSelectedItemFileList);
                    break;
                case eFileType.Audio:
                    EventsManagerEditeur.OnSelectAudioFileOnExplorer(mSelectedItemFileList);
                    break;
                case eFileType.Image:
                    EventsManagerEditeur.OnSelectImageFileOnExplorer(mSelectedItemFileList);
                    break;
                case eFileType.TextZone:
                    EventsManagerEditeur.OnSelectTextZoneFileOnExplorer(mSelectedItemFileList);
                    break;
                case eFileType.Sequence:
                    EventsManagerEditeur.OnSelectSequenceFileOnExplorer(mSelectedItemFileList);
                    break;
                case eFileType.Error:
                    EventsManagerEditeur.OnSelectErrorFileOnExplorer(mSelectedItemFileList);
                    break;
                case eFileType.Unknow:
                    EventsManagerEditeur.OnSelectUnknowFileOnExplorer(mSelectedItemFileList);
                    break;
            }
        }

        /// <summary>
        /// Double clic sur un fichier
        /// </summary>
        public void OnDoubleClicFile(itemTree it)
        {
            // Unlike a single click, this always reselects and rebuilds the list. Only sequences
            // raise an editor event; the Video case does nothing.
            if (mSelectedItemFileList != null) mSelectedItemFileList.Select(false);

            mSelectedItemFileList = it;
            it.Select(true);

            UpdateDisplayList();

            switch (it.fileType)
            {
                case eFileType.Video:
                    break;
                case eFileType.Sequence:
                    EventsManagerEditeur.OnDoubleClicSequenceFileOnExplorer(mSelectedItemFileList);
                    break;
            }
        }

        /// <summary>
        /// Ouvre l'explorer windows au chemin correspondant a l'item
        /// </summary>
        public void OnShowInExplorer(itemTree it)
        {
            // The folder is started through the shell, which opens it in the system file browser.
            // For a file its containing folder is opened, without selecting the file. A path that
            // is neither folder nor file is ignored.
            string path = it.path;
            if (System.IO.Directory.Exists(path))
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = path;
                p.StartInfo.Arguments = string.Empty;
                p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.RedirectStandardOutput = false;
                p.StartInfo.RedirectStandardError = false;
                p.Start();
            }
            else if (System.IO.File.Exists(path))
            {
                string dir = System.IO.Path.GetDirectoryName(path);
                if (!System.IO.Directory.Exists(dir)) return;

                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = dir;
                p.StartInfo.Arguments = string.Empty;
                p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.RedirectStandardOutput = false;
                p.StartInfo.RedirectStandardError = false;
                p.Start();
            }
        }

        /// <summary>
        /// Renomme un fichier
        /// </summary>
        public void OnRenameItem(itemTree it)
        {
            // The dialog opens with the current name. Folders are renamed only if no file below
            // them is used by the timeline, files only if they are not used themselves. A failed
            // move is only logged and UpdateAll runs anyway, dropped while files are queued.
            WindowDialog.Open(WindowDialog.eType.Rename, (rep, parametres) =>
            {
                switch (rep)
                {
                    case DialogBox.eResponse.OK:
                        string txt = parametres != null ? (string)parametres[0] : string.Empty;
                        // An empty name or a dialog without parameters ends silently.
                        if (string.IsNullOrEmpty(txt)) return;
                        if (it.fileType == eFileType.Directoy)
                        {
                            if (ProcessDirectory_CheckIfGivenItemTreeIsUsedInTimeline(it) == false)
                            {
                                if (Directory.Exists(it.path))
                                {
                                    string path = Path.GetDirectoryName(it.path);
                                    // The new name replaces the last part of the path in the same
                                    // parent folder.
                                    string dest = Path.Combine(path, txt);
                                    try
                                    {
                                        Directory.Move(it.path, dest);
                                    }
                                    catch (Exception ex)
                                    {
                                        Debug.LogError(ex.Message);
                                    }
                                    UpdateAll();
                                }
                            }
                            else
                            {
                                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_MSG_009")});
                            }
                        }
                        else
                        {
                            if (MainLogicEditeur.mTimeLine.CheckIfGivenItemTreeIsUsedInTimeline(it) == false)
                            {
                                if (File.Exists(it.path))
                                {
                                    string path = Path.GetDirectoryName(it.path);
                                    // Renaming Root\clips\a.mp4 to b.mp4 gives Root\clips\b.mp4;
                                    // the text is used as typed, so the extension is not kept
                                    // unless typed.
                                    string dest = Path.Combine(path, txt);
                                    try
                                    {
                                        File.Move(it.path, dest);
                                    }
                                    catch (Exception ex)
                                    {
                                        Debug.LogError(ex.Message);
                                    }
                                    UpdateAll();
                                }
                            }
                            else
                            {
                                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_MSG_008") });
                            }
                        }
                        break;
                    case DialogBox.eResponse.CANCEL:
                        break;
                }
            } , new object[] { it.name });
        }

        /// <summary>
        /// Close tous les MediaPlayerIfNeed
        /// </summary>
        public void CloseAllToolPlayer()
        {
            // Closes both players so neither keeps a file open while it is deleted.
            mp.CloseVideo();
            mpToExtract.CloseVideo();
        }

        /// <summary>
        /// Clic sur le bouton delete
        /// </summary>
        public void OnClicDelete(itemTree it)
        {
            // Whether the item was the selected file decides below whether
            // MainLogicEditeur.UnloadVideoOnLecteurVideoChutier is called. The highlight is
            // dropped and both players are closed before asking.
            bool elementToDeleteIsActualyUsed = mSelectedItemFileList == it;
            if (mSelectedItemFileList != null) mSelectedItemFileList.Select(false);
            CloseAllToolPlayer();

            // Everything after the confirmation runs in the dialog callback; cancel leaves the
            // selected file set but unhighlighted.
            DialogBox.Open(DialogBox.eType.MessageOkCancel, DialogBox.eInfoType.Warning, (rep, parametres) =>
            {
                switch (rep)
                {
                    case DialogBox.eResponse.OK:
                        if (mSelectedItemFileList != null) mSelectedItemFileList.Select(false);
                        mSelectedItemFileList = null;

                        if (it.fileType == eFileType.Directoy)
                        {
                            // A folder is deleted recursively only when no file below it is used
                            // in the timeline.
                            if (ProcessDirectory_CheckIfGivenItemTreeIsUsedInTimeline(it) == false)
                            {
                                try
                                {
                                    if (Directory.Exists(it.path))
                                    {
                                        Directory.Delete(it.path, true);
                                        EventsManagerEditeur.OnDeleteVideoFileOnExplorer();
                                    }
                                }
                                catch (Exception)
                                {
                                    DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_MSG_010") });
                                }
                            }
                            else
                            {
                                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_MSG_009") });
                            }
                        }
                        else
                        {
                            // Video, audio and image files that were selected are unloaded through
                            // MainLogicEditeur before the timeline check, even when that check
                            // then refuses the delete.
                            if (elementToDeleteIsActualyUsed)
                            {
                                switch (it.fileType)
                                {
                                    case eFileType.Video:
                                        MainLogicEditeur.UnloadVideoOnLecteurVideoChutier();
                                        break;
                                    case eFileType.Audio:
                                        MainLogicEditeur.UnloadVideoOnLecteurVideoChutier();
                                        break;
                                    case eFileType.Image:
                                        MainLogicEditeur.UnloadVideoOnLecteurVideoChutier();
                                        break;
                                    case eFileType.TextZone:
                                        break;
                                    case eFileType.Sequence:
                                        break;
                                }
                            }
                            if (MainLogicEditeur.mTimeLine.CheckIfGivenItemTreeIsUsedInTimeline(it) == false)
                            {
                                try
                                {
                                    // A file already gone is skipped without a message.
                                    if (File.Exists(it.path))
                                    {
                                        File.Delete(it.path);
                                        EventsManagerEditeur.OnDeleteVideoFileOnExplorer();
                                    }
                                }
                                catch (Exception)
                                {
                                    DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_MSG_010") });
                                }
                            }
                            else
                            {
                                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[] { Localisation.GetString("Dialog_MSG_008") });
                            }
                        }

                        // Waits with the limit 3 for the path to disappear, then always requests a
                        // hard refresh; a timeout is only logged. File.Exists is false for a
                        // folder path, so for folders the condition holds at once.
                        AsynchronousTaskManager.WaitTrue(3, () =>
                        {
                            return (File.Exists(it.path) == false);
                        }, (r) =>
                        {
                            if (r == false) Debug.LogError("Delete impossible !!");
                            mNeedUpdateDisplayHard = true;
                        });
                        break;
                    case DialogBox.eResponse.CANCEL:
                        break;
                }
            }, new object[] { Localisation.GetString("Dialog_MSG_001") });
        }

        /// <summary>
        /// Verifie que le dossier pointé ou ces sous-dossier ne sont pas utilisés par la timeline
        /// </summary>
        public bool ProcessDirectory_CheckIfGivenItemTreeIsUsedInTimeline(itemTree itDirectory)
        {
            // Checks the node's files first, then each subfolder recursively, and returns at the
            // first file the timeline uses; an empty folder gives false. Only nodes already in the
            // tree are checked, not the disk.
            foreach (itemTree itfile in itDirectory.mFiles)
            {
                if (MainLogicEditeur.mTimeLine.CheckIfGivenItemTreeIsUsedInTimeline(itfile)) return true;
            }
            foreach (itemTree itfolder in itDirectory.mItems)
            {
                bool b = ProcessDirectory_CheckIfGivenItemTreeIsUsedInTimeline(itfolder);
                if (b) return true;
            }
            return false;
        }

        /// <summary>
        /// Met a jour la liste de fichier
        /// </summary>
        public void UpdateDisplayList()
        {
            // Rebuilds only the panel of the current display mode; the other keeps its old
            // children.
            switch (mDisplayMode)
            {
                case eDisplayMode.List:
                    UpdateDisplayFileList();
                    break;
                case eDisplayMode.Vignetes:
                    UpdateDisplayVigneteList();
                    break;
            }
        }

        /// <summary>
        /// Met a jour la liste de vignettes
        /// </summary>
        public void UpdateDisplayVigneteList()
        {
            // With no selected folder nothing changes. Destroy takes effect at the end of the
            // frame, so the child count stays fixed while this loop runs and every old tile is
            // visited.
            if (mSelectedItemTree == null) return;

            for (int i = 0; i < mVigneteListContent.transform.childCount; ++i) Destroy(mVigneteListContent.transform.GetChild(i).gameObject);

            foreach (itemTree it in mSelectedItemTree.mFiles)
            {
                if (!it.hideByFilter)
                {
                    // One tile per file the filter does not hide. The tile gets the item and the
                    // click handlers, and the item keeps the tile, its text, icon and image. The
                    // SelectionManager delete callback on the tile deletes this item.
                    GameObject ll = Instantiate(Resources.Load<GameObject>("Prefabs/ContentVignete"));
                    ll.transform.SetParent(mVigneteListContent.transform);
                    UITools.ResetScale(ll, true);
                    GameObject itvignette = ll.transform.Find("ItemOfVigneteList").gameObject;
                    LineOfVigneteList lov = itvignette.GetComponent<LineOfVigneteList>();
                    lov.init(it, OnSelectFile, OnDoubleClicFile, OnClicDelete);
                    it.lov = lov;
                    SelectionManager.UnSelect(it.lov.gameObject);
                    SelectionManager.RegisterCallback(it.lov.gameObject, (GameObject g) => OnClicDelete(it), null);
                    it.SetUIText(ll.transform.Find("ItemOfVigneteList/Text").GetComponent<Text>());
                    it.SetUIIcon(ll.transform.Find("ItemOfVigneteList/BackIcon/Icon").GetComponent<Image>());
                    it.SetUIImage(ll.transform.Find("ItemOfVigneteList/Image").GetComponent<RawImage>());
                }
            }
            // The selected file is marked again on its new tile; if the filter hides it, every
            // selection is cleared.
            if (mSelectedItemFileList != null)
            {
                if (!mSelectedItemFileList.hideByFilter)
                {
                    SelectionManager.Select(mSelectedItemFileList.lov.gameObject, false);
                }
                else
                {
                    SelectionManager.UnSelectAll();
                }
            }
        }

        /// <summary>
        /// Met a jour la liste des fichier
        /// </summary>
        public void UpdateDisplayFileList()
        {
            // Same rebuild as the thumbnail panel, with one text line per file instead of a tile.
            if (mSelectedItemTree == null) return;

            for (int i = 0; i < mFileListContent.transform.childCount; ++i) Destroy(mFileListContent.transform.GetChild(i).gameObject);

            foreach (itemTree it in mSelectedItemTree.mFiles)
            {
                if (!it.hideByFilter)
                {
                    GameObject ll = Instantiate(Resources.Load<GameObject>("Prefabs/ContentFile"));
                    ll.transform.SetParent(mFileListContent.transform);
                    UITools.ResetScale(ll, true);
                    GameObject itfile = ll.transform.Find("LineOfFileList").gameObject;
                    LineOfFileList lof = itfile.GetComponent<LineOfFileList>();
                    lof.init(it, OnSelectFile, OnDoubleClicFile, OnClicDelete);
                    it.lof = lof;
                    SelectionManager.UnSelect(it.lof.gameObject);
                    SelectionManager.RegisterCallback(it.lof.gameObject, (GameObject g) => OnClicDelete(it), null);
                    Text t = ll.transform.Find("LineOfFileList/Text").GetComponent<Text>();
                    it.SetUIText(t);
                    // Sequence lines show title, language and last change time instead of the file
                    // name, formatted from ticks as day, short month, four-digit year and 24-hour
                    // time in the current culture.
                    if(it.fileType == eFileType.Sequence)
                    {
                        DateTime dt = new DateTime(it.dateLastChange);
                        string localtime = dt.ToString("d MMM yyyy HH:mm:ss");
                        t.text = it.titre + "  [" + it.langue + "] [" + localtime + "]";
                    }
                    it.SetUIIcon(ll.transform.Find("LineOfFileList/Icon").GetComponent<Image>());
                }
            }
            if (mSelectedItemFileList != null)
            {
                if (!mSelectedItemFileList.hideByFilter)
                {
                    SelectionManager.Select(mSelectedItemFileList.lof.gameObject, false);
                }
                else
                {
                    SelectionManager.UnSelectAll();
                }
            }
        }

        /// <summary>
        /// Met a jour l'arbre entier
        /// </summary>
        public void UpdateDisplayTree()
        {
            // Every tree line is destroyed and lines are rebuilt for the open part of the tree. A
            // selected folder without a tree line is then deselected.
            for (int i = 0; i < mTreeContent.transform.childCount; ++i) Destroy(mTreeContent.transform.GetChild(i).gameObject);

            AddItemsToDisplayOnTree(mItemsTree, 0);

            if (mSelectedItemTree != null)
            {
                if (mSelectedItemTree.lot == null) mSelectedItemTree = null;
            }

            if (mSelectedItemTree != null)
            {
                // The selected folder and each ancestor up to the root get the selected-chain
                // colour from settings. Each ancestor has a line, because lines are only built
                // through open folders down to the selection.
                itemTree n = mSelectedItemTree;
                while (n != null)
                {
                    n.lot.SetFolderColor(MimeVex.Settings.ColorForChutierIconFolderSelectedChain);
                    n = n.parent;
                }
                SelectionManager.Select(mSelectedItemTree.lot.gameObject, false);
            }
        }

        /// <summary>
        /// Ajoute un element et ces sous element a l'affichage du chutier
        /// </summary>
        public void AddItemsToDisplayOnTree(List<itemTree> items, int deep)
        {
            // Depth-first, so each folder is followed by the lines of its open subfolders before
            // its next sibling. Only folder nodes get a line; files belong to the list panels.
            foreach (itemTree it in items)
            {
                if (it.fileType == eFileType.Directoy)
                {
                    GameObject t = Instantiate(Resources.Load<GameObject>("Prefabs/ContentFilename"));
                    t.transform.SetParent(mTreeContent.transform);
                    UITools.ResetScale(t, true);
                    GameObject o = t.transform.Find("LineOfTree").gameObject;
                    LineOfTree lot = o.GetComponent<LineOfTree>();
                    lot.init(it, OnOpenFolder, OnCloseFolder, OnSelectFolder, OnMoveFileOnFolder);
                    it.lot = lot;
                    SelectionManager.UnSelect(it.lot.gameObject);
                    // The SelectionManager delete callback on a folder line deletes that folder.
                    SelectionManager.RegisterCallback(it.lot.gameObject, (GameObject g) => OnClicDelete(it), null);
                    if (it.isOpen) AddItemsToDisplayOnTree(it.mItems, deep + 1);
                }
            }
        }

        #endregion

        public void ParseAllTree(Action<itemTree> cb)
        {
            foreach (itemTree it in mItemsTree)
            {
                ParseAllTree(it, cb);
            }
        }
        /// <summary>
        /// Visits each node before its children, subfolders before files; a null callback still
        /// walks the whole tree.
        /// </summary>
        public void ParseAllTree(itemTree root, Action<itemTree> cb)
        {
            if (cb != null) cb(root);
            foreach (itemTree it in root.mItems)
            {
                ParseAllTree(it, cb);
            }
            foreach (itemTree itt in root.mFiles)
            {
                ParseAllTree(itt, cb);
            }
        }

        /// <summary>
        /// Met a jour tous les Fichiers
        /// </summary>
        public void UpdateFileList(bool hardUpdate = false)
        {
            // Rebuilds the node tree from disk. A soft update keeps every current node by absolute
            // path, so unchanged files keep their node, data and thumbnail and folders keep their
            // open state; a hard update keeps nothing, so every node is destroyed and every file
            // is queued again.
            Debug.LogWarning("#### FileExplorer: UPDATE FileList.   Hard:" + hardUpdate);
            Dictionary<string, itemTree> savedInfos = new Dictionary<string, itemTree>();
            if (!hardUpdate)
            {
                ParseAllTree((item) => {
                    savedInfos.Add(item.path, item);
                });
            }

            // Kept by path, since folder nodes are replaced; SearchItemTree selects the new node
            // with that path further down.
            string nameItemTreeSelected = (mSelectedItemTree != null) ? mSelectedItemTree.path : string.Empty;

            List<itemTree> itemToDestroy = new List<itemTree>();
            // In a soft update every node is in savedInfos, so nothing is destroyed here; in a
            // hard update every node is.
            ParseAllTree((item) => 
            {
                if(!savedInfos.ContainsKey(item.path)) itemToDestroy.Add(item);
            });
            foreach(itemTree it in itemToDestroy)
            {
                it.Destroy();
            }

            // The index is refilled by AddDirectoriesToList; the root folder itself gets no key.
            mItemsTree.Clear();
            mDicItemsByPath.Clear();

            string rootPath = MimeVex.Settings.ChutierPath;
            if (rootPath == null) return;

            string rootName = Path.GetFileName(rootPath);
            // The root node is created open at depth 0, and its children start at depth 1.
            itemTree itl0 = new itemTree(null, eFileType.Directoy, rootName, rootPath, 0, 0, 0, true, false, false, null, null);
            mItemsTree.Add(itl0);
            AddDirectoriesToList(MimeVex.Settings.ChutierPath, 1, itl0, savedInfos);

            // When no folder with that path remains, nothing is selected here; with no previous
            // selection the root is selected.
            if (!string.IsNullOrEmpty(nameItemTreeSelected))
            {
                SearchItemTree(nameItemTreeSelected, (i) => 
                {
                    OnSelectFolder(i);
                });
            }
            else
            {
                OnSelectFolder(itl0);
            }
        }

        /// <summary>
        /// Recherche une ItemTree par son path 
        /// </summary>
        public void SearchItemTree(string path, Action<itemTree> cb)
        {
            // Calls back for each folder node with exactly that path, compared as ordinal strings;
            // file nodes never match.
            ParseAllTree((item) => 
            {
                if (item.fileType == eFileType.Directoy && item.path == path) cb(item);
            });
        }

        /// <summary>
        /// Ajoute un element et ces sous element a la liste des Fichiers
        /// </summary>
        public void AddDirectoriesToList(string path, int deep, itemTree it, Dictionary<string, itemTree> savedInfos)
        {
            // Subfolders are added before files, each subfolder fully recursively before the next
            // one, in the order Directory.GetDirectories and GetFiles return.
            if (MimeVex.Settings.ChutierPath == null) return;
            if (!Directory.Exists(path)) return;

            string[] dirs = Directory.GetDirectories(path);
            foreach (string fi in dirs)
            {
                string name = Path.GetFileName(fi);

                bool selected = false;
                bool open = false;
                // A folder node is always new, but it takes its open and selected state from the
                // old node with the same path; without one it starts closed and unselected.
                if(savedInfos != null && savedInfos.ContainsKey(fi))
                {
                    open = savedInfos[fi].isOpen;
                    selected = savedInfos[fi].isSelected;
                }

                itemTree item = new itemTree(it, eFileType.Directoy, name, fi, 0, 0, deep, open, selected, false, null, null);
                it.mItems.Add(item);
                string p = fi.Substring(MimeVex.Settings.ChutierPath.Length);
                while (p[0] == '\\' || p[0] == '/') p = p.Substring(1);
                mDicItemsByPath.Add(p, item);
                AddDirectoriesToList(fi, deep + 1, item, savedInfos);
            }

            String[] files = Directory.GetFiles(path);
            foreach (string fi in files)
            {
                String name = System.IO.Path.GetFileName(fi);

                // A file node is reused as is unless marked needToBeHardUpdated. It is not queued
                // again, its filter state is not recomputed and its size and date are not read
                // again, so a file changed on disk keeps its old data until a hard update.
                if (savedInfos != null && savedInfos.ContainsKey(fi) && !savedInfos[fi].needToBeHardUpdated)
                {
                    //Pour ne pas refaire les vignettes de mieux en mieux ...
                    //On conserve ici les mêmes negatias que précédement
                    itemTree ss = savedInfos[fi];
                    it.mFiles.Add(ss);
                    string p = ss.path.Substring(MimeVex.Settings.ChutierPath.Length);
                    while (p[0] == '\\' || p[0] == '/') p = p.Substring(1);
                    mDicItemsByPath.Add(p, ss);
                }
                else
                {
                    eFileType fileType = eFileType.Unknow;
                    // The type comes from the lower-cased extension only, so .MP4 counts as video.
                    // Any other extension gives Unknow; processing may later turn a video or audio
                    // file into Error.
                    switch (System.IO.Path.GetExtension(fi).ToLower())
                    {
                        case ".seq": fileType = eFileType.Sequence; break;
                        case ".mp4": fileType = eFileType.Video; break;
                        case ".m4v": fileType = eFileType.Video; break;
                        case ".avi": fileType = eFileType.Video; break;
                        case ".mpg": fileType = eFileType.Video; break;
                        case ".mpeg": fileType = eFileType.Video; break;
                        case ".wmv": fileType = eFileType.Video; break;
                        case ".mov": fileType = eFileType.Video; break;
                        case ".png": fileType = eFileType.Image; break;
                        case ".jpg": fileType = eFileType.Image; break;
                        case ".mp3": fileType = eFileType.Audio; break;
                        case ".txz": fileType = eFileType.TextZone; break;
                    }
                    long filesize = 0;
                    long lastdateupdate = 0;
                    // A file whose information can't be read still gets a node, with size and date
                    // 0.
                    try
                    {
                        FileInfo fi2 = new FileInfo(fi);
                        filesize = fi2.Length;
                        lastdateupdate = fi2.LastWriteTime.Ticks;
                    }
                    catch (Exception e)
                    {
                        filesize = 0;
                        lastdateupdate = 0;
                        Debug.LogError(e.Message);
                    }
                    // Hidden when a filter is set and the type differs: with mFilter Image, a .mp4
                    // is hidden and a .png is shown.
                    bool hidden = fileType != mFilter && mFilter != eFileType.Unknow;

                    itemTree item = new itemTree(it, fileType, name, fi, filesize, lastdateupdate, deep, false, false, hidden, null, null);

                    it.mFiles.Add(item);
                    string p = fi.Substring(MimeVex.Settings.ChutierPath.Length);
                    while (p[0] == '\\' || p[0] == '/') p = p.Substring(1);
                    mDicItemsByPath.Add(p, item);

                    // Each new or rebuilt file node is queued, whatever its type; Update finishes
                    // types it does not read at once.
                    mAllFileItemsToProcess.Add(item);

                    if (savedInfos != null && savedInfos.ContainsKey(fi))
                    {
                        savedInfos[fi].needToBeHardUpdated = false;
                    }
                }
            }
        }

        #region Events

        /// <summary>
        /// UnityEvent subclasses with fixed payloads for the static events: an item, two paths, or
        /// one path.
        /// </summary>
        public class FileExplorerEvent_Item : UnityEvent<itemTree>
        {
        }
        public class FileExplorerEvent_ImportFile : UnityEvent<string, string>
        {
        }
        public class FileExplorerEvent_MoveFile : UnityEvent<string, string>
        {
        }
        public class FileExplorerEvent_NewFolder : UnityEvent<string>
        {
        }

        #endregion
    }
}
