/*
 * Edits one multiple-choice Tag through a single static window whose controls are found once by
 * hierarchy path in Init and kept in static fields. Open stores the tag, clears old validation
 * colours, copies the tag's values into the controls and validates at once, so bad values are
 * marked as soon as the window appears. Done validates again, writes the controls back into the
 * tag, refreshes the tag and the timeline tag line, then closes. Cancel only closes. Choosing an
 * image writes into the tag immediately, so that change stays even after Cancel. IsOpen, Open,
 * Close and Show run Init while mRoot is still null.
 */
using MimeVex;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace DaldeVio
{
    /// <summary>
    /// All state is static, so there is one editor window and one tag under edit at a time. Init
    /// does not check whether it already ran, so a second call would add every button listener
    /// again; the lazy mRoot checks prevent that.
    /// </summary>
    public class WindowEditTagChoixMultiple
    {
        /// <summary>
        /// Window wrapper that performs the open, close and show transitions, each using a 0.3
        /// value.
        /// </summary>
        private static WindowBase mBase;
        private static GameObject mRoot;

        //----------------------------------
        // Step 1
        private static GameObject mInputField_Label;
        private static GameObject mTogle_PauseVideo;
        private static GameObject mInputField_Categorie;
        private static GameObject mDropdown_Categorie;
        private static GameObject mTogle_AutoLaunchContent;
        private static GameObject mTogle_NeverDie;
        private static GameObject mTogle_InfiniteWakeUp;
        //-------------
        // Step 2
        private static GameObject mInputField_Intro;
        private static GameObject mInputField_Statements;
        private static GameObject mInputField_Start;
        private static GameObject mInputField_End;
        // Step 3
        private static GameObject mInputField_ActionOnAllCorrect;
        private static GameObject mInputField_ActionOnError;
        // Option
        private static GameObject mInputField_Path;
        private static GameObject mTogle_UseImage;
        private static GameObject mImage;

        /// <summary>
        /// The tag under edit, assigned only by Open. UpdateTagFromUI, UpdateFromTag, the image
        /// handler and the image check in CheckCoherence dereference it, so they must not run
        /// before the first Open.
        /// </summary>
        private static Tag mTag=null;

        public static void Init()
        {
            // Needs an object named "Canvas" holding this path; if either is missing, .gameObject
            // throws and no field is cached.
            mRoot = GameObject.Find("Canvas").transform.Find("Windows/WindowEditTagChoixMultiple").gameObject;
            mBase = new WindowBase(mRoot);

            // Each control is located relative to one of these four panel paths, so renaming a
            // panel in the hierarchy makes the matching Find calls return null and Init throw.
            string prefix_w1 = "Window/VerticalLayout/Part1/HorizontalLayout/Part1_etape1/VertivalLayout/Part2/";
            string prefix_w2 = "Window/VerticalLayout/Part1/HorizontalLayout/Part2_etape2/VertivalLayout/Part2/";
            string prefix_w3 = "Window/VerticalLayout/Part1/HorizontalLayout/Part3_etape3/VertivalLayout/Part2/";
            string prefix_w4 = "Window/VerticalLayout/Part2/HorizontalLayout/Part1_etape4/VertivalLayout/Part2/";

            mInputField_Label = mRoot.transform.Find(prefix_w1 + "Text Label/Field_Text/Foreground/InputField").gameObject;
            mInputField_Categorie = mRoot.transform.Find(prefix_w1 + "Categorie/Field_Text/Foreground/InputField").gameObject;
            mDropdown_Categorie = mRoot.transform.Find(prefix_w1 + "Categorie/Dropdown/Dropdown").gameObject;
            // The image toggle, the path field and the preview are looked up under the step 1
            // panel.
            mTogle_UseImage = mRoot.transform.Find(prefix_w1 + "Option Label/Toggle_UseImage").gameObject;
            mInputField_Path = mRoot.transform.Find(prefix_w1 + "Option Label/Field_Path/Foreground/InputField").gameObject;
            mImage = mRoot.transform.Find(prefix_w1 + "Image").gameObject;
            /////
            mTogle_PauseVideo = mRoot.transform.Find(prefix_w2 + "Launch Option/ToogleLayout/Toggle_PauseVideo").gameObject;
            mTogle_AutoLaunchContent = mRoot.transform.Find(prefix_w2 + "Launch Option/ToogleLayout/Toggle_AutoLaunch").gameObject;
            mTogle_NeverDie = mRoot.transform.Find(prefix_w2 + "Launch Option/ToogleLayout/Toggle_NeverDie").gameObject;
            mTogle_InfiniteWakeUp = mRoot.transform.Find(prefix_w2 + "Launch Option/ToogleLayout/Toggle_InfiniteWakeUp").gameObject;
            mInputField_Start = mRoot.transform.Find(prefix_w2+"Display Time/InputField_TimeStart/Foreground/InputField").gameObject;
            mInputField_End = mRoot.transform.Find(prefix_w2 + "Display Time/InputField_TimeEnd/Foreground/InputField").gameObject;

            mInputField_ActionOnAllCorrect = mRoot.transform.Find(prefix_w3 + "Action On All Correct/InputField_Time/Foreground/InputField").gameObject;
            mInputField_ActionOnError = mRoot.transform.Find(prefix_w3 + "Action On Wrong/InputField_Time/Foreground/InputField").gameObject;

            mInputField_Intro = mRoot.transform.Find(prefix_w4 + "Introduction Text/Field_Text/Foreground/InputField").gameObject;
            mInputField_Statements = mRoot.transform.Find(prefix_w4 + "Statements/Field_Text/Foreground/InputField").gameObject;

            // Switching auto-launch on also switches pause-video on. Switching it off leaves
            // pause-video unchanged.
            mTogle_AutoLaunchContent.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool val)
            {
                if (val)
                {
                    mTogle_PauseVideo.GetComponent<Toggle>().isOn = true;
                }
            });

            mRoot.transform.Find(prefix_w1 + "Option Label/Button_SelectImage").GetComponent<Button>().onClick.AddListener(delegate ()
            {
                DialogBox.Open(DialogBox.eType.SelectPng, delegate (DialogBox.eResponse rep, object[] parametres)
                {
                    switch (rep)
                    {
                        case DialogBox.eResponse.OK:
                            // A missing parameter array becomes an empty name, so the file read
                            // below targets the thumbs folder followed by "/", throws, and ends in
                            // the error dialog.
                            string filePath = (parametres != null) ? (string)parametres[0] : string.Empty;
                            mTag.mTextureFileName = filePath;
                            mInputField_Path.GetComponent<InputField>().text = mTag.mTextureFileName;

                            try
                            {
                                // The texture is created only once at 10x10; LoadImage then
                                // resizes it to the decoded image, so the sprite rectangle below
                                // uses the real size.
                                if (mTag.mTextureForLabel == null)
                                    mTag.mTextureForLabel = new Texture2D(10, 10);
                                byte[] bytes = System.IO.File.ReadAllBytes(MimeVex.Settings.TagThumbsPath + "/" + mTag.mTextureFileName);
                                mTag.mTextureForLabel.LoadImage(bytes);
                                mImage.GetComponent<Image>().sprite = Sprite.Create(mTag.mTextureForLabel, new Rect(0, 0, mTag.mTextureForLabel.width, mTag.mTextureForLabel.height), new Vector2(0.5f, 0.5f));
                                mImage.SetActive(true);
                                // Writes every current control value into the tag, not just the
                                // image, before rebuilding its display.
                                UpdateTagFromUI();
                                mTag.RebuildTagUI();
                            }
                            catch (System.Exception e)
                            {
                                // By this point the file name and the path field already hold the
                                // new name, even though the texture may not have loaded.
                                Debug.LogError(e.ToString());
                                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_ERROR_023", false)+"\nDaldeVio.WindowEditTagChoixMultiple.Init");
                            }
                            break;

                        case DialogBox.eResponse.CANCEL:
                            break;
                    }
                }, null);
            });

            mRoot.transform.Find("Window/VerticalLayout/Part3/HorizontalLayout/Button_Done").GetComponent<Button>().onClick.AddListener(delegate ()
            {
                // On failure, CheckCoherence has coloured the bad fields and the window stays
                // open, so nothing is written to the tag.
                if (CheckCoherence(true))
                {
                    UpdateTagFromUI();
                    mTag.RebuildTagUI();
                    mTag.UpdateUI();
                    // Redraws the timeline tag line so the new times and label are shown there.
                    MainLogicEditeur.mTimeLine.tagsLine.UpdateDisplay();
                    Close();
                }
            });


            // Closes without writing the fields back; only changes made by the image button remain
            // in the tag.
            mRoot.transform.Find("Window/VerticalLayout/Part3/HorizontalLayout/Button_Cancel").GetComponent<Button>().onClick.AddListener(delegate ()
            {
                Close();
            });



        }

        /// <summary>
        /// Runs every check even after one fails, so that all bad fields get marked together, and
        /// returns true only when none failed. With colorize false, the text and time checks change
        /// no colours, but the image check below still colours its controls.
        /// </summary>
        public static bool CheckCoherence(bool colorize)
        {
            bool error = false;
            if (colorize) SetAsUnknow(mInputField_Label);
            if (mInputField_Label.GetComponent<InputField>().text==string.Empty)
            {
                if (colorize) SetAsError(mInputField_Label);
                error = true;
            }

            if(colorize) SetAsUnknow(mInputField_Start);
            // The start and end fields must both pass IsValidStringMS; an empty field fails this
            // check because emptiness is not handled separately here.
            if (!MimeVex.Tag.IsValidStringMS(mInputField_Start.GetComponent<InputField>().text))
            {
                if (colorize) SetAsError(mInputField_Start);
                error = true;
            }

            if (colorize) SetAsUnknow(mInputField_End);
            if (!MimeVex.Tag.IsValidStringMS(mInputField_End.GetComponent<InputField>().text))
            {
                if (colorize) SetAsError(mInputField_End);
                error = true;
            }

            // The order is compared only when both times parse, so one error is never reported
            // twice. Because the test is v2 < v1, equal start and end values pass; an end earlier
            // than the start marks only the end field.
            if (MimeVex.Tag.IsValidStringMS(mInputField_Start.GetComponent<InputField>().text) && MimeVex.Tag.IsValidStringMS(mInputField_End.GetComponent<InputField>().text))
            {
                float v1 = MimeVex.Tag.String2MS2(mInputField_Start.GetComponent<InputField>().text);
                float v2 = MimeVex.Tag.String2MS2(mInputField_End.GetComponent<InputField>().text);
                if (v2 < v1)
                {
                    if (colorize) SetAsError(mInputField_End);
                    error = true;
                }
            }

            if (colorize) SetAsUnknow(mInputField_ActionOnAllCorrect);
            // An empty action is accepted; a non-empty one must pass
            // MarkerManager.IsValidTimeField.
            if (mInputField_ActionOnAllCorrect.GetComponent<InputField>().text!=string.Empty && !MimeVex.MarkerManager.IsValidTimeField(mInputField_ActionOnAllCorrect.GetComponent<InputField>().text))
            {
                if (colorize) SetAsError(mInputField_ActionOnAllCorrect);
                error = true;
            }

            if (colorize) SetAsUnknow(mInputField_ActionOnError);
            if (mInputField_ActionOnError.GetComponent<InputField>().text!=string.Empty && !MimeVex.MarkerManager.IsValidTimeField(mInputField_ActionOnError.GetComponent<InputField>().text))
            {
                if (colorize) SetAsError(mInputField_ActionOnError);
                error = true;
            }

            // Texture image
            SetAsUnknow(mInputField_Path);
            // These two controls are reset and marked whatever colorize is.
            SetAsUnknow(mTogle_UseImage);
            // Only the loaded texture counts, not the path text: with the toggle on, a typed path
            // that loaded no texture still fails.
            if(mTogle_UseImage.GetComponent<Toggle>().isOn && mTag.mTextureForLabel==null)
            {
                SetAsError(mInputField_Path);
                SetAsError(mTogle_UseImage);
                error = true;
            }

            return !error;
        }

        /// <summary>
        /// Resets a fixed list of controls. The path field and the image toggle are not in it,
        /// because CheckCoherence resets them itself on every call.
        /// </summary>
        public static void UnColorize()
        {
            SetAsUnknow(mInputField_Label);
            SetAsUnknow(mDropdown_Categorie);
            SetAsUnknow(mInputField_Start);
            SetAsUnknow(mInputField_End);
            SetAsUnknow(mInputField_Intro);
            SetAsUnknow(mInputField_Statements);
            SetAsUnknow(mInputField_ActionOnAllCorrect);
            SetAsUnknow(mInputField_ActionOnError);
            SetAsUnknow(mTogle_PauseVideo);
        }

        /// <summary>
        /// ColorBlock is a struct, so it is copied, changed and assigned back; only the normal and
        /// pressed states change.
        /// </summary>
        public static void SetInputFieldColor(GameObject go, Color col)
        {
            ColorBlock cb = go.GetComponent<InputField>().colors;
            cb.normalColor = col;
            cb.pressedColor = col;
            go.GetComponent<InputField>().colors = cb;
        }

        public static void SetTogleColor(GameObject go, Color col)
        {
            ColorBlock cb = go.GetComponent<Toggle>().colors;
            cb.normalColor = col;
            cb.pressedColor = col;
            go.GetComponent<Toggle>().colors = cb;
        }

        /// <summary>
        /// A control without ColorizeUiByState only logs a warning, so validation goes on without a
        /// visible mark.
        /// </summary>
        public static void SetAsUnknow(GameObject go)
        {
            ColorizeUiByState cbst = go.GetComponent<ColorizeUiByState>();
            if (cbst!=null)
            {
                cbst.SetState(ColorizeUiByState.eState.Unknow);
            }
            else
            {
                Debug.LogWarning("Object "+go.name+" have not ColorizeUiByState component !!!");
            }
        }

        public static void SetAsError(GameObject go)
        {
            ColorizeUiByState cbst = go.GetComponent<ColorizeUiByState>();
            if (cbst != null)
            {
                cbst.SetState(ColorizeUiByState.eState.Error);
            }
            else
            {
                Debug.LogWarning("Object " + go.name + " have not ColorizeUiByState component !!!");
            }
        }

        public static void Reset()
        {
        }

        /// <summary>
        /// The start and end texts are converted with String2MS2 and are not checked here; the Done
        /// path validates first. The texture file name is not written here, because the image
        /// handler sets it.
        /// </summary>
        public static void UpdateTagFromUI()
        {
            mTag.mLabel = mInputField_Label.GetComponent<InputField>().text;
            // Stores the text of the selected option. This needs the option list that
            // UpdateFromTag built to contain the current value index.
            mTag.mCategorie = mDropdown_Categorie.GetComponent<Dropdown>().options[mDropdown_Categorie.GetComponent<Dropdown>().value].text;
                    
            mTag.mPauseVideo = mTogle_PauseVideo.GetComponent<Toggle>().isOn;
            mTag.mAutoLaunchContent = mTogle_AutoLaunchContent.GetComponent<Toggle>().isOn;
            mTag.mNeverDie = mTogle_NeverDie.GetComponent<Toggle>().isOn;
            mTag.mInfiniteWakeUp = mTogle_InfiniteWakeUp.GetComponent<Toggle>().isOn;
            // Always cleared for this kind of tag, whatever it held before.
            mTag.mVideoLoopDuringTagLifetime = false;

            mTag.mIntro = mInputField_Intro.GetComponent<InputField>().text;
            mTag.mStatements = mInputField_Statements.GetComponent<InputField>().text;
            mTag.mStartMs = MimeVex.Tag.String2MS2(mInputField_Start.GetComponent<InputField>().text); 
            mTag.mEndMs = MimeVex.Tag.String2MS2(mInputField_End.GetComponent<InputField>().text);   
            mTag.mActionOnAllCorrect = mInputField_ActionOnAllCorrect.GetComponent<InputField>().text; 
            mTag.mActionOnError = mInputField_ActionOnError.GetComponent<InputField>().text;

            mTag.mUseTextureinsteadLabel = mTogle_UseImage.GetComponent<Toggle>().isOn;
        }

        /// <summary>
        /// Fills the controls from mTag; Open calls it before validating.
        /// </summary>
        public static void UpdateFromTag()
        {
            mInputField_Label.GetComponent<InputField>().text = mTag.mLabel;
            // The category list is rebuilt on every call. A category that is not found (index
            // below 0) falls back to the first option, and Done would then save that option as the
            // tag's category.
            mDropdown_Categorie.GetComponent<Dropdown>().ClearOptions();
            List<Dropdown.OptionData> cats = CategoriesManager.BuildCategoriesDropDownList();
            int index = CategoriesManager.FindIndexInCategoriesDropDownList(cats, mTag.mCategorie);
            mDropdown_Categorie.GetComponent<Dropdown>().AddOptions(cats);
            mDropdown_Categorie.GetComponent<Dropdown>().value = (index>=0)?(index):0;

            // Auto-launch is set before pause-video so that its listener, which can force
            // pause-video on, is overridden by the tag's own pause value on the next line.
            mTogle_AutoLaunchContent.GetComponent<Toggle>().isOn = mTag.mAutoLaunchContent;
            mTogle_PauseVideo.GetComponent<Toggle>().isOn = mTag.mPauseVideo;
            mTogle_NeverDie.GetComponent<Toggle>().isOn = mTag.mNeverDie;
            mTogle_InfiniteWakeUp.GetComponent<Toggle>().isOn = mTag.mInfiniteWakeUp;

            mInputField_Intro.GetComponent<InputField>().text = mTag.mIntro;
            mInputField_Statements.GetComponent<InputField>().text = mTag.mStatements;
            mInputField_Start.GetComponent<InputField>().text = MimeVex.Tag.MS2String(mTag.mStartMs, true); 
            mInputField_End.GetComponent<InputField>().text = MimeVex.Tag.MS2String(mTag.mEndMs, true);   
            mInputField_ActionOnAllCorrect.GetComponent<InputField>().text = mTag.mActionOnAllCorrect; 
            mInputField_ActionOnError.GetComponent<InputField>().text = mTag.mActionOnError;

            mTogle_UseImage.GetComponent<Toggle>().isOn = mTag.mUseTextureinsteadLabel;
            mInputField_Path.GetComponent<InputField>().text = mTag.mTextureFileName;
            // The preview is shown only when the tag holds a loaded texture; the path text is
            // shown in both cases.
            if (mTag.mTextureForLabel!=null)
            {
                mImage.SetActive(true);
                mImage.GetComponent<Image>().sprite = Sprite.Create(mTag.mTextureForLabel, new Rect(0, 0, mTag.mTextureForLabel.width, mTag.mTextureForLabel.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                mImage.SetActive(false);
            }
        }

        /// <summary>
        /// Runs Init first if needed, so it can be called before any Open.
        /// </summary>
        public static bool IsOpen()
        {
            if (mRoot == null)
            {
                Init();
            }
            return mBase.IsOpen();
        }

        /// <summary>
        /// The tag is assigned before UnColorize, UpdateFromTag and CheckCoherence because the last
        /// two read it; validating with colours straight away marks any values in the stored tag
        /// that are already invalid. The optional callback runs when the open transition completes.
        /// </summary>
        public static void Open(Tag tag, System.Action cb = null)
        {
            if (mRoot == null)
            {
                Init();
            }
            mTag = tag;
            UnColorize();
            UpdateFromTag();
            CheckCoherence(true);
            mBase.Open(delegate ()
            {
                if (cb != null) cb();
            }, 0.3f);
        }

        /// <summary>
        /// Writes nothing back; mTag still refers to the last edited tag after closing.
        /// </summary>
        public static void Close(System.Action cb = null)
        {
            if (mRoot == null)
            {
                Init();
            }
            mBase.Close(delegate ()
            {
                if (cb != null) cb();
            }, 0.3f);
        }
        /// <summary>
        /// Changes visibility through the wrapper without the open or close transition.
        /// </summary>
        public static void Show(bool show)
        {
            if (mRoot == null)
            {
                Init();
            }
            mBase.Show(show);
        }
    }
}
