/*
 * Builds an editable title box: an InputField whose font size, text colour and background colour
 * are set from a row of child buttons, sitting on a UIResizable that supplies position, size and
 * borders. Font size is stored in homogeneous units and converted to pixels against the parent.
 * One colour picker is loaded lazily and shared by the text and background buttons, and two fields
 * record which of them currently owns it. Init must run before most getters and setters. Start
 * calls it, and SetText calls it early, so text can be set before Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using UnityEngine.UI.Extensions;

public class TitreEditable : MonoBehaviour
{
    // ================================ EVENTS

    [Serializable]
    public class FontSizeChangeEvent : UnityEvent<TitreEditable, float> { }
    [Serializable]
    public class OnColorChangeEvent : UnityEvent<TitreEditable, Color> { }
    [Serializable]
    public class PositionChangeEvent : UnityEvent<TitreEditable, Vector3> { }
    [Serializable]
    public class EndPositionChangeEvent : UnityEvent<TitreEditable, Vector2, Vector2> { }
    [Serializable]
    public class SizeChangeEvent : UnityEvent<TitreEditable, Vector2> { }
    [Serializable]
    public class EndSizeChangeEvent : UnityEvent<TitreEditable, Vector2, Vector2> { }
    [Serializable]
    public class TextChangeEvent : UnityEvent<TitreEditable, string> { }
    [Serializable]
    public class ResolutionChangeEvent : UnityEvent<TitreEditable> { }
    [Serializable]
    public class OnClicEvent : UnityEvent<TitreEditable> { }


    // ================================ VARIABLES

    // Private variables -------

    private GameObject                              mButtonFontUp;
    private GameObject                              mButtonFontDown;
    private GameObject                              mButtonColorText;
    private GameObject                              mButtonColorBackground;
    private GameObject                              mInputField;
    /// <summary>
    /// One picker instance serves both colour buttons. At most one of the next two fields points to
    /// it at a time, and that field marks which colour the picker edits and makes Update keep it
    /// pinned to that button.
    /// </summary>
    private GameObject                              mPicker;
    private GameObject                              mPikerTarget;
    private GameObject                              mPickerColorText;
    private GameObject                              mPickerColorBackground;
    private Text                                    mInputFieldText;
    private Text                                    mFontSizeText;
    /// <summary>
    /// Inset of the image button's Foreground inside its Cadre, in homogeneous units, applied by
    /// SetImageButtonCadreHeight.
    /// </summary>
    private float                                   mImageButtonCadreHeightHom = 0.01f;
    /// <summary>
    /// Parent size seen on the previous Update. It starts at zero, so the first Update with a
    /// non-empty parent raises OnResolutionChange.
    /// </summary>
    private Vector2                                 mUiDisplayScreen_UsedResolution = Vector2.zero;
    private GameObject                              mImageButton;

    // Public variables -------

    // Texte Editable
    // Autorizations
    public bool                                     autorizeEditMode = true;
    public bool                                     showImageButton = false;
    public bool                                     showButtonsInEditMode = true;
    public bool                                     showCadreInEditMode = true;
    public bool                                     inputFieldEditableInEditMode = true;    
    /// <summary>
    /// Homogeneous font size. The number shown to the user is this times 500, so 0.04 displays as
    /// 20.
    /// </summary>
    public float                                    mFontSizeHom;

    // Events
    public FontSizeChangeEvent                      OnFontSizeChange = new FontSizeChangeEvent();
    public OnColorChangeEvent                       OnColorTextChange = new OnColorChangeEvent();
    public OnColorChangeEvent                       OnColorBackgroundChange = new OnColorChangeEvent();
    public PositionChangeEvent                      OnPositionChange = new PositionChangeEvent();
    public EndPositionChangeEvent                   OnEndPositionChange = new EndPositionChangeEvent();
    public SizeChangeEvent                          OnSizeChange = new SizeChangeEvent();
    public EndSizeChangeEvent                       OnEndSizeChange = new EndSizeChangeEvent();
    public TextChangeEvent                          OnTextChange = new TextChangeEvent();
    public ResolutionChangeEvent                    OnResolutionChange = new ResolutionChangeEvent();
    public OnClicEvent                              OnClic = new OnClicEvent();
    /// <summary>
    /// Raised by a Ctrl + right-click on the InputField.
    /// </summary>
    public event EventHandler                       onDelete;

    // Resources
    public Sprite                                   templateButton01;

    // ================================ METHODS

    // Monobehaviour ----------

    private void Start()
    {
        // mButtonFontUp doubles as the "already initialised" flag, so an early Init call (for
        // example from SetText) is not repeated here.
        if (mButtonFontUp == null)
        {
            Init();
        }
    }   

    public void Init()
    {     
        // Keeps Init idempotent. Without this guard the listeners below would be added again and
        // every click would act twice.
        if(mButtonFontUp != null)
        {
            return;
        }

        // These child paths must exist in the prefab. Find returns null for a missing one and
        // .gameObject then throws.
        mButtonFontUp = transform.Find("Buttons/ButtonFontUp").gameObject;
        mButtonFontDown = transform.Find("Buttons/ButtonFontDown").gameObject;
        mButtonColorText = transform.Find("Buttons/ButtonColorText").gameObject;
        mButtonColorBackground = transform.Find("Buttons/ButtonColorBackground").gameObject;
        mFontSizeText = transform.Find("Buttons/FontSize/Text").GetComponent<Text>();

        mInputField = transform.Find("InputField").gameObject;
        mInputFieldText = mInputField.transform.Find("Text").GetComponent<Text>();

        mImageButton = transform.Find("ImageButton").gameObject;
      
        // Listenners sur les varables liees
        mInputField.GetComponent<InputField>().onValueChanged.AddListener((string str) =>
        {
            // Forwards every text change with the new string, so listeners never have to read the
            // field back.
            OnTextChange.Invoke(this, str);
        });

        mButtonFontUp.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Step the pixel size first, then step the stored homogeneous size by one displayed
            // unit. SetHomFontSize then derives the pixel size from the new homogeneous size.
            mInputFieldText.fontSize++;
            // Worked example: at 0.04 the displayed value is 20. Adding 1 gives 21, and 21 / 500
            // is 0.042, which SetHomFontSize then turns back into pixels.
            mFontSizeHom = ComputedHomFontSize(Mathf.RoundToInt(GetHomFontSize() * 500) + 1);
            SetHomFontSize(mFontSizeHom);
            OnFontSizeChange.Invoke(this, mFontSizeHom);
        });
        mButtonFontDown.GetComponent<Button>().onClick.AddListener(() =>
        {
            // The lower bound applies to the pixel size, not the displayed value. At 3 pixels or
            // less the homogeneous size is left unchanged and is only reapplied and re-announced.
            if (mInputFieldText.fontSize > 3)
            {
                mInputFieldText.fontSize--;
                // Worked example: 0.042 rounds to 21, minus 1 gives 20, and 20 / 500 gives 0.04.
                mFontSizeHom = ComputedHomFontSize(Mathf.RoundToInt(mFontSizeHom * 500) - 1);
            }

            mFontSizeHom = GetHomFontSize();
            SetHomFontSize(mFontSizeHom);
            OnFontSizeChange.Invoke(this, mFontSizeHom);
        });

        mButtonColorText.GetComponent<Button>().onClick.AddListener(() =>
        {
            // The anchor object is created on first use. The colour button it gets parented to
            // later keeps it as a child.
            if (mPikerTarget == null)
            {
                mPikerTarget = new GameObject("PickerTarget");
                mPikerTarget.AddComponent<RectTransform>();
            }

            if (mPicker == null)
            {
                // Instantiated once from Resources and reused for both colours. Because it is
                // parented outside this object, OnDestroy removes it explicitly.
                mPicker = Instantiate(Resources.Load<GameObject>("Prefabs/ColorPicker"));
            }

            // A click opens the picker for text unless it is already open for text, in which case
            // it closes. If it was open for the background, it switches over to text.
            if(mPickerColorText == null)
            {
                mPicker.SetActive(true);
                // Pinning the target at the button's bottom-left corner gives Update a world
                // position to copy onto the picker every frame.
                mPikerTarget.transform.SetParent(mButtonColorText.transform);
                UITools.ResetScale(mPikerTarget, true);
                UITools.SetAnchorPreset(mPikerTarget, eAnchorPresets.BottomLeft, false);
                UITools.SetPosition(mPikerTarget, 0, 0);
                // This requires a scene object named "Canvas". Find returns null otherwise and the
                // call throws.
                mPicker.transform.SetParent(GameObject.Find("Canvas").transform);
                UITools.ResetScale(mPicker, true);
                UITools.SetAnchorPreset(mPicker, eAnchorPresets.BottomLeft, false);
                UITools.SetPosition(mPicker, 0, 0);
                mPickerColorText = mPicker;
                // Clearing the other role stops Update from also moving the picker for the
                // background. It also means the background button will reopen the picker on its
                // next click instead of closing it.
                mPickerColorBackground = null;
                // Dropping earlier callbacks keeps a colour chosen now from also being applied to
                // the background.
                mPicker.GetComponent<ColorPicker>().onValueChanged.RemoveAllListeners();
                // The picker is seeded with the current text colour before the new listener is
                // attached.
                mPicker.GetComponent<ColorPicker>().CurrentColor = GetColorText();
                mPicker.GetComponent<ColorPicker>().onValueChanged.AddListener((Color c) =>
                {                    
                    SetColorText(c);
                    OnColorTextChange.Invoke(this, c);
                });
            }
            else
            {
                // A second click on the same button hides the picker and releases the text role.
                mPicker.SetActive(false);
                mPickerColorText = null;
            }
            
        });


        mButtonColorBackground.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (mPikerTarget == null)
            {
                mPikerTarget = new GameObject("PickerTarget");
                mPikerTarget.AddComponent<RectTransform>();
            }

            if (mPicker == null)
            {
                mPicker = Instantiate(Resources.Load<GameObject>("Prefabs/ColorPicker"));
            }

            // This mirrors the text-colour toggle with the roles swapped: it opens, switches or
            // closes the picker for the background Image.
            if (mPickerColorBackground == null)
            {
                mPicker.SetActive(true);
                mPikerTarget.transform.SetParent(mButtonColorBackground.transform);
                UITools.ResetScale(mPikerTarget, true);
                UITools.SetAnchorPreset(mPikerTarget, eAnchorPresets.BottomLeft, false);
                UITools.SetPosition(mPikerTarget, 0, 0);
                mPicker.transform.SetParent(GameObject.Find("Canvas").transform);
                UITools.ResetScale(mPicker, true);
                UITools.SetAnchorPreset(mPicker, eAnchorPresets.BottomLeft, false);
                UITools.SetPosition(mPicker, 0, 0);
                mPickerColorBackground = mPicker;
                mPickerColorText = null;
                mPicker.GetComponent<ColorPicker>().onValueChanged.RemoveAllListeners();
                // The seed colour comes from this object's own Image, which is the background that
                // SetColorTextBackground writes.
                mPicker.GetComponent<ColorPicker>().CurrentColor = GetColorTextBackground();
                mPicker.GetComponent<ColorPicker>().onValueChanged.AddListener((Color c) =>
                {
                    SetColorTextBackground(c);
                    OnColorBackgroundChange.Invoke(this, c);
                });
            }
            else
            {
                mPicker.SetActive(false);
                mPickerColorBackground = null;
            }

        });


        // Converts the serialized homogeneous size to pixels once every reference is found,
        // updates the label, and tells listeners the starting size.
        mFontSizeHom = GetHomFontSize();
        SetHomFontSize(mFontSizeHom);
        OnFontSizeChange.Invoke(this, mFontSizeHom);


        // A UIResizable on the same object is required. Without it, res is null and the next line
        // throws.
        UIResizable res = GetComponent<UIResizable>();
        res.Init();
        // A right-click on the frame hides the borders, which a right-click on the InputField
        // shows again.
        res.onRightClic += (object sender, EventArgs args) => {
            UIResizable tmp = sender as UIResizable;
            tmp.ShowBorders(false);
        };
        // Position and size changes are re-raised in homogeneous units with this title attached,
        // so listeners do not need the UIResizable.
        res.OnPositionChange.AddListener(() => {
            if(OnPositionChange != null)
            {
                OnPositionChange.Invoke(this, res.GetPositionHom());
            }
            
        });
        // The end-of-drag event passes both the final homogeneous position and the drag's start
        // value, which is enough to record a move.
        res.OnEndPositionChange.AddListener((Vector3 startPos) => {
            if (OnEndPositionChange != null)
            {
                OnEndPositionChange.Invoke(this, res.GetPositionHom(), startPos);
            }            
        });
        res.OnSizeChange.AddListener(() => {
            if (OnSizeChange != null)
            {
                OnSizeChange.Invoke(this, res.GetSizeHom());
            }            
        });
        res.OnEndSizeChange.AddListener((Vector3 startSize) => {
            if (OnEndSizeChange != null)
            {
                OnEndSizeChange.Invoke(this, res.GetSizeHom(), startSize);
            }
        });
        res.OnClic.AddListener(() => {
            if(OnClic != null)
            {
                OnClic.Invoke(this);
            }
        });

        // Generic events :
        transform.Find("InputField").gameObject.AddComponent<GenericEventsController>().AddEventCallback((GenericEventsController.eEventType type, BaseEventData eventData) =>
        {
            // Only pointer-down is handled. Up, drag and other generic events are ignored.
            if (type != GenericEventsController.eEventType.Down)
                return;

            // The direct cast assumes every Down event carries pointer data.
            var pointerData = (PointerEventData)eventData;            
            
            if (pointerData.button == PointerEventData.InputButton.Right)
            {
                // Ctrl + right-click only requests deletion through onDelete. This component does
                // not destroy itself.
                if(Input.GetKey(KeyCode.LeftControl) == true)
                {
                    if (onDelete != null)
                    {
                        onDelete(this, EventArgs.Empty);
                    }
                }
                else
                {
                    // A plain right-click shows the borders, and only when editing is allowed.
                    if (autorizeEditMode == true)
                    {
                        res.ShowBorders(true);
                    }
                }
            }

            // Any button press, including the delete gesture, also raises OnClic.
            if (OnClic != null)
            {
                OnClic.Invoke(this);
            }

        });

        // Applies the inspector flags only after the children and the UIResizable have been set
        // up, because SetAutorizeEditMode depends on both.
        SetAutorizeEditMode(autorizeEditMode);
        ShowImageButton(showImageButton);
    }

    /// <summary>
    /// for debug..
    /// </summary>
    public void DoGUI(string prevTab, bool onlyImportant)
    {
        // GUILayout calls are only valid while OnGUI is running.
        string tab = prevTab + "   ";
        GUILayout.Label(tab + "TITRE EDITABLE");
        GUILayout.Label(tab + "GetScreenRectHom: " + GetScreenRectHom());
        GUILayout.Label(tab + "...");

        UIResizable res = GetComponent<UIResizable>();
        if (res != null) res.DoGUI(tab, onlyImportant);

        GUI.color = Color.white;
    }

    /// <summary>
    /// Returns Rect.zero when no UIResizable is present, instead of throwing.
    /// </summary>
    public Rect GetScreenRectHom()
    {
        UIResizable res = GetComponent<UIResizable>();
        if (res == null)
            return Rect.zero;

        return res.GetScreenRectHom();
    }

    public Vector2 GetDownLeftPositionHom()
    {
        UIResizable res = GetComponent<UIResizable>();
        if (res == null)
            return Vector2.zero;

        return res.GetDownLeftPositionHom();
    }

    /// <summary>
    /// The image button and this object's own Image are shown exclusively: switching one on hides
    /// the other.
    /// </summary>
    public void ShowImageButton(bool val)
    {
        showImageButton = val;
        mImageButton.SetActive(showImageButton);
        GetComponent<Image>().enabled = !showImageButton;
    }

    public bool IsShowImageButton()
    {
        return showImageButton;
    }

    public void SetImageButtonCadreHeight(float value)
    {
        mImageButtonCadreHeightHom = value;
        // The height is converted against the parent, and only the x result is used, for all four
        // sides. If v.x is 5, Foreground is inset 5 units on every edge.
        Vector2 v = UITools.HomogeneCoord_to_ui(transform.parent.gameObject, new Vector2(mImageButtonCadreHeightHom, mImageButtonCadreHeightHom));
        mImageButton.transform.Find("Foreground").GetComponent<RectTransform>().offsetMin = new Vector2(v.x, v.x);
        mImageButton.transform.Find("Foreground").GetComponent<RectTransform>().offsetMax = new Vector2(-v.x, -v.x);
    }

    public float GetImageButtonCadreHeight()
    {
        return mImageButtonCadreHeightHom;
    }

    /// <summary>
    /// Rebuilds the interaction state from all four flags each time, so calling it again with the
    /// same value reapplies changed display flags.
    /// </summary>
    public void SetAutorizeEditMode(bool val)
    {
        autorizeEditMode = val;
        if (autorizeEditMode == false)
        {
            UIResizable res = GetComponent<UIResizable>();
            res.ShowBorders(false);

            transform.Find("InputField").GetComponent<InputField>().interactable = false;
            transform.Find("Buttons").gameObject.SetActive(false);
        }
        else
        {
            UIResizable res = GetComponent<UIResizable>();
            res.ShowBorders(showCadreInEditMode);

            // When edit mode is on, the InputField accepts typing only if
            // inputFieldEditableInEditMode allows it.
            transform.Find("InputField").GetComponent<InputField>().interactable = inputFieldEditableInEditMode == false ? false : true;
            transform.Find("Buttons").gameObject.SetActive(showButtonsInEditMode);
        }
        // Any mode change closes the picker and clears both roles, so a reopened picker always
        // starts fresh.
        if(mPicker != null)
        {
            mPicker.SetActive(false);
        }
        mPickerColorBackground = null;
        mPickerColorText = null;
    }

    /// <summary>
    /// These three setters store a flag that matters only in edit mode and then reapply the mode.
    /// With editing off, the flag is kept for later.
    /// </summary>
    public void ShowButtons(bool val)
    {
        showButtonsInEditMode = val;
        SetAutorizeEditMode(autorizeEditMode);
    }

    public void InputFieldEditable(bool val)
    {
        inputFieldEditableInEditMode = val;
        SetAutorizeEditMode(autorizeEditMode);
    }

    public void ShowCadre(bool val)
    {
        showCadreInEditMode = val;
        SetAutorizeEditMode(autorizeEditMode);
    }

    public float GetHomFontSize()
    {
        return mFontSizeHom;
    }

    public void SetHomFontSize(float v)
    {
        mFontSizeHom = v;
        // The children are looked up again here, so this works even when Init has not run yet.
        mInputField = transform.Find("InputField").gameObject;
        mInputFieldText = mInputField.transform.Find("Text").GetComponent<Text>();
        mFontSizeText = transform.Find("Buttons/FontSize/Text").GetComponent<Text>();

        // Only the x component matters. The size is scaled like a horizontal length of the parent.
        Vector2 res = UITools.HomogeneCoord_to_ui(transform.parent.gameObject, new Vector2(v, 0));
        mInputFieldText.fontSize = Mathf.RoundToInt(res.x);
        // Displayed value: 0.042 × 500 = 21.
        mFontSizeText.text = "" + Mathf.RoundToInt(v * 500);
    }

    public int GetComputedFontSize()
    {
        float homSize = GetHomFontSize();
        float targetSize = homSize * 500;
       
        // This truncates where the label rounds. For 0.0419, 20.95 becomes 20 here while the label
        // shows 21.
        return (int)targetSize;
    }

    public float ComputedHomFontSize(int displayedFontSize)
    {
        
        // The inverse of the display scale: 21 becomes 0.042.
        return displayedFontSize / 500f;
    }

    public void SetFont(Font f)
    {
        mInputField.transform.Find("Text").GetComponent<Text>().font = f;
    }

    public Font GetFont()
    {
        return mInputField.transform.Find("Text").GetComponent<Text>().font;
    }

    public void SetFontStyle(FontStyle s)
    {
        mInputField.transform.Find("Text").GetComponent<Text>().fontStyle = s;
    }

    public FontStyle GetFontStyle()
    {
        FontStyle fs = mInputField.transform.Find("Text").GetComponent<Text>().fontStyle;
        return fs;
    }

    public string GetText()
    {
        return mInputField.GetComponent<InputField>().text;
    }

    public void SetText(string str)
    {
        // Calling Init here lets text be set on a freshly instantiated title before its Start has
        // run.
        Init();

        if(mInputField == null)
        {
            mInputField = transform.Find("InputField").gameObject;
            mInputFieldText = mInputField.transform.Find("Text").GetComponent<Text>();
        }
        
        mInputField.GetComponent<InputField>().text = str;
    }

    public Color GetColorText()
    {
        return mInputField.transform.Find("Text").GetComponent<Text>().color;
    }
    public void SetColorText(Color c)
    {
        // The children are looked up lazily here as well, so a colour can be set before Init.
        if(mInputField == null)
        {
            mInputField = transform.Find("InputField").gameObject;
            mInputFieldText = mInputField.transform.Find("Text").GetComponent<Text>();
        }
        mInputField.transform.Find("Text").GetComponent<Text>().color = c;
    }

    public Color GetColorTextBackground()
    {
        return GetComponent<Image>().color;
    }

    public void SetColorTextBackground(Color c)
    {
        GetComponent<Image>().color = c;
    }

    public Color GetImageButtonColorBackground()
    {
        return mImageButton.transform.Find("Foreground").GetComponent<Image>().color;
    }

    public void SetImageButtonColorBackground(Color c)
    {
        mImageButton.transform.Find("Foreground").GetComponent<Image>().color = c;
    }

    public Color GetImageButtonColorCadre()
    {
        return mImageButton.transform.Find("Cadre").GetComponent<Image>().color;
    }

    public void SetImageButtonColorCadre(Color c)
    {
        mImageButton.transform.Find("Cadre").GetComponent<Image>().color = c;
    }


    public Vector2 GetPositionHom()
    {
        return gameObject.GetComponent<UIResizable>().GetPositionHom();        
    }
    public void SetPositionHom(Vector2 p)
    {
        gameObject.GetComponent<UIResizable>().SetPositionHom(p);
    }


    public Vector2 GetSizeHom()
    {
        return gameObject.GetComponent<UIResizable>().GetSizeHom();
    }
    public void SetSizeHom(Vector2 v)
    {
        gameObject.GetComponent<UIResizable>().SetSizeHom(v);
    }


    void Update()
    {
        if(mPickerColorBackground != null)
        {
            // Moving the picker to the anchor each frame keeps it on its button while the title is
            // moved or resized.
            mPickerColorBackground.transform.position = mPikerTarget.transform.position;
        }

        if (mPickerColorText != null)
        {
            mPickerColorText.transform.position = mPikerTarget.transform.position;
        }

        // The parent's size is compared field by field. A change raises OnResolutionChange once,
        // and the size is then stored.
        Vector2 size = UITools.GetSizeRect(transform.parent.gameObject);
        if (size.x != mUiDisplayScreen_UsedResolution.x || size.y != mUiDisplayScreen_UsedResolution.y)
        {
            
            UIResizable res = GetComponent<UIResizable>();

            if(OnResolutionChange != null)
            {
                OnResolutionChange.Invoke(this);
            }

            mUiDisplayScreen_UsedResolution = size;
        }

    }

    void OnDestroy()
    {
        if(mPicker != null)
        {
            // The picker lives under the Canvas, not under this object, so it would otherwise
            // outlive the title.
            Destroy(mPicker);
        }
    }

}
