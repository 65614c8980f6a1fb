/*
 * Edits one Tag through a window whose widgets are found once by hierarchy path and cached in
 * static fields. Open lazily calls Init, stores the tag, clears error colors, fills the widgets
 * with UpdateFromTag and then runs CheckCoherence, so invalid values are marked as soon as the
 * window appears. The Done button validates again and, only on success, writes the widgets back
 * with UpdateTagFromUI, rebuilds the tag's display and refreshes the timeline before closing.
 * Cancel closes without writing, but a successful image pick has already copied the whole form
 * into the tag. All state is static, so one tag is edited at a time.
 */
using System;
using MimeVex;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using WindowsSystem;





namespace DaldeVio
{
	public class WindowEditTagSimple
	{
	    private static WindowBase mBase;
	    private static GameObject mRoot;

		private static GameObject mInputField_Label;
		private static GameObject mInputField_Categorie;
		private static GameObject mDropdown_Categorie;
		private static GameObject mTogle_PauseVideo;
		private static GameObject mTogle_AutoLaunchContent;
        private static GameObject mTogle_NeverDie;
	    private static GameObject mTogle_InfiniteWakeUp;
        private static GameObject mInputField_Start;
		private static GameObject mInputField_End;
		private static GameObject mInputField_ActionOnClic;
		private static GameObject mInputField_Path;
		private static GameObject mTogle_UseImage;
		private static GameObject mImage;


		/// <summary>
		/// Tag being edited, set by Open. The image handler, CheckCoherence, UpdateTagFromUI and
		/// UpdateFromTag all dereference it, so they need Open to have run first.
		/// </summary>
		private static MimeVex.Tag mTag;








		/// <summary>
		/// Caches every widget and registers listeners. A renamed or moved object makes Find return
		/// null and the following .gameObject throw. Each call adds the listeners again, so the
		/// public entry points call it only while mRoot is still null.
		/// </summary>
		public static void Init()
		{
            mRoot = GameObject.Find("Canvas").transform.Find("Windows/WindowEditTagSimple").gameObject;
            mBase = new WindowBase(mRoot);

			// Prefixes of the three steps' sections. The widget paths below are relative to them
			// and must match the scene hierarchy character for character.
			string partCommun1 = "Window/VerticalLayout/Part1/HorizontalLayout/Part1_etape1/VertivalLayout/Part2/";
			string partCommun2 = "Window/VerticalLayout/Part1/HorizontalLayout/Part2_etape2/VertivalLayout/Part2/";
			string partCommun3 = "Window/VerticalLayout/Part1/HorizontalLayout/Part3_etape3/VertivalLayout/Part2/";

			mInputField_Label = mRoot.transform.Find(partCommun1 + "Text Label/Field_Text/Foreground/InputField").gameObject;
			mInputField_Categorie = mRoot.transform.Find(partCommun1 + "Categorie/Field_Text/Foreground/InputField").gameObject;
			mDropdown_Categorie = mRoot.transform.Find(partCommun1 + "Categorie/Dropdown/Dropdown").gameObject;
			mTogle_UseImage = mRoot.transform.Find(partCommun1 + "Option Label/Toggle_UseImage").gameObject;
			mInputField_Path = mRoot.transform.Find(partCommun1 + "Option Label/Field_Path/Foreground/InputField").gameObject;
			mImage = mRoot.transform.Find(partCommun1 + "Image").gameObject;

			mTogle_PauseVideo = mRoot.transform.Find(partCommun2 + "Launch Option/ToogleLayout/Toggle_PauseVideo").gameObject;
			mTogle_AutoLaunchContent = mRoot.transform.Find(partCommun2 + "Launch Option/ToogleLayout/Toggle_AutoLaunch").gameObject;
            mTogle_NeverDie = mRoot.transform.Find(partCommun2 + "Launch Option/ToogleLayout/Toggle_NeverDie").gameObject;
            mTogle_InfiniteWakeUp = mRoot.transform.Find(partCommun2 + "Launch Option/ToogleLayout/Toggle_InfiniteWakeUp").gameObject;
            mInputField_Start = mRoot.transform.Find(partCommun2 + "Display Time/InputField_TimeStart/Foreground/InputField").gameObject;
			mInputField_End = mRoot.transform.Find(partCommun2 + "Display Time/InputField_TimeEnd/Foreground/InputField").gameObject;

			mInputField_ActionOnClic = mRoot.transform.Find(partCommun3 + "Action On Clic/InputField_Time/Foreground/InputField").gameObject;



			// Pause video and auto launch are mutually exclusive. Turning one on turns the other
			// off, and turning one off leaves the other alone. The forced change fires the other
			// listener with false, which does nothing, so the two listeners cannot loop.
			mTogle_AutoLaunchContent.GetComponent<Toggle> ().onValueChanged.AddListener ((bool val) => {
				if (val) {
					mTogle_PauseVideo.GetComponent<Toggle>().isOn = false;
				}
			});
			mTogle_PauseVideo.GetComponent<Toggle> ().onValueChanged.AddListener ((bool val) => {
				if (val) {
					mTogle_AutoLaunchContent.GetComponent<Toggle>().isOn = false;
				}
			});


            // Opens the PNG picker. On OK the chosen name is stored in the tag and shown in the
            // path field before loading, so the name stays even if loading fails.
            mRoot.transform.Find(partCommun1 + "Option Label/Button_SelectImage").GetComponent<Button>().onClick.AddListener(() =>
			{
				DialogBox.Open(DialogBox.eType.SelectPng, delegate(DialogBox.eResponse rep, object[] parametres) 
				{
					switch (rep)
					{
					case DialogBox.eResponse.OK:
						{
                                                        // A null parameter array gives an empty file name.
                                                        string newFile = parametres == null ? string.Empty : (string)parametres[0];
                            mTag.mTextureFileName = newFile;
							mInputField_Path.GetComponent<InputField>().text = mTag.mTextureFileName;

							
							try
							{
								// The existing texture is reused when there is one. LoadImage
								// resizes the texture to the decoded image, so the 10x10 starting
								// size is only a placeholder.
								if (mTag.mTextureForLabel == null)
								{
									mTag.mTextureForLabel = new Texture2D(10, 10);
								}
                                // The name is relative to the thumbs folder; picking "a.png" reads
                                // TagThumbsPath + "/a.png".
                                byte[] bytes = File.ReadAllBytes(Settings.TagThumbsPath + "/" + mTag.mTextureFileName);
								bool b = mTag.mTextureForLabel.LoadImage(bytes);
								// On success the sprite covers the whole texture with a centred
								// pivot. The form is then copied into the tag and the tag's UI
								// rebuilt, so the image shows before Done is pressed.
								if (b)
								{
									mImage.GetComponent<Image>().sprite = Sprite.Create(mTag.mTextureForLabel, new Rect(0,0, mTag.mTextureForLabel.width, mTag.mTextureForLabel.height), new Vector2(0.5f, 0.5f));
									mImage.SetActive(true);
									UpdateTagFromUI();
									mTag.RebuildTagUI();
								}
								else
								{
									// Clearing the texture makes CheckCoherence flag the use-image
									// toggle while it is on.
									mTag.mTextureForLabel = null;
								}
							}
							catch (Exception e)
							{
								// Read or decode errors are logged and reported in an error
								// dialog; the file name set above is kept.
								UnityEngine.Debug.LogError(e.ToString());
								DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, 
									Localisation.GetString("Dialog_ERROR_023") + "\n" + "DaldeVio.WindowEditTagSimple.Init");
							}
						}
						break;
					
					case DialogBox.eResponse.CANCEL:
						break;
					}
				});
			});

			
            mRoot.transform.Find("Window/VerticalLayout/Part1/HorizontalLayout/Part3_etape3/VertivalLayout/Part3/HorizontalLayout/Button_Done").GetComponent<Button>().onClick.AddListener(() =>
			{
#region CHECK
				// Passing true marks every failing field. UpdateTagFromUI must run before
				// RebuildTagUI so the rebuild sees the new values.
				if (CheckCoherence(true))
				{
				    UpdateTagFromUI();
				    mTag.RebuildTagUI();
				    mTag.ResetCustomScale();
					mTag.UpdateUI();
					MainLogicEditeur.mTimeLine.tagsLine.UpdateDisplay();
					Close();	
				}
#endregion
			});


            mRoot.transform.Find("Window/VerticalLayout/Part1/HorizontalLayout/Part3_etape3/VertivalLayout/Part3/HorizontalLayout/Button_Cancel").GetComponent<Button>().onClick.AddListener(() =>
			{
#region CHECK
				// Only closes, so form edits are dropped, except what an image pick already wrote.
				Close();
#endregion
			});


		}


		/// <summary>
		/// Checks every rule independently so all bad fields are marked, not just the first. Each
		/// field is reset to Unknow before its check so stale error marks clear. Rules: label not
		/// empty, start and end valid for Tag.IsValidStringMS, end not before start, action field
		/// empty or a valid marker time, and a loaded texture when use-image is on.
		/// </summary>
		public static bool CheckCoherence(bool colorize)
		{
			bool isOk = true;

			if (colorize) SetAsUnknow (mInputField_Label);
			if (mInputField_Label.GetComponent<InputField> ().text == string.Empty)
			{
				if (colorize) SetAsError (mInputField_Label);
				isOk = false;
			}

			if (colorize) SetAsUnknow (mInputField_Start);
			if (Tag.IsValidStringMS (mInputField_Start.GetComponent<InputField> ().text) == false)
			{
				if (colorize) SetAsError (mInputField_Start);
				isOk = false;
			}

			if (colorize) SetAsUnknow (mInputField_End);
			if (Tag.IsValidStringMS (mInputField_End.GetComponent<InputField> ().text) == false)
			{
				if (colorize) SetAsError (mInputField_End);
				isOk = false;
			}
			// Order is compared only when both times parse. Equal times pass; a start of 2000 ms
			// with an end of 1000 ms marks the end field.
			if (Tag.IsValidStringMS (mInputField_Start.GetComponent<InputField> ().text) &&
				Tag.IsValidStringMS (mInputField_End.GetComponent<InputField> ().text))
			{
				float ms1 = Tag.String2MS2(mInputField_Start.GetComponent<InputField> ().text);
				float ms2 = Tag.String2MS2(mInputField_End.GetComponent<InputField> ().text);
				if (ms2 < ms1)
				{
					if (colorize) SetAsError (mInputField_End);
					isOk = false;
				}

			}

		    if (colorize) SetAsUnknow(mInputField_ActionOnClic);
		    if (mInputField_ActionOnClic.GetComponent<InputField>().text != string.Empty &&
		        MarkerManager.IsValidTimeField(mInputField_ActionOnClic.GetComponent<InputField>().text) == false)
		    {
		        if (colorize) SetAsError(mInputField_ActionOnClic);
		        isOk = false;
		    }

			// These two fields are colored even when colorize is false.
			SetAsUnknow (mInputField_Path);
			SetAsUnknow (mTogle_UseImage);
			if (mTogle_UseImage.GetComponent<Toggle>().isOn && mTag.mTextureForLabel == null)
			{
				SetAsError (mInputField_Path);
				SetAsError (mTogle_UseImage);
				isOk = false;
			}

			return isOk;
		}


		/// <summary>
		/// Also resets the category dropdown and pause toggle, which CheckCoherence never touches.
		/// The path and use-image fields are reset by CheckCoherence instead.
		/// </summary>
		public static void UnColorize()
		{
			SetAsUnknow (mInputField_Label);
			SetAsUnknow (mDropdown_Categorie);
			SetAsUnknow (mInputField_Start);
			SetAsUnknow (mInputField_End);
			SetAsUnknow (mInputField_ActionOnClic);
			SetAsUnknow (mTogle_PauseVideo);
		}


		public static void SetInputFieldColor(GameObject go, Color col)
		{
			// ColorBlock is a struct, so it is copied, changed and assigned back; changing the
			// copy alone would have no effect.
			ColorBlock cb = go.GetComponent<InputField> ().colors;
			cb.normalColor = col;
			cb.pressedColor = col;
			go.GetComponent<InputField> ().colors = cb;
		}
		public static void SetTogleColor(GameObject go, Color col)
		{
			ColorBlock cb = go.GetComponent<Toggle> ().colors;
			cb.normalColor = col;
			cb.pressedColor = col;
			go.GetComponent<Toggle> ().colors = cb;
		}


		/// <summary>
		/// Needs a ColorizeUiByState component on the object; without one it logs a warning and
		/// leaves the color as it was.
		/// </summary>
		public static void SetAsUnknow(GameObject go)
		{
			ColorizeUiByState cs = go.GetComponent<ColorizeUiByState> ();
			if (cs != null)
			{
				cs.SetState (ColorizeUiByState.eState.Unknow);
			}
			else
			{
				Debug.LogWarning("Object " + go.name + " have not ColorizeUiByState component !!!");
			}
		}

		public static void SetAsError(GameObject go)
		{
			ColorizeUiByState cs = go.GetComponent<ColorizeUiByState> ();
			if (cs != null)
			{
				cs.SetState (ColorizeUiByState.eState.Error);
			}
			else
			{
				Debug.LogWarning("Object " + go.name + " have not ColorizeUiByState component !!!");
			}
		}


		public static void Reset()
		{
		}




		public static void UpdateTagFromUI()
		{
		    // Reads the InputField value rather than the displayed Text child, so the whole
		    // label is taken.
		    mTag.mLabel = mInputField_Label.GetComponent<InputField>().text;

            // With no category behind the selection, the first option's text is stored with an
            // empty ID. This throws if the dropdown has no options.
            Categorie c = (Categorie)mDropdown_Categorie.GetComponent<DropdownExt>().GetSelectedData();
            if (c != null)
            {
                mTag.mCategorie = c.ToString();
                mTag.mCategorieID = c.mID;
            }
            else
            {
                mTag.mCategorie = mDropdown_Categorie.GetComponent<Dropdown>().options[0].text;
                mTag.mCategorieID = String.Empty;
            }

            mTag.mPauseVideo = mTogle_PauseVideo.GetComponent<Toggle>().isOn;
		    mTag.mAutoLaunchContent = mTogle_AutoLaunchContent.GetComponent<Toggle>().isOn;
            mTag.mNeverDie = mTogle_NeverDie.GetComponent<Toggle>().isOn;
            mTag.mInfiniteWakeUp = mTogle_InfiniteWakeUp.GetComponent<Toggle>().isOn;
    
            // This window always turns video looping off.
            mTag.mVideoLoopDuringTagLifetime = false;
		    // Times are converted without validation here; Done runs CheckCoherence first.
		    mTag.mStartMs = Tag.String2MS2(mInputField_Start.GetComponent<InputField>().text);
		    mTag.mEndMs = Tag.String2MS2(mInputField_End.GetComponent<InputField>().text);
            mTag.mActionOnAllCorrect = mInputField_ActionOnClic.GetComponent<InputField>().text;
            mTag.mUseTextureinsteadLabel = mTogle_UseImage.GetComponent<Toggle>().isOn;
		}

		public static void UpdateFromTag()
		{
            mInputField_Label.GetComponent<InputField>().text = mTag.mLabel;

            DropdownExt dde_cat = mDropdown_Categorie.GetComponent<DropdownExt>();

            // The list is rebuilt on every fill so categories added since the last open appear,
            // then the entry is selected by the tag's category ID.
            CategoriesManager.BuildCategoriesDropDownExtList(dde_cat);

            int index_cat = CategoriesManager.FindIndexInCategoriesDropDownExtListByID(dde_cat, mTag.mCategorieID);

		    dde_cat.SetValue(index_cat);
            
            mTogle_PauseVideo.GetComponent<Toggle>().isOn = mTag.mPauseVideo;
            mTogle_AutoLaunchContent.GetComponent<Toggle>().isOn = mTag.mAutoLaunchContent;
            mTogle_NeverDie.GetComponent<Toggle>().isOn = mTag.mNeverDie;
            mTogle_InfiniteWakeUp.GetComponent<Toggle>().isOn = mTag.mInfiniteWakeUp;
            // MS2String turns the stored milliseconds back into the text that String2MS2 reads in
            // UpdateTagFromUI.
            mInputField_Start.GetComponent<InputField>().text = Tag.MS2String(mTag.mStartMs, true);
            mInputField_End.GetComponent<InputField>().text = Tag.MS2String(mTag.mEndMs, true);
            mInputField_ActionOnClic.GetComponent<InputField>().text = mTag.mActionOnAllCorrect;
            mTogle_UseImage.GetComponent<Toggle>().isOn = mTag.mUseTextureinsteadLabel;
			mInputField_Path.GetComponent<InputField> ().text = mTag.mTextureFileName; 
			// The path field always shows the stored name, but the preview appears only when a
			// texture is loaded.
			if (mTag.mTextureForLabel != null)
			{
				mImage.SetActive(true);
				mImage.GetComponent<Image>().sprite = Sprite.Create(mTag.mTextureForLabel, new Rect(0,0, mTag.mTextureForLabel.width, mTag.mTextureForLabel.height), new Vector2(0.5f, 0.5f));
			}
			else
			{
				mImage.SetActive(false);
			}
		}


	    /// <summary>
	    /// Each entry point calls Init lazily, so the window works without a separate setup call.
	    /// </summary>
	    public static bool IsOpen()
	    {
	        if (mRoot == null)
	            Init();
	        return mBase.IsOpen();
	    }


	    /// <summary>
	    /// Order matters: colors are cleared, the tag's values are loaded, then validated, so the
	    /// marks reflect the tag being opened. The cb argument is not used; Open is given an empty
	    /// action.
	    /// </summary>
	    public static void Open(Tag tag, Action cb = null)
	    {
	        if (mRoot == null)
	            Init();

			mTag = tag;

			UnColorize ();
			UpdateFromTag ();
			CheckCoherence (true);

	        mBase.Open(()=>{}, 0.3f);
	    }

	    public static void Close(Action cb = null)
	    {
	        if (mRoot == null)
	            Init();
	        mBase.Close(cb, 0.3f);
	    }

	    public static void Show(bool show)
	    {
	        if (mRoot == null)
	            Init();
	        mBase.Show(show);
	    }
    }
}
