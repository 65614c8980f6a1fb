/*
 * Drives one row of a content list. Init finds the row's child widgets by fixed hierarchy paths,
 * wires the thumbnail and delete buttons to raise events carrying the current content, and resets
 * every widget to a blank state. SetContentDesc attaches a content description and fills the title
 * and debug line; UpdateDisplay then selects a language if none is set and maps the selected
 * localized content's state to the message, colours, button visibility, progress and flag buttons.
 * UpdateThumb fits the thumbnail inside the image area, and Update reruns it after a screen resize
 * or when mNeedUpdateThumb is set. The other methods read the widget fields that Init fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ContentSystem;
using AldaRix;

public class ItemMenu : MonoBehaviour
{
    /// <summary>
    /// Widget references are filled by Init through transform.Find; they are hidden from the
    /// inspector but stay public.
    /// </summary>
    [HideInInspector]public GameObject mFlags;
    [HideInInspector]public GameObject mImageBack;
    [HideInInspector]public Text mTextTitre;
    [HideInInspector]public Text mTextDebugLine;

    [HideInInspector]public GameObject mInfo;
    [HideInInspector]public Image mImageProgress;
    [HideInInspector]public Text mImageProgressValue;
    [HideInInspector]public Text mTextInfo;
    [HideInInspector]public Text mTextDebug;
    [HideInInspector]public GameObject mButtonDelete;
	[HideInInspector]public GameObject mBackgroundToColorize;
    [HideInInspector]public CanvasGroup mGroupAlpha;
    
    [HideInInspector]public Text mTextDuree;
    [HideInInspector]public Text mTextDate;
	[HideInInspector]public GameObject mPlay;
    [HideInInspector]public GameObject mInfos;
    [HideInInspector]public GameObject mIconUpdate;

    /// <summary>
    /// Content shown by this row; null until SetContentDesc is called.
    /// </summary>
    private ContentDesc mContentDesc;
    /// <summary>
    /// Screen size at the last thumbnail fit, compared each frame in Update to detect a resize.
    /// </summary>
    private Vector2 mScreenSize;
    private bool mScrennSizeChanging;
    private float mScrennSizeChangingElapsedTime;
    /// <summary>
    /// Set from outside to ask for one thumbnail refit on the next Update; Update clears it
    /// afterwards.
    /// </summary>
    public bool mNeedUpdateThumb;

    private void Start()
    {
    }

    public void Init()
    {
        // Records the current size so the first Update does not treat startup as a resize.
        mScreenSize = new Vector2(Screen.width, Screen.height);
        mGroupAlpha = transform.Find("HorizontalLayout").GetComponent<CanvasGroup>();

	    mBackgroundToColorize = transform.Find("HorizontalLayout/Left_Media").gameObject;
	    

        mFlags = transform.Find("HorizontalLayout/Left_Media/HorizontalLayout/Right_Infos/Flags").gameObject;
        mImageBack = transform.Find("HorizontalLayout/Left_Media/HorizontalLayout/Left_Image/ImageVideo/Image").gameObject;
	    mPlay = transform.Find("HorizontalLayout/Left_Media/HorizontalLayout/Left_Image/ImageVideo/Image/Play").gameObject;

	    
        mTextTitre = transform.Find("HorizontalLayout/Left_Media/HorizontalLayout/Right_Infos/Titre").GetComponent<Text>();
        mTextDebugLine = transform.Find("HorizontalLayout/Left_Media/HorizontalLayout/Right_Infos/DebugTitre").GetComponent<Text>();

	    mInfo = transform.Find("HorizontalLayout/Left_Media/HorizontalLayout/Left_Image/Info").gameObject;
	    mTextInfo = transform.Find("HorizontalLayout/Left_Media/HorizontalLayout/Left_Image/Info/TextMask/Text").GetComponent<Text>();

        mImageProgress = transform.Find("HorizontalLayout/Left_Media/HorizontalLayout/Right_Infos/ProgressBar/Bar/Foreground").GetComponent<Image>();
        mImageProgressValue = transform.Find("HorizontalLayout/Left_Media/HorizontalLayout/Right_Infos/ProgressBar/Text").GetComponent<Text>();

        mTextDebug = transform.Find("HorizontalLayout/Debug/TextMask/Text").GetComponent<Text>();
	    mButtonDelete = transform.Find("HorizontalLayout/Right_Trash/ButtonDelete").gameObject;
        mTextDuree = transform.Find("HorizontalLayout/Left_Media/HorizontalLayout/Right_Infos/Infos/Duree_Value").GetComponent<Text>();
        mTextDate = transform.Find("HorizontalLayout/Left_Media/HorizontalLayout/Right_Infos/Infos/Date_Value").GetComponent<Text>();
        mInfos = transform.Find("HorizontalLayout/Left_Media/HorizontalLayout/Right_Infos/Infos").gameObject;

        // Icone_Update
        mIconUpdate = transform.Find("HorizontalLayout/Left_Media/HorizontalLayout/IconUpdate").gameObject;



        
        
        // The lambdas read mContentDesc when clicked, not when added, so listeners added once here
        // follow later SetContentDesc calls; a click before any content is set passes null.
        mImageBack.GetComponent<Button>().onClick.AddListener(() => { EventsManagerLecteur.OnUserClicItemInMenuPrincipal(mContentDesc); });
		mButtonDelete.GetComponent<Button>().onClick.AddListener(() => { EventsManagerLecteur.OnUserClicDeleteItemInMenuPrincipal(mContentDesc); });
        
	    
	    // An empty message hides the Info panel, and a progress of 0 empties the bar and shows
	    // "0%".
	    SetInfoMessage("");
        mTextTitre.text = "";
	    mBackgroundToColorize.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        mImageBack.GetComponent<Image>().sprite = null;
        SetDownloadProgress(0);
        mImageProgressValue.text = "0%";
        mTextDate.text = "0";
        mTextDuree.text = "0";
	    mPlay.SetActive(false);
        mIconUpdate.SetActive(false);
    }

	private void Update()
	{
        if (mScreenSize.x!=Screen.width || mScreenSize.y != Screen.height)     // Refresh quand screen a changé
        {
            UpdateThumb();
            mScreenSize = new Vector2(Screen.width, Screen.height);
        }

        // The flag is consumed after a single refit.
        if(mNeedUpdateThumb)
        {
            UpdateThumb();
            mNeedUpdateThumb = false;
        }
    }

    void OnDestroy()
    {
        if (mContentDesc != null)
        {
            // Removes the dynamic-object group whose name is "ThumbOf_" followed by this content's
            // code.
            DynamicObjectsGroupsManager.DestroyGroup("ThumbOf_" + mContentDesc.code);
        }
    }

    public void UpdateThumb()
    {
        // There is nothing to fit without content and a selected language.
        if (mContentDesc == null) return;
        if (mContentDesc.mSelectedLocalizedContent == null) return;


        if(mContentDesc.mThumbSprite.texture == null)
        {
            Debug.LogWarning("la sprite tex est NULL: " + mContentDesc.code);
            return;
        }
        Texture2D texInit = mContentDesc.mThumbSprite.texture;
        // Offsets are zeroed first so GetSizeRect measures the area given by the anchors alone,
        // not the size left by a previous fit.
        mImageBack.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        mImageBack.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        Vector2 imageSize = UITools.GetSizeRect(mImageBack);                // Taille du gameobject (imageBack)
        Vector2 textureSize = new Vector2(texInit.width,texInit.height);    // Taille de la texture
        float imageRatio = imageSize.x / imageSize.y;                       // ratio du gamobject
        float textureRatio = (float)texInit.width / (float)texInit.height;  // Ratio de la texture
            
        // temp
        Vector2 tempMin = mImageBack.GetComponent<RectTransform>().offsetMin;
        Vector2 tempMax = mImageBack.GetComponent<RectTransform>().offsetMax;
        // Both branches enlarge the image so it covers the area and overflows on one axis. With an
        // area of 200x100 (ratio 2) and a texture of 400x100 (ratio 4), the width becomes
        // 4*100=400, dif=100, and the offsets -100/+100 widen it by 100 on each side. With a
        // 100x100 texture (ratio 1), the height becomes 200, dif=-50, and tempMin.y=-50 and
        // tempMax.y=50 extend it by 50 at the top and bottom.
        if(imageRatio < textureRatio)   // si l'image du gameobjet et plus large que l'image de la texture
        {
            Vector2 imageSizeCalcul = new Vector2(textureRatio * imageSize.y, imageSize.y);
            float dif = (imageSizeCalcul.x - imageSize.x) / 2;
            tempMin.x = -dif;
            tempMin.y = 0;
            tempMax.x = dif;
            tempMax.y = 0;
        }
        else                            // si l'image du gameobjet et plus haute que l'image de la texture
        {
            Vector2 imageSizeCalcul = new Vector2(imageSize.x,imageSize.x / textureRatio);
            float dif = (imageSize.y - imageSizeCalcul.y) / 2;
            tempMin.x = 0;
            tempMin.y = dif;
            tempMax.x = 0;
            tempMax.y = -dif;
        }

        // set des nouvelles valeurs
        mImageBack.GetComponent<RectTransform>().offsetMin = tempMin;
        mImageBack.GetComponent<RectTransform>().offsetMax = tempMax;
        // The sprite is assigned only after the offsets are set, in the same call.
        mImageBack.GetComponent<Image>().sprite = mContentDesc.mThumbSprite;


    }

    public void UpdateDisplay( )
    {
        // mPlay is null until Init has run, so nothing is updated before then.
        if (mPlay == null) return;
        mPlay.SetActive(false);
        // Placeholder text that stays visible when the method returns early for null content.
        SetInfoMessage("...##");
        
        if (mContentDesc == null)
            return;

        if (mContentDesc.mSelectedLocalizedContent == null)
        {
            // When no language is selected, the best one is chosen; if that still leaves none, an
            // error is logged and the row is left as it is.
            SystemLanguage bestLang = mContentDesc.GetBestLanguage();
            mContentDesc.SetLanguage(bestLang);
        }

        if (mContentDesc.mSelectedLocalizedContent == null)
        {
            Debug.LogError("Aucun langue n'est selectionné, ce n'est pas normal");
            return;
        }

        // The delete panel (the button's parent) and the Infos block appear only for External
        // content; the button itself is hidden next and shown again per state.
        mButtonDelete.transform.parent.gameObject.SetActive(mContentDesc.mSelectedLocalizedContent.mFromType == eContentFromType.External);
        mInfos.SetActive(mContentDesc.mSelectedLocalizedContent.mFromType == eContentFromType.External);

        // The progress is used as a fraction: 0.5 fills half the bar and shows "50%".
        float progress = mContentDesc.mSelectedLocalizedContent.ComputeDownloadProgression();
        SetDownloadProgress(progress);

        UpdateTitre();
        UpdateDebugLine();

        mButtonDelete.SetActive(false);

        // A fallback message with the raw state name, kept only for states the switch below does
        // not list.
        SetInfoMessage("??? " + mContentDesc.mSelectedLocalizedContent.mState.ToString());

        // Colours are applied before the message so both reflect the same state.
        UpdateInfoColor();
        // Message keys are "Player_MediaState_" plus the enum name, for example
        // "Player_MediaState_Error". Delete is shown for Error, DownloadPaused and Ready, and Play
        // only for Ready; Ready sets an empty message, which hides the Info panel.
        switch (mContentDesc.mSelectedLocalizedContent.mState)
        {
            case LocalizedContentDesc.eState.Error:
                SetInfoMessage(Localisation.GetString("Player_MediaState_" + mContentDesc.mSelectedLocalizedContent.mState), new Color32(253, 85, 85, 255));
                mButtonDelete.SetActive(true);
                break;

            case LocalizedContentDesc.eState.Downloading:
                SetInfoMessage(Localisation.GetString("Player_MediaState_" + mContentDesc.mSelectedLocalizedContent.mState), new Color32(255, 168, 0, 255));
                break;

            case LocalizedContentDesc.eState.DownloadPaused:
                SetInfoMessage(Localisation.GetString("Player_MediaState_" + mContentDesc.mSelectedLocalizedContent.mState), new Color32(255, 168, 0, 255));
                mButtonDelete.SetActive(true);
                break;

            case LocalizedContentDesc.eState.CanBeDonwloaded:
                SetInfoMessage(Localisation.GetString("Player_MediaState_" + mContentDesc.mSelectedLocalizedContent.mState), new Color32(40, 78, 176, 255));
                break;

            case LocalizedContentDesc.eState.Nothing:
                SetInfoMessage(Localisation.GetString("Player_MediaState_" + mContentDesc.mSelectedLocalizedContent.mState), new Color32(20, 200, 200, 255));
                break;

            case LocalizedContentDesc.eState.Corrupted:
                SetInfoMessage(Localisation.GetString("Player_MediaState_" + mContentDesc.mSelectedLocalizedContent.mState), new Color32(253, 85, 85, 255));
                break;

            case LocalizedContentDesc.eState.Ready:
                SetInfoMessage("",new Color32(2, 161, 13, 255));
                mButtonDelete.SetActive(true);
	            mPlay.SetActive(true);
                break;
        }

        // During Downloading the flags are left as they are instead of being destroyed and
        // recreated on each refresh.
        if (mContentDesc.mSelectedLocalizedContent.mState != LocalizedContentDesc.eState.Downloading)
            UpdateFlags();

        // The debug line's visibility follows the global MainLogicLecteur.mShowDebug switch.
        mTextDebugLine.gameObject.SetActive(MainLogicLecteur.mShowDebug);
        
    }

    public void UpdateFlags()
    {
        if (mContentDesc == null)
            return;

        if (mContentDesc.mSelectedLocalizedContent == null)
            return;


        // DestroyImmediate is needed here, because childCount must drop on every pass; a deferred
        // Destroy would leave the child in place and the loop would never end.
        while (mFlags.transform.childCount > 0)
        {
            UnityEngine.Object.DestroyImmediate(mFlags.transform.GetChild(0).gameObject);
        }

        // One flag button is built for each localized content, in the dictionary's enumeration
        // order.
        foreach (KeyValuePair<SystemLanguage, LocalizedContentDesc> pair in mContentDesc.mLocalizedContents)
        {
            string lang = pair.Key + "";
            LocalizedContentDesc lcd = pair.Value;
            GameObject item = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/ItemFlag"));
            item.name = "ItemFlag_" + lang;
            item.transform.SetParent(mFlags.transform);
            UITools.ResetScale(item);
            // The selection marker is shown only on the flag whose LocalizedContentDesc is the
            // selected instance (reference equality).
            item.transform.Find("Selection").gameObject.SetActive(mContentDesc.mSelectedLocalizedContent == lcd);
            // The sprite is named after the language enum value; if it is missing, the "UNKNOW"
            // sprite is used instead.
            Sprite spr = Resources.Load<Sprite>("Textures/NewUI/Flags/" + lcd.mSystemLanguage);
			if (spr == null) spr = Resources.Load<Sprite>("Textures/NewUI/Flags/UNKNOW");
			item.GetComponent<Image>().sprite = spr;
            // The foreach variable lcd is fresh in each iteration, so each button raises the event
            // for its own language.
            item.GetComponent<Button>().onClick.AddListener(() => { EventsManagerLecteur.OnUserSelectLanguageOnMenu(lcd); });
        }
    }

    /// <summary>
    /// Only the title and debug line are refreshed here; UpdateTitre dereferences mContentDesc, so
    /// c must not be null, and UpdateDisplay must be called separately for state visuals.
    /// </summary>
    public void SetContentDesc(ContentDesc c)
    {
        mContentDesc = c;
        UpdateTitre();
        UpdateDebugLine();
    }

    public void UpdateTitre()
    {
	    mIconUpdate.SetActive(false);
        mTextTitre.text = mContentDesc.mSelectedLocalizedContent != null ? mContentDesc.mSelectedLocalizedContent.libelle : "";
        
        // Date XML
        mTextDate.text = mContentDesc.date;
        if (mContentDesc.mSelectedLocalizedContent != null)
        {
            if (mContentDesc.mSelectedLocalizedContent.mState == LocalizedContentDesc.eState.Ready)
            {
                string tDate = mContentDesc.mSelectedLocalizedContent.dateOfLocalContent;
                if (mContentDesc.date != tDate)
                {
                    mTextDate.text = tDate;
                    if (mContentDesc.mSelectedLocalizedContent.mFromType == eContentFromType.External)
					    mIconUpdate.SetActive(true);
                }
            }
        }
    }
    public void UpdateDebugLine()
    {
        // Produces text such as "X12-French-Ready", or "X12-NoLang" when no language is selected.
        mTextDebugLine.text = mContentDesc.code + "-" + (mContentDesc.mSelectedLocalizedContent != null ? "" + mContentDesc.mSelectedLocalizedContent.mSystemLanguage + "-" + mContentDesc.mSelectedLocalizedContent.mState : "NoLang");
    }

    public void SetInfoMessage(string str)
    {
        // A grey default colour for neutral messages.
        SetInfoMessage(str, new Color32(180, 180, 180, 255));
    }

    /// <summary>
    /// Callers pass Color32 values, which convert implicitly to Color.
    /// </summary>
    public void SetInfoMessage(string str, Color col)
    {
        // A null or empty message hides the panel; the text is still assigned.
        mInfo.SetActive(!string.IsNullOrEmpty(str));
        mTextInfo.text = str;
        mInfo.GetComponent<Image>().color = col;
    }

    // Color GameObj
    public void UpdateInfoColor()
    {
        // Alpha is reset to full each call, then lowered to 0.2 for Error, Nothing and Corrupted
        // to dim the row.
        mGroupAlpha.alpha = 1f;
        // A selected localized content is required here; UpdateDisplay checks for one before
        // calling.
        switch (mContentDesc.mSelectedLocalizedContent.mState)
        {
            case LocalizedContentDesc.eState.Error:
                mBackgroundToColorize.GetComponent<Image>().color = new Color32(152, 49, 49, 255);
                mGroupAlpha.alpha = 0.2f;
                break;

            case LocalizedContentDesc.eState.Downloading:
                mBackgroundToColorize.GetComponent<Image>().color = new Color32(244, 163, 41, 255);
                break;

            case LocalizedContentDesc.eState.DownloadPaused:
                mBackgroundToColorize.GetComponent<Image>().color = new Color32(244, 163, 41, 255);
                break;

            case LocalizedContentDesc.eState.CanBeDonwloaded:
                mBackgroundToColorize.GetComponent<Image>().color = new Color32(57, 107, 163, 255);
                break;

            case LocalizedContentDesc.eState.Nothing:
                mBackgroundToColorize.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
                mGroupAlpha.alpha = 0.2f;
                break;

            case LocalizedContentDesc.eState.Corrupted:
                mBackgroundToColorize.GetComponent<Image>().color = new Color32(152, 49, 49, 255);
                mGroupAlpha.alpha = 0.2f;
                break;

            case LocalizedContentDesc.eState.Ready:
                mBackgroundToColorize.GetComponent<Image>().color = new Color32(71, 134, 54, 255);
                break;
        }
    }
        

    public void SetDebugMessage(string str)
    {
        mTextDebug.text = str;
    }

    public void SetDownloadProgress(float val)
    {
        mImageProgress.fillAmount = val;
        // The fraction is scaled to a rounded percentage, for example 0.456 becomes "46%".
        mImageProgressValue.text = Mathf.RoundToInt(100f * val) + "%";
    }
}
