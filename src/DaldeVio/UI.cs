/*
 * Holds static references to editor canvas widgets, and Init looks them up and wires the mode,
 * full-screen and crop buttons, the version labels and the language and skin dropdowns. Process
 * re-checks crop button visibility against the current selection. When a localisation is applied,
 * UpdateLocalisationsInUI rewrites label texts, refreshes the mode button and passes the update to
 * each active ZoneOptions_base. Init must run before Process, ShowCropsButton or
 * UpdateButtonModeByCurrentMode, because those use fields that Init fills; only SetSkinFieldString
 * looks its widget up itself when it is unset.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;//PointDownEvent

using MimeVex;

using DaldeVio.nsSelectionManager;
using DaldeVio.nsVideoLine;

namespace DaldeVio
{
    /// <summary>
    /// Not a MonoBehaviour, so Unity does not call Init on its own; it is an ordinary static
    /// method.
    /// </summary>
    public class UI
    {
        /// <summary>
        /// The object named Canvas, the root for every path lookup below.
        /// </summary>
        public static GameObject mCanvas;

        public static GameObject mButtonMode;
        /// <summary>
        /// At most one of the full-screen and back buttons is active at a time; Init shows the
        /// enter button, and each click swaps the two.
        /// </summary>
        public static GameObject mButtonFullScreen;
        public static GameObject mButtonBackFullScreen;

        //
        public static GameObject mSkinField;

        //
        public static GameObject mButtonCrop1;
        public static GameObject mButtonCrop2;

        public static void Init()
        {
            //init buttons
            mCanvas = GameObject.Find("Canvas");
            // Each path is a section prefix from Settings plus a fixed tail; a missing node makes
            // Find return null and .gameObject throw, so Init stops at the first broken path.
            mButtonMode = mCanvas.transform.Find(MimeVex.Settings.EditorPath_VisuSequence + "Root/Image/VideoReader/BarreMimevex/RightButtons/Button_Mode").gameObject;

            mButtonFullScreen = mCanvas.transform.Find(MimeVex.Settings.EditorPath_VisuSequence + "Root/Image/VideoReader/BarreMimevex/LeftButtons/IconsSection_left/Button_Fullscreen").gameObject;
            mButtonBackFullScreen = mCanvas.transform.Find(MimeVex.Settings.EditorPath_VisuSequence + "Root/Image/VideoReader/BarreMimevex/LeftButtons/IconsSection_left/Button_BackFullscreen").gameObject;

            mButtonCrop1 = mCanvas.transform.Find(MimeVex.Settings.EditorPath_VisuSequence + "Root/Image/VideoReader/BarreMimevex/RightButtons/IconsSection_Crop/Button_Crop1").gameObject;
            mButtonCrop2 = mCanvas.transform.Find(MimeVex.Settings.EditorPath_VisuSequence + "Root/Image/VideoReader/BarreMimevex/RightButtons/IconsSection_Crop/Button_Crop2").gameObject;

            mButtonFullScreen.SetActive(true);
            mButtonBackFullScreen.SetActive(false);

            mButtonMode.GetComponent<Button>().onClick.AddListener(delegate { EventsManagerEditeur.OnClicMode(); });
            // The click handler swaps visibility itself, after forwarding the event.
            mButtonFullScreen.GetComponent<Button>().onClick.AddListener(delegate { EventsManagerEditeur.OnFullScreen(); mButtonFullScreen.SetActive(false); mButtonBackFullScreen.SetActive(true); });
            mButtonBackFullScreen.GetComponent<Button>().onClick.AddListener(delegate { EventsManagerEditeur.OnBackFullScreen(); mButtonFullScreen.SetActive(true); mButtonBackFullScreen.SetActive(false); });
            mButtonCrop1.GetComponent<Button>().onClick.AddListener(delegate { EventsManagerEditeur.OnCrop1(); });
            mButtonCrop2.GetComponent<Button>().onClick.AddListener(delegate { EventsManagerEditeur.OnCrop2(); });

            //SKIn field find
            mSkinField = mCanvas.transform.Find(MimeVex.Settings.EditorPath_Timeline + "Image/SkinField").gameObject;



            //set editor Version
            mCanvas.transform.Find(MimeVex.Settings.EditorPath_Chutier + "Content_Parametres/Scroll View/Viewport/Content/EditorVersion").GetComponent<Text>().text = "Editor Version: " + MimeVex.Settings.EDITOR_VERSION;
            // Like the EditorVersion line above, this text stays untranslated until
            // UpdateLocalisationsInUI overwrites it on a localisation event.
            mCanvas.transform.Find(MimeVex.Settings.EditorPath_Chutier + "Content_Parametres/Scroll View/Viewport/Content/SupportedSequenceFileVersion").GetComponent<Text>().text = "Supported Sequence File Version: " + MimeVex.Settings.EDITOR_SUPPORTED_MINIMAL_SEQUENCE_FILE_VERSION;

            //setup dropdown languages : LANGAGES
            Localisation.onApplyLocalisation += delegate (object sender, EventArgs args) { UpdateLocalisationsInUI(); };
            // The dropdown lists the names from GetLangList in order, so GetLangueIndex must index
            // that same list for the first selection to be right.
            var langList = Localisation.GetLangList();
            //setup Dropdown
            var dropdown = mCanvas.transform.Find(MimeVex.Settings.EditorPath_Chutier + "Content_Parametres/Scroll View/Viewport/Content/Dropdown_language").gameObject;
            dropdown.GetComponent<Dropdown>().ClearOptions();
            dropdown.GetComponent<Dropdown>().AddOptions(langList);
            // The value is set before AddListener, so this first assignment does not call SetLang.
            dropdown.GetComponent<Dropdown>().value = Localisation.GetLangueIndex();
            dropdown.GetComponent<Dropdown>().onValueChanged.AddListener(delegate (int val)
            {
                // The option's display text is passed as the language, so the listed names must be
                // values SetLang accepts.
                string newLang = dropdown.GetComponent<Dropdown>().options[val].text;
                Localisation.SetLang(newLang);
            });

            //setup dropdown skins : SKINS
            var skinList = SkinManager.GetSkinList();
            //setup Dropdown
            var dropdownSkin = mCanvas.transform.Find(MimeVex.Settings.EditorPath_Chutier + "Content_Parametres/Scroll View/Viewport/Content/Dropdown_Skin").gameObject;
            dropdownSkin.GetComponent<Dropdown>().ClearOptions();
            dropdownSkin.GetComponent<Dropdown>().AddOptions(skinList);
            // The value is set before the listener is attached, so the current skin is not
            // re-selected through OnSelectSkin.
            dropdownSkin.GetComponent<Dropdown>().value = SkinManager.GetSkinIndex();
            dropdownSkin.GetComponent<Dropdown>().onValueChanged.AddListener(delegate (int val)
            {
                string id = dropdownSkin.GetComponent<Dropdown>().options[val].text;
                // The option text is the key into mSkinsList, so GetSkinList must return the same
                // ids the map is keyed by.
                Skin skinInst = SkinManager.mSkinsList[id];
                EventsManagerEditeur.OnSelectSkin(skinInst);
            });

            // Shows or hides the crop buttons for whatever is already selected.
            UpdateShowCropsButton();
        }

        public static void Process()
        {
            UpdateShowCropsButton();
        }

        /// <summary>
        /// Both crop buttons are always shown or hidden together.
        /// </summary>
        public static void ShowCropsButton(bool show)
        {
            mButtonCrop1.SetActive(show);
            mButtonCrop2.SetActive(show);
        }

        static public void UpdateShowCropsButton()
        {
            // Hidden first, then shown if any selected item qualifies; several qualifying items
            // just set true again. Example: with a text clip and a graphical video clip selected,
            // the buttons show because of the video clip.
            ShowCropsButton(false);

            for (int j = 0; j < SelectionManager.mList.Count; j++)
            {
                SelectableItem sel = SelectionManager.mList[j];
                // Null entries in the selection list are skipped.
                if (sel != null)
                {
                    if (sel.type == eSelectionItemType.Clip)
                    {
                        // A clip selection is expected to carry a ClipItemBehavior; without one,
                        // cellClip is null and the next line throws.
                        var cellClip = sel.gameObject.GetComponent<ClipItemBehavior>();
                        if (cellClip.mClipItem.IsAGraphicalClip() == true)
                        {
                            // Both checks must pass: a graphical clip enables cropping only if its
                            // item type is Image or Video.
                            if (cellClip.mClipItem.itemType == eLineItemType.Image
                                || cellClip.mClipItem.itemType == eLineItemType.Video)
                            {
                                ShowCropsButton(true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Init subscribes this to Localisation.onApplyLocalisation, so it runs again on each
        /// language change; its lookups throw if a node is missing, just as Init's do.
        /// </summary>
        public static void UpdateLocalisationsInUI()
        {
            mCanvas.transform.Find(MimeVex.Settings.EditorPath_Chutier + "Content_Parametres/Scroll View/Viewport/Content/EditorVersion").GetComponent<Text>().text = Localisation.GetString("Editeur_Editor_Version", MimeVex.Settings.mLocalisationDebugMode) + ": " + MimeVex.Settings.EDITOR_VERSION;
            mCanvas.transform.Find(MimeVex.Settings.EditorPath_Chutier + "Content_Parametres/Scroll View/Viewport/Content/SupportedSequenceFileVersion").GetComponent<Text>().text = Localisation.GetString("Editeur_Supported_Sequence_File_Version", MimeVex.Settings.mLocalisationDebugMode) + ": " + MimeVex.Settings.EDITOR_SUPPORTED_MINIMAL_SEQUENCE_FILE_VERSION;

            //ExportLeftSide
            mCanvas.transform.Find(MimeVex.Settings.EditorPath_Chutier + "Content_Exports/Scroll View/Viewport/Content/Layout/ButtonExport/ButtonExport/Text").GetComponent<Text>().text = Localisation.GetString("Editeur_Export_Export", false);
            mCanvas.transform.Find(MimeVex.Settings.EditorPath_Chutier + "Content_Exports/Scroll View/Viewport/Content/Layout/ButtonExport/ButtonFvo/Text").GetComponent<Text>().text = Localisation.GetString("Editeur_Export_ExportFvo", false);

            //refresh button update
            mCanvas.transform.Find(MimeVex.Settings.EditorPath_Chutier + "Content_Skins/Scroll View/Viewport/Content/Layout/ButtonRefresh/Button/Text").GetComponent<Text>().text = Localisation.GetString("Editeur_Skins_Refresh", false);

            // The %version% placeholder is replaced with "v" plus the app version; for example,
            // "Version %version%" with app version 1.2 becomes "Version v1.2".
            mCanvas.transform.Find(MimeVex.Settings.EditorPath_Timeline + "VerticalLayout/DownBar/HorizontalLayout/ZoneVersion/Text").GetComponent<Text>().text = Localisation.GetString("Editeur_VersionString", false).Replace("%version%", "v" + MainLogicBase.GetAppVersion());

            UpdateButtonModeByCurrentMode();

            // FindObjectsOfType returns only active objects, so inactive option zones are not
            // updated here.
            ZoneOptions_base[] zones = MonoBehaviour.FindObjectsOfType<ZoneOptions_base>();
            foreach (var zone in zones)
            {
                zone.UpdateLocalisationsInUI();
            }
        }

        public static void SetSkinFieldString(string str)
        {
            // Looks the field up itself, with the path Init uses, if Init has not set it yet.
            if (mSkinField == null)
            {
                mSkinField = GameObject.Find("Canvas").transform.Find(MimeVex.Settings.EditorPath_Timeline + "Image/SkinField").gameObject;
            }

            mSkinField.GetComponent<InputField>().text = str;
        }


        public static void UpdateButtonModeByCurrentMode()
        {
            // In simulate-player mode the label uses the Player key and a raycast-blocking mask
            // over the timeline is turned on. Any other mode uses its own name in the key, for
            // example Editor gives Editeur_Sequence_ButtonMode_Editor, and the mask is hidden.
            if (MainLogicBase.GetMode() == MainLogicBase.eMode.EditorSimulatePlayer)
            {
                mButtonMode.transform.Find("Content/Text").GetComponent<Text>().text = Localisation.GetString("Editeur_Sequence_ButtonMode_" + MainLogicBase.eMode.Player.ToString(), false);

                //set unclickable the video player
                mCanvas.transform.Find(MimeVex.Settings.EditorPath_Timeline + "MaskBlockRaycast").gameObject.SetActive(true);
            }
            else
            {
                mButtonMode.transform.Find("Content/Text").GetComponent<Text>().text = Localisation.GetString("Editeur_Sequence_ButtonMode_" + MainLogicBase.GetMode().ToString(), MimeVex.Settings.mLocalisationDebugMode);

                //reactivate video player
                mCanvas.transform.Find(MimeVex.Settings.EditorPath_Timeline + "MaskBlockRaycast").gameObject.SetActive(false);
            }
        }
    }
}
