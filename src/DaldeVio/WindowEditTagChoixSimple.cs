/*
 * A static editor window for one Tag object. Init finds the window and its controls once, by fixed
 * hierarchy paths under the Canvas, and wires up the button and toggle handlers. Open stores the
 * tag in the shared mTag, clears the highlights, fills the controls from the tag and runs a
 * highlighting check. Done validates the form, copies the controls back into the tag, redraws the
 * tag and the timeline, then closes. Image selection writes into the tag at once. IsOpen, Open,
 * Close and Show each run Init lazily while mRoot is null.
 */
using MimeVex;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DaldeVio
{
  public class WindowEditTagChoixSimple
  {
    /// <summary>
    /// Wraps mRoot and does the actual open, close, show and is-open work for this window.
    /// </summary>
    private static WindowBase mBase;
    /// <summary>
    /// Null until Init runs; every public entry point tests it to decide whether Init is still
    /// needed.
    /// </summary>
    private static GameObject mRoot;
    private static GameObject mInputField_Label;
    private static GameObject mTogle_PauseVideo;
    private static GameObject mInputField_Categorie;
    private static GameObject mDropdown_Categorie;
    private static GameObject mTogle_AutoLaunchContent;
    private static GameObject mTogle_NeverDie;
    private static GameObject mTogle_InfiniteWakeUp;
    private static GameObject mInputField_Intro;
    private static GameObject mInputField_Statements;
    private static GameObject mInputField_Start;
    private static GameObject mInputField_End;
    private static GameObject mInputField_ActionOnAllCorrect;
    private static GameObject mInputField_ActionOnError;
    private static GameObject mInputField_Path;
    private static GameObject mTogle_UseImage;
    private static GameObject mImage;
    /// <summary>
    /// The tag being edited, set by Open; the image handler, CheckCoherence and the copy methods
    /// dereference it, so they rely on Open having run first.
    /// </summary>
    private static Tag mTag;

    public static void Init()
    {
      // Transform.Find returns null when a path does not match, and reading .gameObject on that
      // null throws, so each of these paths must match the scene hierarchy exactly.
      mRoot = GameObject.Find("Canvas").transform.Find("Windows/WindowEditTagChoixSimple").gameObject;
      mBase = new WindowBase(mRoot);
      // Each prefix leads to one step panel; "VertivalLayout" must be spelled as it is in the
      // hierarchy for the lookups to succeed.
      string partCommun1 = "Window/VerticalLayout/Part1/HorizontalLayout/Part1_etape1/VertivalLayout/Part2/";
      string partCommun2 = "Window/VerticalLayout/Part1/HorizontalLayout/Part2_etape2/VertivalLayout/Part2/";
      string partCommun3 = "Window/VerticalLayout/Part1/HorizontalLayout/Part3_etape3/VertivalLayout/Part2/";
      string partCommun4 = "Window/VerticalLayout/Part2/HorizontalLayout/Part1_etape4/VertivalLayout/Part2/";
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
      mInputField_ActionOnAllCorrect = mRoot.transform.Find(partCommun3 + "Action On All Correct/InputField_Time/Foreground/InputField").gameObject;
      mInputField_ActionOnError = mRoot.transform.Find(partCommun3 + "Action On Wrong/InputField_Time/Foreground/InputField").gameObject;
      mInputField_Intro = mRoot.transform.Find(partCommun4 + "Introduction Text/Field_Text/Foreground/InputField").gameObject;
      mInputField_Statements = mRoot.transform.Find(partCommun4 + "Statements/Field_Text/Foreground/InputField").gameObject;
      // Switching auto-launch on forces pause-video on; switching it off leaves pause-video as it
      // was.
      mTogle_AutoLaunchContent.GetComponent<Toggle>().onValueChanged.AddListener(new UnityAction<bool>((bool val) =>
      {
        if (val)
          mTogle_PauseVideo.GetComponent<Toggle>().isOn = true;
      }));
      // Opens a PNG picker; the chosen name is taken relative to Settings.TagThumbsPath.
      mRoot.transform.Find(partCommun1 + "Option Label/Button_SelectImage").GetComponent<Button>().onClick.AddListener(new UnityAction(() =>
      {
        DialogBox.Open(DialogBox.eType.SelectPng, new Action<DialogBox.eResponse, object[]>((DialogBox.eResponse rep, object[] parametres) =>
        {
          switch (rep)
          {
            case DialogBox.eResponse.OK:
              // A null parameter array yields an empty name, which makes the file read below fail
              // and land in the catch block.
              string fileName = parametres != null ? (string) parametres[0] : string.Empty;
              // The name is stored in the tag and shown before the read, so it stays there even if
              // loading fails.
              mTag.mTextureFileName = fileName;
              mInputField_Path.GetComponent<InputField>().text = mTag.mTextureFileName;
              try
              {
                // An existing texture is reused; LoadImage replaces the 10x10 placeholder size
                // with the image's own dimensions.
                if (mTag.mTextureForLabel == null)
                  mTag.mTextureForLabel = new Texture2D(10, 10);
                byte[] data = File.ReadAllBytes(Settings.TagThumbsPath + "/" + mTag.mTextureFileName);
                ImageConversion.LoadImage(mTag.mTextureForLabel, data);
                // The sprite covers the whole texture, with its pivot at the centre.
                mImage.GetComponent<Image>().sprite = Sprite.Create(mTag.mTextureForLabel, new Rect(0.0f, 0.0f, mTag.mTextureForLabel.width, mTag.mTextureForLabel.height), new Vector2(0.5f, 0.5f));
                mImage.SetActive(true);
                // The form is copied into the tag before RebuildTagUI, so the timeline marker is
                // redrawn from every field on screen, not just the new image. The copy is made only
                // when every field passes the check.
                if (CheckCoherence(false))
                  UpdateTagFromUI();
                // Runs whether or not the check above passed, so the marker is redrawn with at
                // least the new image.
                mTag.RebuildTagUI();
              }
              catch (Exception ex)
              {
                // The error is logged and shown in a dialog; the tag keeps the new file name and
                // any texture created above.
                Debug.LogError(ex.ToString());
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, new object[]
                {
                  Localisation.GetString("Dialog_ERROR_023", false) + "\nDaldeVio.WindowEditTagChoixSimple.Init"
                });
              }
              break;
            case DialogBox.eResponse.CANCEL:
              break;
          }
        }), (object[]) null);
      }));
      // When the check fails nothing else happens, and the window stays open with the bad fields
      // highlighted. On success the tag is updated, its UI rebuilt and the timeline's tag line
      // refreshed before closing.
      mRoot.transform.Find("Window/VerticalLayout/Part3/HorizontalLayout/Button_Done").GetComponent<Button>().onClick.AddListener(new UnityAction(() =>
      {
        if (CheckCoherence(true))
        {
          UpdateTagFromUI();
          mTag.RebuildTagUI();
          mTag.UpdateUI();
          MainLogicEditeur.mTimeLine.tagsLine.UpdateDisplay();
          Close((Action) null);
        }
      }));
      // Closes without copying the form, but changes already written by the image handler stay in
      // the tag.
      mRoot.transform.Find("Window/VerticalLayout/Part3/HorizontalLayout/Button_Cancel").GetComponent<Button>().onClick.AddListener(new UnityAction(() => Close((Action) null)));
    }

    /// <summary>
    /// All checks run without returning early, so every bad field is flagged in one pass. The rules
    /// are: the label is not empty, start and end are valid times, end is not before start, each
    /// action field is empty or a valid time, and use-image needs a loaded texture. The colorize
    /// flag does not apply to the image check at the end, which always sets colours.
    /// </summary>
    public static bool CheckCoherence(bool colorize)
    {
      bool isOk = true;
      if (colorize)
        SetAsUnknow(mInputField_Label);
      if (mInputField_Label.GetComponent<InputField>().text == string.Empty)
      {
        if (colorize)
          SetAsError(mInputField_Label);
        isOk = false;
      }
      if (colorize)
        SetAsUnknow(mInputField_Start);
      if (!Tag.IsValidStringMS(mInputField_Start.GetComponent<InputField>().text))
      {
        if (colorize)
          SetAsError(mInputField_Start);
        isOk = false;
      }
      if (colorize)
        SetAsUnknow(mInputField_End);
      if (!Tag.IsValidStringMS(mInputField_End.GetComponent<InputField>().text))
      {
        if (colorize)
          SetAsError(mInputField_End);
        isOk = false;
      }
      // The order check runs only when both times are valid. For example, a start of 5000 ms and
      // an end of 3000 ms mark the end field as an error, while equal values pass.
      if (Tag.IsValidStringMS(mInputField_Start.GetComponent<InputField>().text) && Tag.IsValidStringMS(mInputField_End.GetComponent<InputField>().text))
      {
        float ms1 = Tag.String2MS2(mInputField_Start.GetComponent<InputField>().text);
        float ms2 = Tag.String2MS2(mInputField_End.GetComponent<InputField>().text);
        if (ms2 < ms1)
        {
          if (colorize)
            SetAsError(mInputField_End);
          isOk = false;
        }
      }
      if (colorize)
        SetAsUnknow(mInputField_ActionOnAllCorrect);
      // An empty action field is allowed; only text that is present must pass
      // MarkerManager.IsValidTimeField.
      if (mInputField_ActionOnAllCorrect.GetComponent<InputField>().text != string.Empty && !MarkerManager.IsValidTimeField(mInputField_ActionOnAllCorrect.GetComponent<InputField>().text))
      {
        if (colorize)
          SetAsError(mInputField_ActionOnAllCorrect);
        isOk = false;
      }
      if (colorize)
        SetAsUnknow(mInputField_ActionOnError);
      if (mInputField_ActionOnError.GetComponent<InputField>().text != string.Empty && !MarkerManager.IsValidTimeField(mInputField_ActionOnError.GetComponent<InputField>().text))
      {
        if (colorize)
          SetAsError(mInputField_ActionOnError);
        isOk = false;
      }
      SetAsUnknow(mInputField_Path);
      SetAsUnknow(mTogle_UseImage);
      // Only a loaded texture counts here; text in the path field alone does not satisfy the
      // check.
      if (mTogle_UseImage.GetComponent<Toggle>().isOn && mTag.mTextureForLabel == null)
      {
        SetAsError(mInputField_Path);
        SetAsError(mTogle_UseImage);
        isOk = false;
      }
      return isOk;
    }

    /// <summary>
    /// Resets highlighting on these controls before Open fills the form; the path field and the
    /// use-image toggle are reset by CheckCoherence instead.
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
    /// ColorBlock is a struct, so the copy must be changed and then assigned back for the new
    /// colours to take effect.
    /// </summary>
    public static void SetInputFieldColor(GameObject go, Color col)
    {
      ColorBlock colors = go.GetComponent<InputField>().colors;
      colors.normalColor = col;
      colors.pressedColor = col;
      go.GetComponent<InputField>().colors = colors;
    }

    /// <summary>
    /// Same struct copy-and-assign pattern as SetInputFieldColor, applied to a Toggle.
    /// </summary>
    public static void SetTogleColor(GameObject go, Color col)
    {
      ColorBlock colors = go.GetComponent<Toggle>().colors;
      colors.normalColor = col;
      colors.pressedColor = col;
      go.GetComponent<Toggle>().colors = colors;
    }

    /// <summary>
    /// A control without ColorizeUiByState is skipped with a warning instead of throwing.
    /// </summary>
    public static void SetAsUnknow(GameObject go)
    {
      ColorizeUiByState component = go.GetComponent<ColorizeUiByState>();
      if (component != null)
        component.SetState(ColorizeUiByState.eState.Unknow);
      else
        Debug.LogWarning("Object " + go.name + " have not ColorizeUiByState component !!!");
    }

    /// <summary>
    /// Same lookup as SetAsUnknow, but sets the error state.
    /// </summary>
    public static void SetAsError(GameObject go)
    {
      ColorizeUiByState component = go.GetComponent<ColorizeUiByState>();
      if (component != null)
        component.SetState(ColorizeUiByState.eState.Error);
      else
        Debug.LogWarning("Object " + go.name + " have not ColorizeUiByState component !!!");
    }

    public static void Reset()
    {
    }

    /// <summary>
    /// In the shown code this is called only after CheckCoherence returns true, so the time fields
    /// already parse. The texture and its file name are not copied here; the image handler sets
    /// them directly.
    /// </summary>
    public static void UpdateTagFromUI()
    {
      mTag.mLabel = mInputField_Label.GetComponent<InputField>().text;
      // The category is the text of the option selected in the dropdown.
      mTag.mCategorie = mDropdown_Categorie.GetComponent<Dropdown>().options[mDropdown_Categorie.GetComponent<Dropdown>().value].text;
      mTag.mPauseVideo = mTogle_PauseVideo.GetComponent<Toggle>().isOn;
      mTag.mAutoLaunchContent = mTogle_AutoLaunchContent.GetComponent<Toggle>().isOn;
      mTag.mNeverDie = mTogle_NeverDie.GetComponent<Toggle>().isOn;
      mTag.mInfiniteWakeUp = mTogle_InfiniteWakeUp.GetComponent<Toggle>().isOn;
      // Looping the video during the tag's lifetime is always switched off for this tag type.
      mTag.mVideoLoopDuringTagLifetime = false;
      mTag.mIntro = mInputField_Intro.GetComponent<InputField>().text;
      mTag.mStatements = mInputField_Statements.GetComponent<InputField>().text;
      mTag.mStartMs = Tag.String2MS2(mInputField_Start.GetComponent<InputField>().text);
      mTag.mEndMs = Tag.String2MS2(mInputField_End.GetComponent<InputField>().text);
      mTag.mActionOnAllCorrect = mInputField_ActionOnAllCorrect.GetComponent<InputField>().text;
      mTag.mActionOnError = mInputField_ActionOnError.GetComponent<InputField>().text;
      mTag.mUseTextureinsteadLabel = mTogle_UseImage.GetComponent<Toggle>().isOn;
    }

    public static void UpdateFromTag()
    {
      mInputField_Label.GetComponent<InputField>().text = mTag.mLabel;
      // The options are rebuilt on every open, so the list reflects the current categories.
      mDropdown_Categorie.GetComponent<Dropdown>().ClearOptions();
      List<Dropdown.OptionData> dropDownList = CategoriesManager.BuildCategoriesDropDownList();
      int dropDownList1 = CategoriesManager.FindIndexInCategoriesDropDownList(dropDownList, mTag.mCategorie);
      mDropdown_Categorie.GetComponent<Dropdown>().AddOptions(dropDownList);
      // A category that is not found returns a negative index, so the first option is selected
      // instead; for example, -1 becomes 0.
      mDropdown_Categorie.GetComponent<Dropdown>().value = dropDownList1 >= 0 ? dropDownList1 : 0;
      // Auto-launch is set before pause-video because its listener may force pause on; the next
      // line then restores the tag's stored value.
      mTogle_AutoLaunchContent.GetComponent<Toggle>().isOn = mTag.mAutoLaunchContent;
      mTogle_PauseVideo.GetComponent<Toggle>().isOn = mTag.mPauseVideo;
      mTogle_NeverDie.GetComponent<Toggle>().isOn = mTag.mNeverDie;
      mTogle_InfiniteWakeUp.GetComponent<Toggle>().isOn = mTag.mInfiniteWakeUp;
      mInputField_Intro.GetComponent<InputField>().text = mTag.mIntro;
      mInputField_Statements.GetComponent<InputField>().text = mTag.mStatements;
      mInputField_Start.GetComponent<InputField>().text = Tag.MS2String(mTag.mStartMs, true);
      mInputField_End.GetComponent<InputField>().text = Tag.MS2String(mTag.mEndMs, true);
      mInputField_ActionOnAllCorrect.GetComponent<InputField>().text = mTag.mActionOnAllCorrect;
      mInputField_ActionOnError.GetComponent<InputField>().text = mTag.mActionOnError;
      mTogle_UseImage.GetComponent<Toggle>().isOn = mTag.mUseTextureinsteadLabel;
      mInputField_Path.GetComponent<InputField>().text = mTag.mTextureFileName;
      // The preview is shown only when a texture is loaded; a file name alone leaves it hidden.
      if (mTag.mTextureForLabel != null)
      {
        mImage.SetActive(true);
        mImage.GetComponent<Image>().sprite = Sprite.Create(mTag.mTextureForLabel, new Rect(0.0f, 0.0f, mTag.mTextureForLabel.width, mTag.mTextureForLabel.height), new Vector2(0.5f, 0.5f));
      }
      else
        mImage.SetActive(false);
    }

    /// <summary>
    /// Calling this before any other entry point still runs Init first.
    /// </summary>
    public static bool IsOpen()
    {
      if (mRoot == null)
        Init();
      return mBase.IsOpen();
    }

    /// <summary>
    /// The steps run in order: clear the old highlights, fill the form, then flag loaded values
    /// that are already invalid before showing the window.
    /// </summary>
    public static void Open(Tag tag, Action cb = null)
    {
      if (mRoot == null)
        Init();
      mTag = tag;
      UnColorize();
      UpdateFromTag();
      CheckCoherence(true);
      mBase.Open((Action) (() => {}), 0.3f);
    }

    /// <summary>
    /// The callback is passed to WindowBase.Close together with 0.3f.
    /// </summary>
    public static void Close(Action cb = null)
    {
      if (mRoot == null)
        Init();
      mBase.Close(cb, 0.3f);
    }

    /// <summary>
    /// Shows or hides the window through WindowBase, running Init first if needed.
    /// </summary>
    public static void Show(bool show)
    {
      if (mRoot == null)
        Init();
      mBase.Show(show);
    }
  }
}
