/*
 * Two option panels derive from ZoneOptions_base and read the selected clip from the shared static
 * ZoneOptions_base.mClipItem, casting it to their item type on every Update. On its first Update,
 * each panel finds its child UI objects by hierarchy path, fills them from the item and sets
 * initDone. Until initDone is set, UpdateLocalisationsInUI and UpdateDatas return at once, so
 * Update calls them only after Init. The audio panel shows a thumbnail, name, file size and
 * duration. The button panel connects dropdowns, a text field and colour picker buttons so each
 * user change is written into the button's textZone.
 */
using DaldeVio.nsVideoLine;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Panel for an audio clip showing its thumbnail, name, size and duration; the cast in Update
/// expects the selection to be an AudioItem.
/// </summary>
public class ZoneOptions_ClipAudio : ZoneOptions_base
{
    public ZoneOptions_ClipAudio()
    {
    }
	GameObject Vignette = null;
    GameObject Label_Nom = null;
    GameObject Label_Nom_Value = null;

    GameObject Label_Poid = null;
    GameObject Label_Poid_Value = null;
    GameObject Label_Duree = null;
    GameObject Label_Duree_Value = null;


	/// <summary>
	/// Set at the end of Init; it stops Update from running Init again and gates the two public
	/// refresh methods.
	/// </summary>
	bool initDone = false;

	/// <summary>
	/// Reassigned from the shared selection on every frame, but the labels are only filled once,
	/// from the item current at the first Update.
	/// </summary>
	DaldeVio.nsVideoLine.AudioItem mAudioItem = null;

    void Start()
	{
	}

    /// <summary>
    /// Requires mAudioItem to be set, which Update does just before calling this; the Find paths
    /// must match the panel's child hierarchy.
    /// </summary>
    void Init()
    {
		Vignette = this.transform.Find("Image/Img").gameObject;

        Label_Nom = this.transform.Find("line_NomImage/TextLabel").gameObject;
        Label_Nom_Value = this.transform.Find("line_NomImage/TextValue").gameObject;

        Label_Poid = this.transform.Find("line_PoidImage/TextLabel").gameObject;
        Label_Poid_Value = this.transform.Find("line_PoidImage/TextValue").gameObject;

        Label_Duree = this.transform.Find("line_Duree/TextLabel").gameObject;
        Label_Duree_Value = this.transform.Find("line_Duree/TextValue").gameObject;



        Vignette.GetComponent<Image>().sprite = mAudioItem.item.GetVigneteSprite();
        Vignette.GetComponent<Image>().preserveAspect = true;

        Label_Nom_Value.GetComponent<Text>().text = mAudioItem.item.name;

        // Size is derived in binary units from the byte count; for example, 524288 bytes gives
        // 0.50 Mo and 512.00 Ko, displayed as "0.50 Mo  (512.00 Ko)".
        float pFileSizeKo = (float)(mAudioItem.item.fileSize) / (float)(1024f);
        float pFileSizeMo = (float)(mAudioItem.item.fileSize) / (float)(1024f * 1024f);
        float pFileSizeGo = (float)(mAudioItem.item.fileSize) / (float)(1024f * 1024f * 1024f);
        string pFileSizeText = string.Format("{0:0.00}", pFileSizeMo) + " Mo";
        // At or below 1 Mo the Ko figure is appended, and at 1024 Mo or more the Go figure; sizes
        // in between show Mo alone.
        if (pFileSizeMo <= 1f)
            pFileSizeText = pFileSizeText + "  (" + string.Format("{0:0.00}", pFileSizeKo) + " Ko)";
        if (pFileSizeMo >= 1024f)
            pFileSizeText = pFileSizeText + "  (" + string.Format("{0:0.00}", pFileSizeGo) + " Go)";
        Label_Poid_Value.GetComponent<Text>().text = pFileSizeText;


        // Duration comes from videoDurationMs; for example, 90000 ms gives 90.00 Sec and 1.50 Min,
        // displayed as "90.00 Sec  (1.50 Min)" because it reaches 60 seconds.
        float pDuree = (float)(mAudioItem.item.videoDurationMs) / (float)(1000f);
        float pDureeMin = (float)(mAudioItem.item.videoDurationMs) / (float)(60000f);
        // pFileSizeText is reused here as the duration string.
        pFileSizeText = string.Format("{0:0.00}", pDuree) + " Sec";
        if (pDuree >= 60f)
            pFileSizeText = pFileSizeText + "  (" + string.Format("{0:0.00}", pDureeMin) + " Min)";
        Label_Duree_Value.GetComponent<Text>().text = pFileSizeText;

        initDone = true;

    }




    // Update is called once per frame
    void Update()
	{
        // Repeated each frame so the field follows the current shared selection; the explicit cast
        // needs the selection to be an AudioItem or null.
        mAudioItem = (DaldeVio.nsVideoLine.AudioItem)ZoneOptions_base.mClipItem;

        if (!initDone)
        {
			// Order matters: the two refresh calls return early unless initDone is true, so they
			// only do work once Init has finished.
			Init();
            UpdateLocalisationsInUI();
            UpdateDatas();
        }
    }

	public override void UpdateLocalisationsInUI()
	{
        if (!initDone)
            return;

		Dropdown lTmpDropDown = null;
        List<Dropdown.OptionData> lListeOptions = new List<Dropdown.OptionData>();


    }


    public void UpdateDatas()
    {
        if (ZoneOptions_base.mClipItem == null)
            return;

        if (!initDone)
            return;
    }
}



/// <summary>
/// Editor panel for a button clip; its text, font, size, style, text colour, frame colour and
/// background colour all live on mBoutonItem.textZone.
/// </summary>
public class ZoneOptions_ClipButton : ZoneOptions_base
{
    public ZoneOptions_ClipButton()
    {
    }
    GameObject Button_Color = null;
    GameObject Button_ColorBackground = null;
    GameObject Dropdown_Font = null;
    GameObject Dropdown_Size = null;
    GameObject Dropdown_Style = null;
    GameObject Button_TextColor = null;
    GameObject InputField_Text = null;


	bool initDone = false;


    /// <summary>
    /// Reassigned from the shared selection each frame; the listeners added in Init read this field
    /// when they fire, so they act on whichever button item is current at that moment.
    /// </summary>
    DaldeVio.nsVideoLine.ButtonItem mBoutonItem = null;


    void Start()
	{
	}

    /// <summary>
    /// Listeners are attached before the initial values are assigned, so code that sets a dropdown
    /// value or the input text here can raise those listeners and write the same values back into
    /// the textZone.
    /// </summary>
    void Init()
    {
        Button_Color = this.transform.Find("line_color/Button_Color").gameObject;
        Button_ColorBackground = this.transform.Find("line_color/Button_ColorBackground").gameObject;

        Dropdown_Font = this.transform.Find("Butons/Dropdown_Font").gameObject;
        Dropdown_Size = this.transform.Find("Butons/Dropdown_Size").gameObject;
        Dropdown_Style = this.transform.Find("Butons/Dropdown_Style").gameObject;
        Button_TextColor = this.transform.Find("Butons/Button_Color").gameObject;
        InputField_Text = this.transform.Find("InputField").gameObject;

        Dropdown lTmpDropDown = null;
        List<Dropdown.OptionData> lListeOptions = new List<Dropdown.OptionData>();


        #region Police
        lTmpDropDown = Dropdown_Font.GetComponent<Dropdown>();
        lTmpDropDown.ClearOptions();
        lListeOptions.Clear();

        // Options follow the order of MimeVex.Settings.AllFontsForTextZone, so a dropdown index
        // maps straight back to an entry in that list.
        foreach (string lFontName in MimeVex.Settings.AllFontsForTextZone)
            lListeOptions.Add(new Dropdown.OptionData(lFontName));

        lTmpDropDown.AddOptions(lListeOptions);


        // Loads the chosen font through the textZone and applies it to the preview Text inside the
        // input field; this listener calls no setter on the textZone.
        lTmpDropDown.onValueChanged.AddListener(delegate (int val)
        {
            string lFontName = Dropdown_Font.GetComponent<Dropdown>().options[val].text;
            Font lFont = mBoutonItem.textZone.LoadFontByName(lFontName);
            InputField_Text.transform.Find("Text").GetComponent<Text>().font = lFont;
        });

        string lTextFont = mBoutonItem.textZone.GetFontName();
        int lFontSelect = -1;
        int lTmpCpt = 0;
        // Linear search for the current font's index: if the name appears twice the last match
        // wins, and if it is absent index 0 is used.
        foreach (string lFontName in MimeVex.Settings.AllFontsForTextZone)
        {
            if (lFontName == lTextFont)
                lFontSelect = lTmpCpt;
            lTmpCpt++;
        }
        if (lFontSelect >= 0)
        { }
        else
        {
            lFontSelect = 0;
        }
        lTmpDropDown.value = lFontSelect;
        // The preview font is applied directly here, because assigning Dropdown.value raises
        // onValueChanged only when the index actually changes.
        string lFontName2 = Dropdown_Font.GetComponent<Dropdown>().options[lFontSelect].text;
        Font lFont2 = mBoutonItem.textZone.LoadFontByName(lFontName2);
        InputField_Text.transform.Find("Text").GetComponent<Text>().font = lFont2;
        #endregion
        #region FontSize

        lTmpDropDown = Dropdown_Size.GetComponent<Dropdown>();
        lTmpDropDown.ClearOptions();
        lListeOptions.Clear();
        // Sizes 8 to 49 inclusive, so the index equals size minus 8: index 0 is size 8 and index
        // 41 is size 49. UpdateDatas uses the same offset.
        for (int i = 8; i < 50; i++)
            lListeOptions.Add(new Dropdown.OptionData("" + i));
        lTmpDropDown.AddOptions(lListeOptions);

        lTmpDropDown.onValueChanged.AddListener(delegate (int val)
        {
            // Turns the index back into a point size (index 4 becomes size 12) and passes it
            // through ComputedHomFontSize before it is stored.
            float computedHomFontSize = mBoutonItem.textZone.ComputedHomFontSize(val + 8);
            mBoutonItem.textZone.SetHomFontSize(computedHomFontSize, true);
        });

        #endregion

        // Every edit in the field is pushed straight into the textZone's text.
        InputField_Text.GetComponent<InputField>().onValueChanged.AddListener(delegate (string val)
        {
            mBoutonItem.textZone.SetText(val, true);
        });
        // Assigned after the listener is attached, so this initial text can also pass through
        // SetText.
        InputField_Text.GetComponent<InputField>().text = mBoutonItem.textZone.GetText();


        // initDone is still false here, so this call returns at once; the style options are built
        // by the call Update makes after Init.
        this.UpdateLocalisationsInUI();


        #region TextStyle
        lTmpDropDown = Dropdown_Style.GetComponent<Dropdown>();

        lTmpDropDown.onValueChanged.AddListener(delegate (int val)
        {
            // The index is compared to eStyleTextInUI values, whose order matches the options
            // built in UpdateLocalisationsInUI; indices outside 0 to 2 do nothing.
            switch (val)
            {
                case (int)eStyleTextInUI.Normal:
                    mBoutonItem.textZone.SetFontStyle(FontStyle.Normal, true);
                    InputField_Text.transform.Find("Text").GetComponent<Text>().fontStyle = FontStyle.Normal;
                    break;
                case (int)eStyleTextInUI.Bold:
                    mBoutonItem.textZone.SetFontStyle(FontStyle.Bold, true);
                    InputField_Text.transform.Find("Text").GetComponent<Text>().fontStyle = FontStyle.Bold;
                    break;
                case (int)eStyleTextInUI.Italic:
                    mBoutonItem.textZone.SetFontStyle(FontStyle.Italic, true);
                    InputField_Text.transform.Find("Text").GetComponent<Text>().fontStyle = FontStyle.Italic;
                    break;
            }
        });
        // Sets only the preview style; the dropdown's own value is set later, in
        // UpdateLocalisationsInUI.
        InputField_Text.transform.Find("Text").GetComponent<Text>().fontStyle = mBoutonItem.textZone.GetFontStyle();
        #endregion
        #region TextBnColor
        //---------------------
        Button_TextColor.transform.Find("Image/Label").GetComponent<Text>().color = mBoutonItem.textZone.GetColorText();
        // Both delegates passed to OpenPicker2 tint the label preview and store the colour on the
        // textZone, so the text colour is updated whichever of them the picker calls.
        Button_TextColor.GetComponent<Button>().onClick.AddListener(delegate
        {
            MyColorPicker.vc3ColorPicker lPicker = ColorPickerManager.OpenPicker2(Button_TextColor, new Vector2(0f, 0f), mBoutonItem.textZone.GetColorText(), delegate (Color c)
            {
                Button_TextColor.transform.Find("Image/Label").GetComponent<Text>().color = c;
                mBoutonItem.textZone.SetColorText(c, true);
            },
            delegate (Color c)
            {
                Button_TextColor.transform.Find("Image/Label").GetComponent<Text>().color = c;
                mBoutonItem.textZone.SetColorText(c, true);
            }, null);

        });

        //---------------------
        Button_Color.transform.Find("Image/Label").GetComponent<Text>().color = mBoutonItem.textZone.GetImageButtonColorCadre();
        // Same picker pattern for the frame colour; the callbacks tint the Image child of
        // Button_Color.
        Button_Color.GetComponent<Button>().onClick.AddListener(delegate
        {
            MyColorPicker.vc3ColorPicker lPicker = ColorPickerManager.OpenPicker2(Button_Color, new Vector2(0f, 0f), mBoutonItem.textZone.GetImageButtonColorCadre(), delegate (Color c)
            {
                Button_Color.transform.Find("Image").GetComponent<Image>().color = c;
                mBoutonItem.textZone.SetImageButtonColorCadre(c, true);
            },
            delegate (Color c)
            {
                Button_Color.transform.Find("Image").GetComponent<Image>().color = c;
                mBoutonItem.textZone.SetImageButtonColorCadre(c, true);
            }, null);
        });
        //---------------------
        #endregion
        #region BtnBackgroundColor

        Button_ColorBackground.transform.Find("Image").GetComponent<Image>().color = mBoutonItem.textZone.GetImageButtonColorBackground();
        // Same pattern for the background colour, with the Image child tinted as a preview.
        Button_ColorBackground.GetComponent<Button>().onClick.AddListener(delegate
        {
            MyColorPicker.vc3ColorPicker lPicker = ColorPickerManager.OpenPicker2(Button_ColorBackground, new Vector2(0f, 0f), mBoutonItem.textZone.GetImageButtonColorBackground(), delegate (Color c)
            {
                Button_ColorBackground.transform.Find("Image").GetComponent<Image>().color = c;
                mBoutonItem.textZone.SetImageButtonColorBackground(c, true);
            },
            delegate (Color c)
            {
                Button_ColorBackground.transform.Find("Image").GetComponent<Image>().color = c;
                mBoutonItem.textZone.SetImageButtonColorBackground(c, true);
            }, null);
        });


        #endregion

        initDone = true;
	}

    // Update is called once per frame
    void Update()
	{
        // Must run before Init, which reads mBoutonItem to populate the controls.
        mBoutonItem = (DaldeVio.nsVideoLine.ButtonItem)ZoneOptions_base.mClipItem;

        if (!initDone)
        {
			Init();
            UpdateLocalisationsInUI();
            UpdateDatas();
        }
    }

	/// <summary>
	/// Rebuilds the style dropdown with localised labels, so it can run again when the language
	/// changes; keys are formed as in Editeur_ZoneOptions_TextStyle_Bold.
	/// </summary>
	public override void UpdateLocalisationsInUI()
	{
        if (!initDone)
            return;

		Dropdown lTmpDropDown = null;
        List<Dropdown.OptionData> lListeOptions = new List<Dropdown.OptionData>();



        #region TextStyle
        lTmpDropDown = Dropdown_Style.GetComponent<Dropdown>();
        lTmpDropDown.ClearOptions();
        lListeOptions.Clear();
        foreach (eStyleTextInUI eVal in Enum.GetValues(typeof(eStyleTextInUI)))
            lListeOptions.Add(new Dropdown.OptionData(Localisation.GetString("Editeur_ZoneOptions_TextStyle_" + eVal, false)));
        lTmpDropDown.AddOptions(lListeOptions);
        // Uses the stored FontStyle as the index; Normal, Bold and Italic are 0, 1 and 2 in both
        // Unity's FontStyle and eStyleTextInUI.
        lTmpDropDown.value = (int)mBoutonItem.textZone.GetFontStyle();
        #endregion
    }

    public void UpdateDatas()
    {
        if (ZoneOptions_base.mClipItem == null)
            return;

        if (!initDone)
            return;
        int lSize = mBoutonItem.textZone.GetComputedFontSize();

        // Reverses the offset of 8: a computed size of 20 selects index 12. If the index changes,
        // the size listener fires and writes that size back.
        Dropdown_Size.GetComponent<Dropdown>().value = lSize - 8;

    }
    public enum eAutoLaunchOptionInUI
    {
        Aucune,
        AutoLaunch,
        Pause,
        Loop,
    }

    public enum eInteractionsInUI
    {
        Aucune = 0,
        Saut = 1,
        Quizz = 2,
        Cible = 3
    }
    /// <summary>
    /// The order and values must match the first three members of Unity's FontStyle and the switch
    /// in Init.
    /// </summary>
    public enum eStyleTextInUI
    {
        Normal = 0,
        Bold = 1,
        Italic = 2
    }
}
