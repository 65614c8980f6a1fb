/*
 * Holds the shared configuration for the editor and the player: paths, file names, timings,
 * colours and version numbers, most of them public static fields set once when the class is first
 * used. A few properties forward to ConfigManager, whose setters store the value and then write
 * the settings file, and to LayoutManager and ProjectManager for layout and project paths. Init
 * must run before the host-server helpers are used, because HostServer stays empty until then.
 * Paths built from Application.dataPath and Application.temporaryCachePath are fixed at static
 * initialisation.
 */
using System.Text;
using System;
using UnityEngine;
using DaldeVio;
using Debug = UnityEngine.Debug;

namespace MimeVex
{
	public class Settings
	{
        /// <summary>
        /// All members are static, so an instance carries no state of its own.
        /// </summary>
        public Settings()
        {
        }

        public static string ChutierPath
        {
            get
            {
                // Returns null when no project is open; otherwise the project is looked up a
                // second time to read its path.
                if (ProjectManager.GetCurrentProject() == null)
                    return null;
                return ProjectManager.GetCurrentProject().GetChutierPath();
            }
        }

        /// <summary>
        /// Rebuilt on each read from UserDataPath, so a new user path takes effect at once; for
        /// example "D:/data" gives "D:/data/MimeVexExport".
        /// </summary>
        public static string ExportPath
        {
            get { return UserDataPath + "/MimeVexExport"; }
        }

        public static string ProjectsPath
        {
            get { return UserDataPath + "/Project"; }
        }

        /// <summary>
        /// Built from the machine-wide common application data folder, not from UserDataPath.
        /// </summary>
        public static string DataPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/Mimevex"; }
        }

        // user's files path

        public static string UserDataPath {
            get { return ConfigManager.userDataPath; }
            // Each assignment writes the settings file right away, so setting this in a loop saves
            // the file once per change.
            set
            {
                ConfigManager.userDataPath = value;
                ConfigManager.SaveSettingsFile();
            }
        }

        /// <summary>
        /// A fixed value with no link to UserVideoExportFfmpegGopSize, which is stored and saved
        /// separately.
        /// </summary>
        public static int VideoExportFfmpegGopSize
        {
            get { return 20; }
        }

        public static int UserVideoExportFfmpegGopSize
        {
            get { return ConfigManager.userVideoExportFfmpegGopSize; }
            // Uses the same store-then-save pattern as UserDataPath.
            set
            {
                ConfigManager.userVideoExportFfmpegGopSize = value;
                ConfigManager.SaveSettingsFile();
            }
        }

        /// <summary>
        /// These getters ask LayoutManager on every read and keep no cached copy.
        /// </summary>
        public static string EditorPath_Chutier { get { return LayoutManager.GetPath_Chutier(); } }
        public static string EditorPath_VisuSequence { get { return LayoutManager.GetPath_VisuSequence(); } }
        public static string EditorPath_VisuChutier { get { return LayoutManager.GetPath_VisuChutier(); } }
        public static string EditorPath_Timeline { get { return LayoutManager.GetPath_Timeline(); } }
        public static string EditorPath_ZoneOptions { get { return LayoutManager.GetPath_Zone(); } }

        public static string MIMEVEX_VERSION = "1.4";
        /// <summary>
        /// Copied from MIMEVEX_VERSION when the class is initialised; changing MIMEVEX_VERSION at
        /// runtime does not update this or LECTEUR_VERSION.
        /// </summary>
        public static string EDITOR_VERSION = MIMEVEX_VERSION;
        public static string LECTEUR_VERSION = MIMEVEX_VERSION;
        /// <summary>
        /// Versions are stored as floats, unlike the string application versions above.
        /// </summary>
        public static float EDITOR_SEQUENCE_FILE_VERSION = 2.6f;

        public static float EDITOR_SUPPORTED_MINIMAL_SEQUENCE_FILE_VERSION = 2.1f; //Version des séquences que l'éditeur peut importer

        public static float LECTEUR_SUPPORTED_MINIMAL_FVO_FILE_VERSION = 2.5f; //Version du fichier fvo compatible avec le lecteur

        public static string GoogleAnalitycsIDPlayer = "YOUR_ANALYTICS_ID_PLAYER";
        public static string GoogleAnalitycsIDEditor = "YOUR_ANALYTICS_ID_EDITOR";

		public static bool TEMP_XMANAGER = true;

		public static string ExportVideoName = "video.mp4";
		public static string ExportFvoName = "desc.fvo";
        /// <summary>
        /// The "/../" steps out of the data folder, so these folders sit beside it. Being static
        /// initialisers, they are computed once.
        /// </summary>
        public static string SkinPath = Application.dataPath + "/../MimeVexSkins";
        public static string TagThumbsPath = Application.dataPath + "/../MimeVexTagThumbs";
        public static string ProgressFileName = "progress.txt";
        public static string FilterFilename = "filters.txt";
        public static string CacheMediaFeatureFilename = "CacheMediaFeature.cmf";
        public static bool FileExplorerForceIgnoreCache = false; //Si TRUE : pas de lecture du cache et pas d'enregistrement du cache

        public static float TooltipsTimeBeforeDisplay = 0;
        public static float DurationSavedMessage = 0.7f;
        /// <summary>
        /// 600000 ms is ten minutes, and a 250 ms step gives four steps per second of sequence.
        /// </summary>
        public static double SequenceMaxMS = 600000;
        public static double StepMsByNextFrame = 250;
        public static int MaxTypeCibles = 8;

        public static Color ColorForDialog_Info = new Color32(120, 138, 255, 255);
		public static Color ColorForDialog_Warning = new Color32(120, 138, 255, 255);
		public static Color ColorForDialog_Error = new Color32(120, 138, 255, 255);
        public static Color ColorForChutierIconFolderNotSelected = new Color32(39, 49, 66, 255);
        public static Color ColorForChutierIconFolderSelectedChain = new Color32(42, 158, 246, 255);

		// video gestion
		public static float ImageClipDurationMS = 5000f;
		/// <summary>
		/// Image, text-zone, shape and button clips all default to 5000 ms, or five seconds.
		/// </summary>
		public static float TextZoneClipDurationMS = 5000f;
		public static float ShapeClipDurationMS = 5000f;
        public static float ButtonClipDurationMS = 5000f;

        public static float DoubleClicDuration = 0.2f;
        public static float SimpleClicDuration = 0.2f;

        /// <summary>
        /// 16/9 is about 1.778, which matches both 1280x720 and the 128x72 thumbnail size below.
        /// </summary>
        public static float VideoRatio = 16.0f / 9.0f;
        public static Vector2 VideoResolution = new Vector2(1280, 720);
        public static Vector2 FileExplorerVigneteSize = new Vector2(128, 72);
        public static int VideoLineAimentationPixelsLen = 25;
        public static float LimitTagPositionOnScreen = 20.0f;

		// tags / thumbs gestion
		public static Color ColorForErrorOnTagEdit = new Color32(255, 191, 191, 255);
		public static float DefaultLenOfTagInMS = 3000.0f;

        // questions data
        public static Color ColorForWrongOnQuestion = new Color32(255, 165, 165, 255);
		public static Color ColorForRightOnQuestion = new Color32(165, 255, 165, 255);
		public static float ScaleForWrongOnQuestion = 0.90f;
		public static float AnimDurationOnQuestion = 0.2f;
		/// <summary>
		/// 2000 ms, so a looping tag lasts at least two seconds.
		/// </summary>
		public static float MinimalTimeMSForLoopTag = 2000f;
        public static bool ForceVisibleZoneOfCibleTag = false; //Si TRUE : seuil colorés des zones tag cible sont toujours visibles du cote lecteur

        // keycode
        public static KeyCode EditeurKeyCodeForDragAxisContrainst = KeyCode.LeftControl;

        // available fonts
        public static string[] AllFontsForTextZone = { "Arial", "Arial-black", "Gotham-black", "HeveticaNeue-outline", "TimesNewRoman" };

		// Lecteur VideoPath
		public static string LecteurVideoPath = Application.dataPath + "/../MimeVexData";

		// ffmpeg
		public static string FfmpegPath = Application.dataPath + "/../ffmpeg/bin/ffmpeg.exe";

		// fichiers dans LecteurVideoPath correspondant à chaque contenu à afficher
		public static string LecteurContent_VideoFilename = "video.mp4";
		public static string LecteurContent_XmlFilename = "desc.fvo";
		public static string LecteurContent_ThumbFilename = "thumb.jpg";
        public static string LecteurContent_InfoFilename = "info.inf";

        // data lecture threaded for background app
        public static string LecteurDataPath = Application.temporaryCachePath + "/MimeVexData";
		/// <summary>
		/// Static fields initialise in the order they are written, so LecteurDataPath is already
		/// set here. Reassigning LecteurDataPath later does not update these five pathnames.
		/// </summary>
		public static string LecteurContentPathname = LecteurDataPath + "/content.cnt";
		public static string LecteurUsersPathname = LecteurDataPath + "/users.usr";
		public static string LecteurParamsPathname = LecteurDataPath + "/params.prm";
		public static string LecteurResponsesPathname = LecteurDataPath + "/usersresponses.rsp";
        public static string LecteurThemesPathname = LecteurDataPath + "/themes.thm";

		/// <summary>
		/// Empty until Init runs. It is then filled either from the stored preference or from
		/// HostServerDefault.
		/// </summary>
		public static string HostServer = string.Empty;		// preference only
        public static string HostServerDefault = "203.0.113.10/mimevex/web";
		public static bool WebSeviceUseCacheForRequest = false;
		public static bool SIMUL_NO_NETWORK = false;		// test for remote host
		public static bool TryToSendDataAtStart = true;		// a test-debug
		public static bool TagAlwaysAvailable = false;		// a test-debug
		public static int FTP_MaxRequestsSimulteneously = 5;

		public static string SaveUsersInfoCryptPassword = "YOUR_USERS_INFO_CRYPT_PASSWORD";
        public static string ApiUsersCryptPassword = "YOUR_API_USERS_CRYPT_PASSWORD";

        public static bool mLocalisationDebugMode = false;

        public static string EditorPath_VisuSequence_Lecteur = "VisuSequence/";
        
        public static string GetHostServerApi() { return "http://" + HostServer + "/api/"; }
        /// <summary>
        /// Unlike the HTTP helpers, the FTP host comes from Params and not from HostServer.
        /// </summary>
        public static string GetHostServerFtp() { return "ftp://" + Params.GetFTP_Host(); }
        public static string GetHostServerHttp() { return "http://" + HostServer + "/mimevexdata/"; }
        
        //Url pour les aides
        public static string UrlForHelpLecteur = "www.helpsite.example/aides";
        public static string UrlForHelpEditeur = "www.helpsite.example/aides";

        /// <summary>
        /// Logs the two player data paths, then sets HostServer according to the running mode.
        /// </summary>
        public static void Init()
		{
			Debug.Log("LecteurVideoPath: " + LecteurVideoPath);
			Debug.Log("LecteurDataPath: " + LecteurDataPath);

            // In Player mode the stored value is used, or HostServerDefault when none is stored.
            // Every other mode overwrites the stored value with the default on each start, so a
            // changed host survives restarts only in Player mode.
            if (MainLogicBase.GetMode() == MainLogicBase.eMode.Player)
				HostServer = PlayerPrefs.GetString("HostServer", HostServerDefault);
            else
            {
                PlayerPrefs.SetString("HostServer", HostServerDefault);
                HostServer = HostServerDefault;

                // Runs after HostServer is set, so ConfigManager starts with the host already in
                // place.
                ConfigManager.Init();
            }
        }

        /// <summary>
        /// Maps the three content types to their player file names. Any other value falls through
        /// to null, which callers must handle; LecteurContent_InfoFilename is never returned here.
        /// </summary>
        public static string GetFilenameByFileType(ContentSystem.eContentFileType fileType)
		{
			switch (fileType)
			{
				case ContentSystem.eContentFileType.Video: return LecteurContent_VideoFilename;
				case ContentSystem.eContentFileType.Xml: return LecteurContent_XmlFilename;
				case ContentSystem.eContentFileType.Thumb: return LecteurContent_ThumbFilename;
			}

			return null;
		}
	}
}
