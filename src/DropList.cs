/*
 * Builds a drop-down list at runtime from the Items strings under a "Header" child with "Text" and
 * "Panel" children, and toggles the panel between open and closed. Start and ReBuild only raise a
 * flag, and the next Update does the build and closes the list. Each build empties the panel, then
 * adds a spacer, one button per item and a footer, in that order. It then shows the default item
 * as selected. Clicking a button selects it and copies its text into the header. The open or
 * closed state is tracked through SetState.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DropList : MonoBehaviour
{
    public enum eState
    {
        Closed,
        Open
    }

    public Sprite HeaderOff;
    public Sprite HeaderOn;
    public Sprite ItemOff;
    public Sprite ItemOn;
    public Sprite Footer;
    public Font ItemFont;
    public int ItemFontSize = 12;
    public FontStyle ItemFontStyle;
    public Color ItemColorOff = Color.black;
    public Color ItemColorOn = Color.red;
    public string[] Items;
    public int ItemSelectedByDefault;

    /// <summary>
    /// Starts as Closed, the enum's first value, so the first SetState call runs
    /// OnExitState(Closed).
    /// </summary>
    private eState mState;
    private float mElapsedTime;
    private GameObject mHeader;
    private GameObject mHeaderText;
    private GameObject mPanel;
    private List<GameObject> mButtonlist = new List<GameObject>();
    /// <summary>
    /// Set by ReBuild and cleared by Update once Build(true) has run.
    /// </summary>
    private bool mNeedBuild;
    private System.Action mCallbackOnOpen;

    void Start()
    {
        ReBuild();
        mNeedBuild = true;
    }

    /// <summary>
    /// Only raises the flag, so several calls in one frame lead to a single build in the next
    /// Update.
    /// </summary>
    public void ReBuild()
    {
        mNeedBuild = true;
    }

    /// <summary>
    /// The three transform.Find paths must exist under this object, or the .gameObject calls fail
    /// before any rebuilding starts.
    /// </summary>
    private void Build(bool close)
    {
        // Find main GO
        mHeader = transform.Find("Header").gameObject;
        mHeaderText = transform.Find("Header/Text").gameObject;
        mPanel = transform.Find("Header/Panel").gameObject;

        // Setup the text
        if (ItemFont != null)
        {
            mHeaderText.GetComponent<Text>().font = ItemFont;
        }
        mHeaderText.GetComponent<Text>().fontSize = ItemFontSize;
        mHeaderText.GetComponent<Text>().fontStyle = ItemFontStyle;

        // Destory previous list
        while (mPanel.transform.childCount > 0)
        {
            // DestroyImmediate removes the child at once, so childCount drops each pass; a
            // deferred destroy would leave the count unchanged and the loop would never end.
            DestroyImmediate(mPanel.transform.GetChild(0).gameObject);
        }
        mButtonlist.Clear();

        // Add empty header
        AddEmptyHeader();

        // Add all button
        for (int i = 0; i < Items.Length; ++i)
        {
            AddButton(Items[i]);
        }

        // Add empty footer
        AddFooter();

        // Unselected all button
        UnSelectAllButton();
        // If the index is not below the button count, for example 3 with three items, no item is
        // marked and the header keeps the last item's text from UnSelectAllButton.
        if (ItemSelectedByDefault < mButtonlist.Count)
        {
            SetButtonSelectedState(mButtonlist[ItemSelectedByDefault], true);
        }

        // Close list
        if (close)
        {
            Close();
        }
    }

    public void SetCallbackOnOpen(System.Action cb)
    {
        mCallbackOnOpen = cb;
    }

    /// <summary>
    /// Build runs before the flag is cleared, so a ReBuild call made during Build is lost when the
    /// flag is reset.
    /// </summary>
    private void Update()
    {
        if (mNeedBuild)
        {
            Build(true);
            mNeedBuild = false;
        }
	}

    /// <summary>
    /// The spacer is as tall as the HeaderOff texture, so the first button sits below the header
    /// area inside the panel.
    /// </summary>
    public void AddEmptyHeader()
    {
        GameObject go = new GameObject("EmptyTop");
        RectTransform rt = go.AddComponent<RectTransform>();
        LayoutElement le = go.AddComponent<LayoutElement>();
        le.minHeight = HeaderOff.texture.height;

        go.transform.SetParent(mPanel.transform);
        go.ResetRectTransform();
    }

    public void AddFooter()
    {
        GameObject go = new GameObject("Footer");
        RectTransform rt = go.AddComponent<RectTransform>();
        Image im = go.AddComponent<Image>();
        LayoutElement le = go.AddComponent<LayoutElement>();
        im.sprite = Footer;
        im.type = Image.Type.Sliced;
        le.minHeight = Footer.texture.height;

        go.transform.SetParent(mPanel.transform);
        go.ResetRectTransform();
    }

    public void AddButton(string txt)
    {
        GameObject go = new GameObject("Button");
        RectTransform rt = go.AddComponent<RectTransform>();
        Image im = go.AddComponent<Image>();
        Button bt = go.AddComponent<Button>();
        LayoutElement le = go.AddComponent<LayoutElement>();
        im.sprite = ItemOff;
        im.type = Image.Type.Sliced;
        le.minHeight = ItemOff.texture.height;

        go.transform.SetParent(mPanel.transform);
        go.ResetRectTransform();
        // The lambda captures this button's own go, so each click reports the button that was
        // pressed.
        bt.onClick.AddListener(() => { OnClicButton(go); });

        // Setup text
        GameObject teo = new GameObject("Text");
        Text te = teo.AddComponent<Text>();

        teo.transform.SetParent(go.transform);
        te.text = txt;

        // Setup Text UI stuff
        if (ItemFont != null)
        {
            te.font = ItemFont;
        }

        te.fontSize = ItemFontSize;
        te.fontStyle = ItemFontStyle;
        te.color = ItemColorOff;
        te.alignment = TextAnchor.MiddleLeft;
        teo.ResetRectTransform();
        teo.SetAnchorPreset(eAnchorPresets.StretchStretch, true);
        teo.SetSize(0.0f, 0.0f);
        teo.SetPosition(20, 0);   // An offset + keep in mind the TextAnchor.MiddleLeft alignment

        // Save the button object
        mButtonlist.Add(go);
    }

    /// <summary>
    /// The header text is overwritten on every call, including when deselecting.
    /// </summary>
    public void SetButtonSelectedState(GameObject go, bool isSelected)
    {
        Image im = go.GetComponent<Image>();
        GameObject teo = go.transform.Find("Text").gameObject;
        Text te = teo.GetComponent<Text>();
        im.sprite = isSelected ? ItemOn : ItemOff;
        te.color = isSelected ? ItemColorOn : ItemColorOff;
        mHeaderText.GetComponent<Text>().text = te.text;
    }

    /// <summary>
    /// Every call writes the header text, so afterwards the header shows the last item's text, or
    /// stays unchanged when the list is empty.
    /// </summary>
    public void UnSelectAllButton()
    {
        foreach (GameObject go in mButtonlist)
        {
            SetButtonSelectedState(go, false);
        }
    }

    public void OnClicButton(GameObject go)
    {
        UnSelectAllButton();
        SetButtonSelectedState(go, true);
    }

    /// <summary>
    /// Only Open and Close change mState, and both go through SetState.
    /// </summary>
    public void SwitchOpenClose()
    {
        switch (mState)
        {
            case eState.Closed:
                Open();
                break;
            case eState.Open:
                Close();
                break;
        }
    }

    public void Open()
    {
        mPanel.SetActive(true);
        mHeader.GetComponent<Image>().sprite = HeaderOn;
        SetState(eState.Open);
    }

    public void Close()
    {
        mPanel.SetActive(false);
        mHeader.GetComponent<Image>().sprite = HeaderOff;
        SetState(eState.Closed);
    }

    /// <summary>
    /// Brings this object to the end of its parent's children, which in Unity UI draws it over its
    /// siblings. It then runs the callback; it does not open the list itself.
    /// </summary>
    public void OnClick()
    {
        transform.SetAsLastSibling();

        if (mCallbackOnOpen != null)
        {
            mCallbackOnOpen.Invoke();
        }
    }

    /// <summary>
    /// Exit runs while mState still holds the old state, and enter runs before the new state is
    /// stored; the elapsed timer then restarts at zero.
    /// </summary>
    public void SetState(eState st)
    {
        OnExitState(mState);
        OnEnterState(st);
        mState = st;
        mElapsedTime = 0.0f;
    }

    /// <summary>
    /// The exit and enter switches take no action for any state.
    /// </summary>
    public void OnExitState(eState exitedState)
    {
        switch (exitedState)
        {
            case eState.Closed:
                break;
        }
    }

    public void OnEnterState(eState enteredState)
    {
        switch (enteredState)
        {
            case eState.Closed:
                break;
        }
    }

    public eState GetState()
    {
        return mState;
    }
}
