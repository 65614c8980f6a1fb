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
    private static WindowBase mBase;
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
    private static Tag mTag;

    public static void Init()
    {
      // Requires a "Canvas" object containing Windows/WindowEditTagChoixSimple. Find throws if any
      // path below is missing. Listeners are added here, so Init must run only once; IsOpen, Open,
      // Close and Show call it only while mRoot is null.
      WindowEditTagChoixSimple.mRoot = GameObject.Find("Canvas").transform.Find("Windows/WindowEditTagChoixSimple").gameObject;
      WindowEditTagChoixSimple.mBase = new WindowBase(WindowEditTagChoixSimple.mRoot);
      // The four section paths share the "VertivalLayout" spelling used in the scene hierarchy.
      // They must match it exactly.
      string str1 = "Window/VerticalLayout/Part1/HorizontalLayout/Part1_etape1/VertivalLayout/Part2/";
      string str2 = "Window/VerticalLayout/Part1/HorizontalLayout/Part2_etape2/VertivalLayout/Part2/";
      string str3 = "Window/VerticalLayout/Part1/HorizontalLayout/Part3_etape3/VertivalLayout/Part2/";
      string str4 = "Window/VerticalLayout/Part2/HorizontalLayout/Part1_etape4/VertivalLayout/Part2/";
      WindowEditTagChoixSimple.mInputField_Label = WindowEditTagChoixSimple.mRoot.transform.Find(str1 + "Text Label/Field_Text/Foreground/InputField").gameObject;
      WindowEditTagChoixSimple.mInputField_Categorie = WindowEditTagChoixSimple.mRoot.transform.Find(str1 + "Categorie/Field_Text/Foreground/InputField").gameObject;
      WindowEditTagChoixSimple.mDropdown_Categorie = WindowEditTagChoixSimple.mRoot.transform.Find(str1 + "Categorie/Dropdown/Dropdown").gameObject;
      WindowEditTagChoixSimple.mTogle_UseImage = WindowEditTagChoixSimple.mRoot.transform.Find(str1 + "Option Label/Toggle_UseImage").gameObject;
      WindowEditTagChoixSimple.mInputField_Path = WindowEditTagChoixSimple.mRoot.transform.Find(str1 + "Option Label/Field_Path/Foreground/InputField").gameObject;
      WindowEditTagChoixSimple.mImage = WindowEditTagChoixSimple.mRoot.transform.Find(str1 + "Image").gameObject;
      WindowEditTagChoixSimple.mTogle_PauseVideo = WindowEditTagChoixSimple.mRoot.transform.Find(str2 + "Launch Option/ToogleLayout/Toggle_PauseVideo").gameObject;
      WindowEditTagChoixSimple.mTogle_AutoLaunchContent = WindowEditTagChoixSimple.mRoot.transform.Find(str2 + "Launch Option/ToogleLayout/Toggle_AutoLaunch").gameObject;
      WindowEditTagChoixSimple.mTogle_NeverDie = WindowEditTagChoixSimple.mRoot.transform.Find(str2 + "Launch Option/ToogleLayout/Toggle_NeverDie").gameObject;
      WindowEditTagChoixSimple.mTogle_InfiniteWakeUp = WindowEditTagChoixSimple.mRoot.transform.Find(str2 + "Launch Option/ToogleLayout/Toggle_InfiniteWakeUp").gameObject;
      WindowEditTagChoixSimple.mInputField_Start = WindowEditTagChoixSimple.mRoot.transform.Find(str2 + "Display Time/InputField_TimeStart/Foreground/InputField").gameObject;
      WindowEditTagChoixSimple.mInputField_End = WindowEditTagChoixSimple.mRoot.transform.Find(str2 + "Display Time/InputField_TimeEnd/Foreground/InputField").gameObject;
      WindowEditTagChoixSimple.mInputField_ActionOnAllCorrect = WindowEditTagChoixSimple.mRoot.transform.Find(str3 + "Action On All Correct/InputField_Time/Foreground/InputField").gameObject;
      WindowEditTagChoixSimple.mInputField_ActionOnError = WindowEditTagChoixSimple.mRoot.transform.Find(str3 + "Action On Wrong/InputField_Time/Foreground/InputField").gameObject;
      WindowEditTagChoixSimple.mInputField_Intro = WindowEditTagChoixSimple.mRoot.transform.Find(str4 + "Introduction Text/Field_Text/Foreground/InputField").gameObject;
      WindowEditTagChoixSimple.mInputField_Statements = WindowEditTagChoixSimple.mRoot.transform.Find(str4 + "Statements/Field_Text/Foreground/InputField").gameObject;
      // Auto-launching content forces Pause Video on. Switching auto-launch off leaves Pause Video
      // as it is, so the user has to clear it by hand.
      WindowEditTagChoixSimple.mTogle_AutoLaunchContent.GetComponent<Toggle>().onValueChanged.AddListener(new UnityAction<bool>((bool val) =>
      {
        if (val)
          WindowEditTagChoixSimple.mTogle_PauseVideo.GetComponent<Toggle>().isOn = true;
      }));
      WindowEditTagChoixSimple.mRoot.transform.Find(str1 + "Option Label/Button_SelectImage").GetComponent<Button>().onClick.AddListener(new UnityAction(() =>
      {
        DialogBox.Open(DialogBox.eType.SelectPng, new Action<DialogBox.eResponse, object[]>((DialogBox.eResponse rep, object[] parametres) =>
        {
          switch (rep)
          {
            case DialogBox.eResponse.OK:
              // A null parameter array gives an empty file name rather than an exception. The file
              // read below will then fail and show the error dialog.
              string fileName = parametres != null ? (string) parametres[0] : string.Empty;
              WindowEditTagChoixSimple.mTag.mTextureFileName = fileName;
              WindowEditTagChoixSimple.mInputField_Path.GetComponent<InputField>().text = WindowEditTagChoixSimple.mTag.mTextureFileName;
              try
              {
                // A 10x10 placeholder is created only when the tag has no texture yet. LoadImage
                // then resizes it to the image's real dimensions, so the starting size does not
                // matter.
                if ((UnityEngine.Object) WindowEditTagChoixSimple.mTag.mTextureForLabel == (UnityEngine.Object) null)
                  WindowEditTagChoixSimple.mTag.mTextureForLabel = new Texture2D(10, 10);
                // The file name from the dialog is relative to Settings.TagThumbsPath. A missing
                // or unreadable file throws here and ends in the catch below. By then the name has
                // already been stored in the tag and shown in the path field.
                byte[] data = File.ReadAllBytes(Settings.TagThumbsPath + "/" + WindowEditTagChoixSimple.mTag.mTextureFileName);
                ImageConversion.LoadImage(WindowEditTagChoixSimple.mTag.mTextureForLabel, data);
                // The sprite covers the whole texture with a centred pivot. It is rebuilt after
                // every load because LoadImage can change the texture's size.
                WindowEditTagChoixSimple.mImage.GetComponent<Image>().sprite = Sprite.Create(WindowEditTagChoixSimple.mTag.mTextureForLabel, new Rect(0.0f, 0.0f, (float) WindowEditTagChoixSimple.mTag.mTextureForLabel.width, (float) WindowEditTagChoixSimple.mTag.mTextureForLabel.height), new Vector2(0.5f, 0.5f));
                WindowEditTagChoixSimple.mImage.SetActive(true);
                // The form is copied into the tag before RebuildTagUI, so the timeline marker is
                // redrawn from every field on screen, not just the new image. The copy is made only
                // when every field passes the check.
                if (WindowEditTagChoixSimple.CheckCoherence(false))
                  WindowEditTagChoixSimple.UpdateTagFromUI();
                WindowEditTagChoixSimple.mTag.RebuildTagUI();
              }
              catch (Exception ex)
              {
                Debug.LogError((object) ex.ToString());
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, (Action<DialogBox.eResponse, object[]>) null, new object[1]
                {
                  (object) (Localisation.GetString("Dialog_ERROR_023", false) + "\nDaldeVio.WindowEditTagChoixSimple.Init")
                });
              }
              break;
            case DialogBox.eResponse.CANCEL:
              break;
          }
        }), (object[]) null);
      }));
      // Done saves only when CheckCoherence passes. On failure the window stays open with the bad
      // fields coloured. The order is tag fields, then the tag's own UI, then the whole tags line,
      // so the timeline reads the updated values.
      WindowEditTagChoixSimple.mRoot.transform.Find("Window/VerticalLayout/Part3/HorizontalLayout/Button_Done").GetComponent<Button>().onClick.AddListener(new UnityAction(() =>
      {
        if (WindowEditTagChoixSimple.CheckCoherence(true))
        {
          WindowEditTagChoixSimple.UpdateTagFromUI();
          WindowEditTagChoixSimple.mTag.RebuildTagUI();
          WindowEditTagChoixSimple.mTag.UpdateUI();
          MainLogicEditeur.mTimeLine.tagsLine.UpdateDisplay();
          WindowEditTagChoixSimple.Close((Action) null);
        }
      }));
      WindowEditTagChoixSimple.mRoot.transform.Find("Window/VerticalLayout/Part3/HorizontalLayout/Button_Cancel").GetComponent<Button>().onClick.AddListener(new UnityAction(() => WindowEditTagChoixSimple.Close((Action) null)));
    }

    /// <summary>
    /// Validates the form and returns false if any rule fails. Each field is reset to the neutral
    /// state before it is tested, so an earlier error colour does not stick once the value is
    /// fixed. With colorize false nothing is recoloured, except the image path and toggle at the
    /// end.
    /// </summary>
    public static bool CheckCoherence(bool colorize)
    {
      bool flag = true;
      if (colorize)
        WindowEditTagChoixSimple.SetAsUnknow(WindowEditTagChoixSimple.mInputField_Label);
      if (WindowEditTagChoixSimple.mInputField_Label.GetComponent<InputField>().text == string.Empty)
      {
        if (colorize)
          WindowEditTagChoixSimple.SetAsError(WindowEditTagChoixSimple.mInputField_Label);
        flag = false;
      }
      if (colorize)
        WindowEditTagChoixSimple.SetAsUnknow(WindowEditTagChoixSimple.mInputField_Start);
      if (!Tag.IsValidStringMS(WindowEditTagChoixSimple.mInputField_Start.GetComponent<InputField>().text))
      {
        if (colorize)
          WindowEditTagChoixSimple.SetAsError(WindowEditTagChoixSimple.mInputField_Start);
        flag = false;
      }
      if (colorize)
        WindowEditTagChoixSimple.SetAsUnknow(WindowEditTagChoixSimple.mInputField_End);
      if (!Tag.IsValidStringMS(WindowEditTagChoixSimple.mInputField_End.GetComponent<InputField>().text))
      {
        if (colorize)
          WindowEditTagChoixSimple.SetAsError(WindowEditTagChoixSimple.mInputField_End);
        flag = false;
      }
      // Start and end are compared only when both parse. This avoids converting an invalid string.
      // End equal to start is accepted, for example 00:05 to 00:05.
      if (Tag.IsValidStringMS(WindowEditTagChoixSimple.mInputField_Start.GetComponent<InputField>().text) && Tag.IsValidStringMS(WindowEditTagChoixSimple.mInputField_End.GetComponent<InputField>().text))
      {
        float num1 = Tag.String2MS2(WindowEditTagChoixSimple.mInputField_Start.GetComponent<InputField>().text);
        float num2 = Tag.String2MS2(WindowEditTagChoixSimple.mInputField_End.GetComponent<InputField>().text);
        if ((double) num2 < (double) num1)
        {
          if (colorize)
            WindowEditTagChoixSimple.SetAsError(WindowEditTagChoixSimple.mInputField_End);
          flag = false;
        }
      }
      if (colorize)
        WindowEditTagChoixSimple.SetAsUnknow(WindowEditTagChoixSimple.mInputField_ActionOnAllCorrect);
      // An empty action field is allowed and means no action. Any non-empty text must pass
      // MarkerManager.IsValidTimeField.
      if (WindowEditTagChoixSimple.mInputField_ActionOnAllCorrect.GetComponent<InputField>().text != string.Empty && !MarkerManager.IsValidTimeField(WindowEditTagChoixSimple.mInputField_ActionOnAllCorrect.GetComponent<InputField>().text))
      {
        if (colorize)
          WindowEditTagChoixSimple.SetAsError(WindowEditTagChoixSimple.mInputField_ActionOnAllCorrect);
        flag = false;
      }
      if (colorize)
        WindowEditTagChoixSimple.SetAsUnknow(WindowEditTagChoixSimple.mInputField_ActionOnError);
      if (WindowEditTagChoixSimple.mInputField_ActionOnError.GetComponent<InputField>().text != string.Empty && !MarkerManager.IsValidTimeField(WindowEditTagChoixSimple.mInputField_ActionOnError.GetComponent<InputField>().text))
      {
        if (colorize)
          WindowEditTagChoixSimple.SetAsError(WindowEditTagChoixSimple.mInputField_ActionOnError);
        flag = false;
      }
      // These two are always recoloured, whatever colorize says.
      WindowEditTagChoixSimple.SetAsUnknow(WindowEditTagChoixSimple.mInputField_Path);
      WindowEditTagChoixSimple.SetAsUnknow(WindowEditTagChoixSimple.mTogle_UseImage);
      // Use Image needs a loaded texture, not just a file name. A path typed or kept without a
      // successful load still fails here.
      if (WindowEditTagChoixSimple.mTogle_UseImage.GetComponent<Toggle>().isOn && (UnityEngine.Object) WindowEditTagChoixSimple.mTag.mTextureForLabel == (UnityEngine.Object) (Texture2D) null)
      {
        WindowEditTagChoixSimple.SetAsError(WindowEditTagChoixSimple.mInputField_Path);
        WindowEditTagChoixSimple.SetAsError(WindowEditTagChoixSimple.mTogle_UseImage);
        flag = false;
      }
      return flag;
    }

    public static void UnColorize()
    {
      WindowEditTagChoixSimple.SetAsUnknow(WindowEditTagChoixSimple.mInputField_Label);
      WindowEditTagChoixSimple.SetAsUnknow(WindowEditTagChoixSimple.mDropdown_Categorie);
      WindowEditTagChoixSimple.SetAsUnknow(WindowEditTagChoixSimple.mInputField_Start);
      WindowEditTagChoixSimple.SetAsUnknow(WindowEditTagChoixSimple.mInputField_End);
      WindowEditTagChoixSimple.SetAsUnknow(WindowEditTagChoixSimple.mInputField_Intro);
      WindowEditTagChoixSimple.SetAsUnknow(WindowEditTagChoixSimple.mInputField_Statements);
      WindowEditTagChoixSimple.SetAsUnknow(WindowEditTagChoixSimple.mInputField_ActionOnAllCorrect);
      WindowEditTagChoixSimple.SetAsUnknow(WindowEditTagChoixSimple.mInputField_ActionOnError);
      WindowEditTagChoixSimple.SetAsUnknow(WindowEditTagChoixSimple.mTogle_PauseVideo);
    }

    public static void SetInputFieldColor(GameObject go, Color col)
    {
      ColorBlock colors = go.GetComponent<InputField>().colors;
      colors.normalColor = col;
      colors.pressedColor = col;
      go.GetComponent<InputField>().colors = colors;
    }

    public static void SetTogleColor(GameObject go, Color col)
    {
      ColorBlock colors = go.GetComponent<Toggle>().colors;
      colors.normalColor = col;
      colors.pressedColor = col;
      go.GetComponent<Toggle>().colors = colors;
    }

    /// <summary>
    /// A missing ColorizeUiByState only logs a warning, so validation still returns its result
    /// without any colouring.
    /// </summary>
    public static void SetAsUnknow(GameObject go)
    {
      ColorizeUiByState component = go.GetComponent<ColorizeUiByState>();
      if ((UnityEngine.Object) component != (UnityEngine.Object) null)
        component.SetState(ColorizeUiByState.eState.Unknow);
      else
        Debug.LogWarning((object) ("Object " + go.name + " have not ColorizeUiByState component !!!"));
    }

    public static void SetAsError(GameObject go)
    {
      ColorizeUiByState component = go.GetComponent<ColorizeUiByState>();
      if ((UnityEngine.Object) component != (UnityEngine.Object) null)
        component.SetState(ColorizeUiByState.eState.Error);
      else
        Debug.LogWarning((object) ("Object " + go.name + " have not ColorizeUiByState component !!!"));
    }

    public static void Reset()
    {
    }

    /// <summary>
    /// Copies every form field into mTag, overwriting its previous values.
    /// mVideoLoopDuringTagLifetime is always reset to false for this kind of tag. The times are
    /// converted with String2MS2 without checking them again, so callers must make sure
    /// CheckCoherence has passed first.
    /// </summary>
    public static void UpdateTagFromUI()
    {
      WindowEditTagChoixSimple.mTag.mLabel = WindowEditTagChoixSimple.mInputField_Label.GetComponent<InputField>().text;
      // This reads the text of the selected dropdown option. It throws if the dropdown has no
      // options, so UpdateFromTag must have filled it first.
      WindowEditTagChoixSimple.mTag.mCategorie = WindowEditTagChoixSimple.mDropdown_Categorie.GetComponent<Dropdown>().options[WindowEditTagChoixSimple.mDropdown_Categorie.GetComponent<Dropdown>().value].text;
      WindowEditTagChoixSimple.mTag.mPauseVideo = WindowEditTagChoixSimple.mTogle_PauseVideo.GetComponent<Toggle>().isOn;
      WindowEditTagChoixSimple.mTag.mAutoLaunchContent = WindowEditTagChoixSimple.mTogle_AutoLaunchContent.GetComponent<Toggle>().isOn;
      WindowEditTagChoixSimple.mTag.mNeverDie = WindowEditTagChoixSimple.mTogle_NeverDie.GetComponent<Toggle>().isOn;
      WindowEditTagChoixSimple.mTag.mInfiniteWakeUp = WindowEditTagChoixSimple.mTogle_InfiniteWakeUp.GetComponent<Toggle>().isOn;
      WindowEditTagChoixSimple.mTag.mVideoLoopDuringTagLifetime = false;
      WindowEditTagChoixSimple.mTag.mIntro = WindowEditTagChoixSimple.mInputField_Intro.GetComponent<InputField>().text;
      WindowEditTagChoixSimple.mTag.mStatements = WindowEditTagChoixSimple.mInputField_Statements.GetComponent<InputField>().text;
      WindowEditTagChoixSimple.mTag.mStartMs = Tag.String2MS2(WindowEditTagChoixSimple.mInputField_Start.GetComponent<InputField>().text);
      WindowEditTagChoixSimple.mTag.mEndMs = Tag.String2MS2(WindowEditTagChoixSimple.mInputField_End.GetComponent<InputField>().text);
      WindowEditTagChoixSimple.mTag.mActionOnAllCorrect = WindowEditTagChoixSimple.mInputField_ActionOnAllCorrect.GetComponent<InputField>().text;
      WindowEditTagChoixSimple.mTag.mActionOnError = WindowEditTagChoixSimple.mInputField_ActionOnError.GetComponent<InputField>().text;
      WindowEditTagChoixSimple.mTag.mUseTextureinsteadLabel = WindowEditTagChoixSimple.mTogle_UseImage.GetComponent<Toggle>().isOn;
    }

    /// <summary>
    /// Loads mTag into the form. mTag must be set before this is called.
    /// </summary>
    public static void UpdateFromTag()
    {
      WindowEditTagChoixSimple.mInputField_Label.GetComponent<InputField>().text = WindowEditTagChoixSimple.mTag.mLabel;
      // The options are rebuilt from CategoriesManager each time, so categories added since the
      // last opening appear in the list.
      WindowEditTagChoixSimple.mDropdown_Categorie.GetComponent<Dropdown>().ClearOptions();
      List<Dropdown.OptionData> dropDownList = CategoriesManager.BuildCategoriesDropDownList();
      // The index is looked up in the freshly built list, before it is handed to the dropdown.
      int dropDownList1 = CategoriesManager.FindIndexInCategoriesDropDownList(dropDownList, WindowEditTagChoixSimple.mTag.mCategorie);
      WindowEditTagChoixSimple.mDropdown_Categorie.GetComponent<Dropdown>().AddOptions(dropDownList);
      // A category that is not found (index below 0) falls back to the first option. Saving will
      // then write that option's text into the tag.
      WindowEditTagChoixSimple.mDropdown_Categorie.GetComponent<Dropdown>().value = dropDownList1 >= 0 ? dropDownList1 : 0;
      WindowEditTagChoixSimple.mTogle_PauseVideo.GetComponent<Toggle>().isOn = WindowEditTagChoixSimple.mTag.mPauseVideo;
      WindowEditTagChoixSimple.mTogle_AutoLaunchContent.GetComponent<Toggle>().isOn = WindowEditTagChoixSimple.mTag.mAutoLaunchContent;
      WindowEditTagChoixSimple.mTogle_NeverDie.GetComponent<Toggle>().isOn = WindowEditTagChoixSimple.mTag.mNeverDie;
      WindowEditTagChoixSimple.mTogle_InfiniteWakeUp.GetComponent<Toggle>().isOn = WindowEditTagChoixSimple.mTag.mInfiniteWakeUp;
      WindowEditTagChoixSimple.mInputField_Intro.GetComponent<InputField>().text = WindowEditTagChoixSimple.mTag.mIntro;
      WindowEditTagChoixSimple.mInputField_Statements.GetComponent<InputField>().text = WindowEditTagChoixSimple.mTag.mStatements;
      // Times are shown with MS2String(..., true). This text must be readable again by
      // IsValidStringMS and String2MS2, or reopening and saving would fail validation.
      WindowEditTagChoixSimple.mInputField_Start.GetComponent<InputField>().text = Tag.MS2String(WindowEditTagChoixSimple.mTag.mStartMs, true);
      WindowEditTagChoixSimple.mInputField_End.GetComponent<InputField>().text = Tag.MS2String(WindowEditTagChoixSimple.mTag.mEndMs, true);
      WindowEditTagChoixSimple.mInputField_ActionOnAllCorrect.GetComponent<InputField>().text = WindowEditTagChoixSimple.mTag.mActionOnAllCorrect;
      WindowEditTagChoixSimple.mInputField_ActionOnError.GetComponent<InputField>().text = WindowEditTagChoixSimple.mTag.mActionOnError;
      WindowEditTagChoixSimple.mTogle_UseImage.GetComponent<Toggle>().isOn = WindowEditTagChoixSimple.mTag.mUseTextureinsteadLabel;
      WindowEditTagChoixSimple.mInputField_Path.GetComponent<InputField>().text = WindowEditTagChoixSimple.mTag.mTextureFileName;
      // The preview is shown only when the tag already holds a texture. A file name alone does not
      // load anything here.
      if ((UnityEngine.Object) WindowEditTagChoixSimple.mTag.mTextureForLabel != (UnityEngine.Object) (Texture2D) null)
      {
        WindowEditTagChoixSimple.mImage.SetActive(true);
        WindowEditTagChoixSimple.mImage.GetComponent<Image>().sprite = Sprite.Create(WindowEditTagChoixSimple.mTag.mTextureForLabel, new Rect(0.0f, 0.0f, (float) WindowEditTagChoixSimple.mTag.mTextureForLabel.width, (float) WindowEditTagChoixSimple.mTag.mTextureForLabel.height), new Vector2(0.5f, 0.5f));
      }
      else
        WindowEditTagChoixSimple.mImage.SetActive(false);
    }

    /// <summary>
    /// Calling any entry point first initialises the window lazily.
    /// </summary>
    public static bool IsOpen()
    {
      if ((UnityEngine.Object) WindowEditTagChoixSimple.mRoot == (UnityEngine.Object) null)
        WindowEditTagChoixSimple.Init();
      return WindowEditTagChoixSimple.mBase.IsOpen();
    }

    /// <summary>
    /// Opening binds the window to this tag. Later edits, including image selection, write directly
    /// into it. The check runs right away, so invalid stored values are highlighted as soon as the
    /// window appears.
    /// </summary>
    public static void Open(Tag tag, Action cb = null)
    {
      if ((UnityEngine.Object) WindowEditTagChoixSimple.mRoot == (UnityEngine.Object) null)
        WindowEditTagChoixSimple.Init();
      WindowEditTagChoixSimple.mTag = tag;
      WindowEditTagChoixSimple.UnColorize();
      WindowEditTagChoixSimple.UpdateFromTag();
      WindowEditTagChoixSimple.CheckCoherence(true);
      WindowEditTagChoixSimple.mBase.Open((Action) (() => {}), 0.3f);
    }

    public static void Close(Action cb = null)
    {
      if ((UnityEngine.Object) WindowEditTagChoixSimple.mRoot == (UnityEngine.Object) null)
        WindowEditTagChoixSimple.Init();
      WindowEditTagChoixSimple.mBase.Close(cb, 0.3f);
    }

    public static void Show(bool show)
    {
      if ((UnityEngine.Object) WindowEditTagChoixSimple.mRoot == (UnityEngine.Object) null)
        WindowEditTagChoixSimple.Init();
      WindowEditTagChoixSimple.mBase.Show(show);
    }
  }
}
