/*
 * Holds process-wide state as static members: the current mode, the UI canvas and a main object
 * set by Init. Init must run before any screen-to-UI conversion, because GetScreenFactor reads the
 * canvas that Init stores. The mode set through SetMode or SwitchMode then decides which video
 * player interface, version string, app name, unique ID key and analytics ID the other methods
 * return. EditorSimulatePlayer is counted on the editor side for all of these.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MimeVex
{
    public class MainLogicBase
    {
       
        /// <summary>
        /// Until SetMode runs this holds its default, Editor, because Editor is the first enum
        /// value.
        /// </summary>
        public static MainLogicBase. eMode mMode;
        public static Canvas mCanvas;

        public static GameObject mMain;

        public static void Init(GameObject main)
        {
            mMain= main;
            // Looks up the scene object named Canvas; GetScreenFactor and the UI conversion
            // methods depend on this reference.
            mCanvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        }

        public enum eMode { Editor, Player, EditorSimulatePlayer };

        public static Vector2 GetScreenFactor()
        {
            CanvasScaler scaler = mCanvas.GetComponent<CanvasScaler>();
            if (scaler == null)
                return Vector2.one;

            // Only handle the case being used so far
            if (scaler.uiScaleMode != CanvasScaler.ScaleMode.ScaleWithScreenSize)
            {
                Debug.LogError("Canvas scaller mode not suported !");
                return Vector2.one;
            }
            // Ratio of the actual screen size to the scaler's reference resolution on each axis;
            // for example, a 1920x1080 screen against a 1280x720 reference gives (1.5, 1.5).
            return new Vector2( Screen.width / scaler.referenceResolution.x, Screen.height / scaler.referenceResolution.y);

        }
        public static Vector2 ConvertScreenPositionToUiCoord(Vector2 posScreen)
        {
            // Divides by the factor, so with (1.5, 1.5) the screen point (960, 540) maps to (640,
            // 360) in reference UI units.
            return new Vector2(posScreen.x / GetScreenFactor().x, posScreen.y / GetScreenFactor().y);
        }
        public static Vector2 GetMousePositionToUiCoord()
        {
            return ConvertScreenPositionToUiCoord(Input.mousePosition);
        }


        public static bool NetworkAvailable()
        {
            if (Settings.SIMUL_NO_NETWORK)
                return false;
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }
            return true;
        }
        public static void SetMode(eMode m)
        {
            mMode = m;
        }
        public static eMode GetMode()
        {
            return mMode;
        }
        public static void SwitchMode()
        {
            // Any mode other than Editor, EditorSimulatePlayer included, switches to Editor.
            SetMode(mMode == eMode.Editor ? eMode.Player : eMode.Editor);
        }
        public static InterfaceLecteurVideo GetInterfaceLecteurVideo()
        {
            InterfaceLecteurVideo ilv = null;
            switch (mMode)
            {
                case eMode.Editor:
                    ilv=DaldeVio.MainLogicEditeur.mTimeLine.lecteurVideoTimeline;
                    break;
                case eMode.EditorSimulatePlayer:
                    ilv = DaldeVio.MainLogicEditeur.mTimeLine.lecteurVideoTimeline;
                    break;
                case eMode.Player:
                    ilv=AldaRix.LecteurVideoManager.GetLecteurVideo();
                    break;
            }
            if (ilv == null)
                Debug.LogError("##################################### GetInterfaceLecteurVideo() return NULL for mode " + mMode);
            return ilv;
        }

        public static string GetAppVersion()
        {
            return (GetMode()==eMode.Player)?Settings.LECTEUR_VERSION : Settings.EDITOR_VERSION;
        }
        public static string GetUniqueID()
        {
            // The stored ID is kept per mode family, so EditorSimulatePlayer shares the editor's
            // ID; once generated it is persisted in PlayerPrefs and returned on later calls.
            string keycode = MainLogicBase.GetMode() == eMode.Player ? "Player" : "Editeur";
            if (PlayerPrefs.HasKey(keycode + "_UniqueID"))
            {
                return PlayerPrefs.GetString(keycode + "_UniqueID");
            }
            	
            string newID= MainLogicBase.GetMode() == eMode.Player ? "Player_" + Guid.NewGuid():"Editeur_" + Guid.NewGuid();
            PlayerPrefs.SetString(keycode + "_UniqueID", newID);
            return newID;
        }
        public static string GetAppName()
        {
            return (GetMode() == eMode.Player) ? "Mimevex Lecteur" : "Mimevex Editeur";
        }

        public static string GetGoogleAnalitycsID()
        {
            return (GetMode() == eMode.Player) ? Settings.GoogleAnalitycsIDPlayer : Settings.GoogleAnalitycsIDEditor;
        }
    }
}
