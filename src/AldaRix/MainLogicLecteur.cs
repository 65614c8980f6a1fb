/*
 * Runs the player application as a static state machine driven once per frame. Init prepares the
 * shared base logic, the FTP request limit, an optional debug text and the starting screen size;
 * Process then reads debug key combinations and advances the state. Leaving Nothing enters
 * InitializingApp, which loads local users, themes and contents and, when the network is up,
 * downloads resources from the database while an hourglass overlay shows progress. Once both this
 * class's flag and InternalContentManager's flag are set, the bar and login windows are opened.
 * DrawGui shows two draggable request-inspection windows toggled by keyboard.
 */
using UnityEngine;
using UnityEngine.UI;
using ContentSystem;
using Data;
using UnityEngine.Networking;
using FTPManager;
using System.Net.NetworkInformation;

namespace AldaRix
{
    /// <summary>
    /// Every member is static, so the state, flags and window rectangles are shared for the whole
    /// application lifetime.
    /// </summary>
    public class MainLogicLecteur : MimeVex.MainLogicBase
    {
        /// <summary>
        /// Process only does work in Nothing, InitializingApp, MenuPrincipal and VideoPlayer; Login
        /// and Settings have no per-frame logic here.
        /// </summary>
        public enum eState
        {
            Nothing,
            InitializingApp,
            Login,
            MenuPrincipal,
            VideoPlayer,
            Settings
        }

        /// <summary>
        /// Starting at Nothing means the first Process call moves the application into
        /// InitializingApp.
        /// </summary>
        private static eState mState = eState.Nothing;

        /// <summary>
        /// Reset to zero on every successful SetState call.
        /// </summary>
        private static float mElapsedTime;

        //---------------------------------------------------------
        public static bool mShowDebug = false;
        /// <summary>
        /// Cleared at the start of InitializeApp and set once the download callback has run, or at
        /// once when offline; Process waits on it before opening the login windows.
        /// </summary>
        private static bool mInitializationDone = false;
        /// <summary>
        /// Stays null when the canvas has no TextDebug child, in which case SetDebugText does
        /// nothing.
        /// </summary>
        private static Text mTextDebug;
        /// <summary>
        /// Last screen size seen, compared each frame in the VideoPlayer state to detect a resize
        /// or rotation.
        /// </summary>
        private static Vector2 mScreenSize;

        // REQUEST MANAGER
        public static Rect windowRect_Request = new Rect(20, 20, 880, 700);
        /// <summary>
        /// GUI.Window returns the moved rectangle, which is stored back here in DrawGui so a
        /// dragged window keeps its position between frames.
        /// </summary>
        public static Rect windowRect_RequestUnet = new Rect(20, 20, 880, 700);
        public static bool showRequest = false;
        public static bool showRequestUnet = false;

        //------------------------------------------------------------
        public static void Init(GameObject main)
        {
            SetMode(eMode.Player);

            MimeVex.MainLogicBase.Init(main);

            // Caps how many FTP requests may run at the same time, using the value from settings.
            FTPManager.FTPManager.SetMaxRequestsSimulteneously(MimeVex.Settings.FTP_MaxRequestsSimulteneously);

            mTextDebug = null;
            // Needs a scene object named Canvas; if there is none, reading its transform throws.
            if (GameObject.Find("Canvas").transform.Find("TextDebug") != null)
            {
                mTextDebug = GameObject.Find("Canvas").transform.Find("TextDebug").GetComponent<Text>();
            }

            // Capturing the size here means the VideoPlayer state only reacts to a size that
            // differs from the one at start-up or from the last change it handled.
            mScreenSize.x = Screen.width;
            mScreenSize.y = Screen.height;
        }

        /// <summary>
        /// The Ctrl combinations pair GetKey with GetKeyDown, so each press of D, 1 or 2 while Ctrl
        /// is held toggles its flag once instead of every frame.
        /// </summary>
        public static void Process()
        {
            // Debug
            if(Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.D))
            {
                mShowDebug = !mShowDebug;
            }
            if(Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Alpha1))
            {
                showRequest = !showRequest;
            }
            if(Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Alpha2))
            {
                showRequestUnet = !showRequestUnet;
            }

            // Held key, not a press: this runs every frame while P is down, and does nothing if
            // that named image is not in the scene.
            if(Input.GetKey(KeyCode.P))
            {
                GameObject image = GameObject.Find("ImageInteraction_Jump_4c96905f-1d5b-4cd2-9b54-e49f6545e6c6");
                if (image != null)
                {
                    Debug.LogWarning("##------------>" + UITools.GetSizeRect(image.transform.parent.gameObject));
                    // Logs the parent's size, then stretches the image to fill its parent with
                    // unit scale and zero offsets.
                    UITools.SetAnchorPreset(image, eAnchorPresets.StretchStretch, true);
                    image.GetComponent<RectTransform>().localScale = Vector3.one;
                    UITools.SetOffset(image, 0, 0, 0, 0);
                }
            }


            switch (mState)
            {
                case eState.Nothing:
                    SetState(eState.InitializingApp);
                    break;
                case eState.InitializingApp:
                    // Both this class's download and InternalContentManager's initialization must
                    // be finished before the bar and login windows open.
                    if(mInitializationDone && InternalContentManager.mInitializationDone)
                    {
                        WindowsManager.OpenWindow(WindowsManager.eWindow.Barre);
                        WindowsManager.OpenWindow(WindowsManager.eWindow.Login);
                    }
                    break;

                case eState.Login:
                    break;
                case eState.MenuPrincipal:
                    // Content processing only runs on the main menu.
                    ContentsManager.Process();
                    break;
                case eState.VideoPlayer:
                    // Detect screen size change (used for rotate Graph in LDV)
                    if(Screen.width != mScreenSize.x || Screen.height != mScreenSize.y)
                    {
                        // The event fires once per change because the stored size is updated right
                        // after it.
                        EventsManagerLecteur.OnScreenSizeChange();
                        mScreenSize.x = Screen.width;
                        mScreenSize.y = Screen.height;
                    }
                    break;
            }
        }

        public static void OnQuit()
        {
            // Only the main menu has content work to shut down; other states quit with nothing
            // forwarded.
            switch(mState)
            {
                case eState.MenuPrincipal:
                    ContentsManager.OnQuit();
                    break;
            }
        }

        //----------------------------------------------------------------------
        public static void InitializeApp()
        {
            // Cleared first so Process keeps waiting until this initialization completes.
            mInitializationDone = false;

            // Local files are read before any network check, so the offline branch can still work
            // from what is on disk.
            UsersManager.LoadUsersFile();
            UsersResponsesManager.ReadDataFromFile();
            FoldersManager.LoadThemesFile();
            ContentsManager.LoadContentFile();

            if(NetworkAvailable())
            {
                // We launch the Sablier during the download of all the contents
                Sablier.StartSablier(GameObject.Find("Canvas").GetComponent<Canvas>(), "Initialization", 1.0f, Color.white, Color.black, true);

                // The first callback receives the overall result; the second receives progress
                // text, which replaces the hourglass label.
                GameData.StartDownloadAllResourcesFromDB((bool res, string str) =>
                {
                    Sablier.StopSablier();

                    if (res)
                    {
                        // Obsolete local content is deleted before the content and theme files are
                        // written, so the written files describe what remains.
                        ContentsManager.DeleteLocalContentIfNecessary();
                        ContentsManager.WriteContenuFile();
                        FoldersManager.WriteThemesFile();
                    }
                    else
                    {
                        // On a failed download the content list is reloaded from the local file
                        // instead of using partial results.
                        ContentsManager.LoadContentFile();
                    }

                    // Set whether the download succeeded or failed, so the application still moves
                    // on to login in both cases.
                    mInitializationDone = true;

                }, (string str) =>
                {
                    Sablier.SetText(str);
                });
            }
            else
            {
                ContentsManager.LoadContentFile();
                mInitializationDone = true;
            }
        }


        //------------------
        public static void DrawGui()
        {
            if(showRequest)
            {
                // Window ids 0 and 1 keep the two windows distinct within the same GUI pass.
                windowRect_Request = GUI.Window(0, windowRect_Request, DoMyWindow_Request, "Request");
            }
            if (showRequestUnet)
            {
                windowRect_RequestUnet = GUI.Window(1, windowRect_RequestUnet, DoMyWindow_RequestUnet, "Request Unet");
            }
        }

        private static void DoMyWindow_Request(int windowID)
        {
            RequestManager.DoGUI_Request();
            // The drag area is far larger than the window, so the window can be dragged from any
            // point inside it.
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }
        private static void DoMyWindow_RequestUnet(int windowID)
        {
            RequestManagerUNet.DoGUI_RequestUnet();
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }

        //-------------
        public static void SetDebugText(string str)
        {
            if (mTextDebug == null) return;
            mTextDebug.text = str;
        }

        //------------------------------

        //-------------------------------
        // GESTION DES ETATS (STATE)

        public static void SetState(eState st)
        {
            // Asking for the current state is ignored with a warning, so calling
            // SetState(InitializingApp) twice does not restart initialization.
            if (mState == st)
            {
                Debug.LogWarning("SetState avec meme state: " + st);
                return;
            }

            Debug.Log("SetState : " + st);

            // Exit runs for the old state and enter for the new one before mState changes, so
            // during OnEnterState GetState still returns the previous state.
            OnExitState(mState);
            OnEnterState(st);

            mState = st;
            mElapsedTime = 0.0f;
        }

        public static void OnExitState(eState exitedState)
        {
            switch (exitedState)
            {
                case eState.Nothing:
                    break;
                default:
                    break;
            }
        }

        public static void OnEnterState(eState enteredState)
        {
            switch (enteredState)
            {
                case eState.Nothing:
                    break;
                case eState.InitializingApp:
                    // The internal content manager is started before InitializeApp, so both
                    // initializations run in parallel and Process waits for both flags.
                    InternalContentManager.Initialize();
                    InitializeApp();
                    break;
                case eState.MenuPrincipal:
                    break;
                case eState.Login:
                    break;
            }
        }

        public static eState GetState()
        {
            return mState;
        }

        //-----------------------
    }
}
