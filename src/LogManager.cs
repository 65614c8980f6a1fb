/*
 * Builds an in-game log viewer on a screen-space overlay canvas, keeping each message as an Item
 * grouped under a named Category and indexed by log type. Init must run first: it creates the
 * canvas, instantiates the LogManager prefab from Resources, wires the header and type-filter
 * buttons, and fills the per-type dictionaries that AddLog, Item.Show and the count labels index
 * into. Log, LogWarning, LogError, LogGood and LogStrange all go through AddLog, which reuses or
 * creates the category, instantiates an ItemLog row and stores the Item in the global list, its
 * category list and its type list. An item's visibility combines its category's eState with the
 * per-type toggle in mShowLog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0618
#pragma warning disable 0142

public class LogManager
{
    /// <summary>
    /// Every item in creation order; each item is also held by its category's list and by its type
    /// list, and DeleteItem removes it from all three.
    /// </summary>
    private static List<Item> mLogs = new List<Item>();
    private static GameObject mCanvas;
    private static GameObject mGo;
    private static GameObject mContent;
    private static GameObject mContentCategory;
    /// <summary>
    /// Global expanded state, applied to a category on each AddLog and flipped by
    /// OnClickGlobalExpand.
    /// </summary>
    private static bool mExpand = true;
    /// <summary>
    /// Keyed by category name; AddCategory returns the existing entry for a name already present
    /// instead of building a second row.
    /// </summary>
    private static Dictionary<string, Category> mCategory = new Dictionary<string, Category>();
    private static Dictionary<eLogType, List<Item>> mLogByType = new Dictionary<eLogType, List<Item>>();
    private static Dictionary<eLogType, GameObject> mGoLog = new Dictionary<eLogType, GameObject>();
    /// <summary>
    /// Per-type display filter flipped by OnClickLog and read by Item.Show, so Init must fill every
    /// type before any log is shown.
    /// </summary>
    private static Dictionary<eLogType, bool> mShowLog = new Dictionary<eLogType, bool>();

    /// <summary>
    /// One row of the category panel plus the items logged under its name; mState decides how both
    /// new and existing items are displayed.
    /// </summary>
    public class Category
    {
        public string mName;
        public List<Item> mLogs = new List<Item>();
        public eState mState;
        public Color mColor;
        public GameObject mGo;
        public Text mText;
        public Text mTextCount;
        public Image mImgColor;
        public Image mImgAlone1;
        public Image mImgAlone2;
        public Image mImgEye1;
        public Image mImgEye2;
        public Image mImgEyeOff;
        public Image mTextDown;
        public Image mTextUp;
        public eTextSize mTextSize = eTextSize.Normal;

        /// <summary>
        /// Child widgets are found by path under "Buttons", so the ItemCategory prefab must contain
        /// each of them. OnClicEye1 returns early here because mLogs is still empty, so every eye
        /// button stays dimmed and mState keeps its default, Normal.
        /// </summary>
        public Category(string name, GameObject go)
        {
            mName = name;
            mGo = go;
            mText = mGo.transform.Find("Buttons/Text").GetComponent<Text>();
            mTextCount = mGo.transform.Find("Buttons/TextCount").GetComponent<Text>();
            mImgColor = mGo.transform.Find("Buttons/Button_color").GetComponent<Image>();
            mImgAlone1 = mGo.transform.Find("Buttons/Button_alone1").GetComponent<Image>();
            mImgAlone2 = mGo.transform.Find("Buttons/Button_alone2").GetComponent<Image>();
            mImgEye1 = mGo.transform.Find("Buttons/Button_eye1").GetComponent<Image>();
            mImgEye2 = mGo.transform.Find("Buttons/Button_eye2").GetComponent<Image>();
            mImgEyeOff = mGo.transform.Find("Buttons/Button_eyeOff").GetComponent<Image>();
            mTextDown = mGo.transform.Find("Buttons/Button_textSizeDown").GetComponent<Image>();
            mTextUp = mGo.transform.Find("Buttons/Button_textSizeUp").GetComponent<Image>();

            mText.text = name;
            mTextCount.text = "0";
            // Each channel is random in 0 to 1 with full alpha, so every new category gets its own
            // tint.
            mColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), 1f);
            mImgColor.color = mColor;

            AllButtonDark();
            OnClicEye1();
            SetTextSize(eTextSize.Normal);
        }

        /// <summary>
        /// Applying mState at once means a log added to a Hidden category is deactivated straight
        /// away, and one added to a Dark category appears faded.
        /// </summary>
        public void AddItem(Item it)
        {
            mLogs.Add(it);
            mTextCount.text = string.Empty + mLogs.Count;
            UpdateItemAspectByState(it, mState);
        }

        /// <summary>
        /// Only the per-category action buttons are toggled; the name, count label and color button
        /// stay visible in both modes.
        /// </summary>
        public void Expand(bool expand)
        {
            mImgAlone1.gameObject.SetActive(expand);
            mImgAlone2.gameObject.SetActive(expand);
            mImgEye1.gameObject.SetActive(expand);
            mImgEye2.gameObject.SetActive(expand);
            mImgEyeOff.gameObject.SetActive(expand);
            mTextDown.gameObject.SetActive(expand);
            mTextUp.gameObject.SetActive(expand);
        }

        /// <summary>
        /// mColor is assigned before the loop because Item.UpdateColor reads the row tint from
        /// mCat.mColor.
        /// </summary>
        public void NewColor()
        {
            mColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), 1f);
            mImgColor.color = mColor;
            foreach (var it in mLogs)
                it.UpdateColor();
        }

        public void SetColor(Color col)
        {
            mColor = col;
            mImgColor.color = mColor;
            foreach (var it in mLogs)
                it.UpdateColor();
        }

        /// <summary>
        /// Dims the three eye buttons to 20 percent alpha; the OnClic methods then brighten the one
        /// that matches the new state.
        /// </summary>
        public void AllButtonDark()
        {
            mImgEye1.color = new Color(1f, 1f, 1f, 0.2f);
            mImgEye2.color = new Color(1f, 1f, 1f, 0.2f);
            mImgEyeOff.color = new Color(1f, 1f, 1f, 0.2f);
        }

        /// <summary>
        /// Each step is 2 points apart: Down2 8, Down1 10, Normal 12, Up1 14, Up2 16; any other
        /// value gives 0.
        /// </summary>
        public int GetRealTextSize(eTextSize s)
        {
            switch (s)
            {
                case eTextSize.Down2: return 8;
                case eTextSize.Down1: return 10;
                case eTextSize.Normal: return 12;
                case eTextSize.Up1: return 14;
                case eTextSize.Up2: return 16;
                default: return 0;
            }
        }

        public void SetTextSize(eTextSize s)
        {
            mTextSize = s;
            // The size is applied to the category label first, and that font size is then copied
            // to each of its items.
            mText.fontSize = GetRealTextSize(mTextSize);
            foreach (var it in mLogs)
                it.SetTextSize(mText.fontSize);
        }

        /// <summary>
        /// Clamps at the last enum value, which relies on the values running from 0 without gaps:
        /// with five names the limit is 4, so Up1 (3) goes to Up2 and Up2 stays as it is.
        /// </summary>
        public void TextSizeUp()
        {
            var maxLength = Enum.GetNames(typeof(eTextSize)).Length;
            var val = (int)mTextSize;
            if (val < maxLength - 1)
            {
                val++;
                SetTextSize((eTextSize)val);
            }
        }

        /// <summary>
        /// Stops at 0, so Down2 is the smallest size.
        /// </summary>
        public void TextSizeDown()
        {
            var val = (int)mTextSize;
            if (val > 0)
            {
                val--;
                SetTextSize((eTextSize)val);
            }
        }

        /// <summary>
        /// Normal shows items at full alpha, Dark shows them at 0.2 alpha, Hidden deactivates their
        /// rows.
        /// </summary>
        public enum eState
        {
            Normal,
            Hidden, // enleve toutes les logs pour pas qu'elle soient dispo en dark
            Dark,
        }

        public enum eTextSize
        {
            Down2,
            Down1,
            Normal,
            Up1,
            Up2,
        }
        
        /// <summary>
        /// Show(true) still goes through the per-type filter, so a Normal or Dark item of a
        /// filtered-out type stays inactive.
        /// </summary>
        public void UpdateItemAspectByState(Item it, eState state)
        {
            switch (state)
            {
                case eState.Normal:
                    it.Show(true);
                    it.Dark(false);
                    break;

                case eState.Hidden:
                    it.Show(false);
                    it.Dark(false);
                    break;

                case eState.Dark:
                    it.Show(true);
                    it.Dark(true);
                    break;
            }
        }
        
        public void UpdateAllItemAspectByState(eState state)
        {
            foreach (var it in mLogs)
                UpdateItemAspectByState(it, state);
        }

        /// <summary>
        /// Used by OnClickLog to re-run Show after a type filter changes without changing mState.
        /// </summary>
        public void UpdateAllItemAspectByCurrentState()
        {
            UpdateAllItemAspectByState(mState);
        }

        /// <summary>
        /// An empty category returns before anything changes, keeping its state, row alpha and
        /// button highlight. Otherwise its items are deactivated and the category row fades to 0.15
        /// alpha.
        /// </summary>
        public void OnClicEyeOff()
        {
            if (mLogs.Count == 0)
                return;
            foreach(var it in mLogs)
            {
                it.Show(false);
                it.Dark(false);
            }
            mState = eState.Hidden;
            HardDark();
            AllButtonDark();
            mImgEyeOff.color = Color.white;
        }

        /// <summary>
        /// Shows every item at full alpha, subject to the type filter, and restores the category
        /// row to full alpha; does nothing on an empty category.
        /// </summary>
        public void OnClicEye1()
        {
            if (mLogs.Count == 0)
                return;
            foreach(var it in mLogs)
            {
                it.Show(true);
                it.Dark(false);
            }
            mState = eState.Normal;
            NoDark();
            AllButtonDark();
            mImgEye1.color = Color.white;
        }

        /// <summary>
        /// Keeps items visible but faded to 0.2 alpha and fades the category row to 0.3; does
        /// nothing on an empty category.
        /// </summary>
        public void OnClicEye2()
        {
            if (mLogs.Count == 0)
                return;
            foreach (var it in mLogs)
            {
                it.Show(true);
                it.Dark(true);
            }
            mState = eState.Dark;
            Dark();
            AllButtonDark();
            mImgEye2.color = Color.white;
        }

        public void OnClicAlone()
        {
            AllButtonDark();
            mImgAlone1.color = Color.white;
        }

        public void OnClicAloneAndDarkOther()
        {
            AllButtonDark();
            mImgAlone2.color = Color.white;
        }

        /// <summary>
        /// NoDark, Dark and HardDark set the category row's CanvasGroup alpha to 1, 0.3 and 0.15,
        /// so the ItemCategory prefab needs a CanvasGroup.
        /// </summary>
        public void NoDark()
        {
            if (mGo == null)
                return;
            mGo.GetComponent<CanvasGroup>().alpha = 1f;
        }

        public void Dark()
        {
            if (mGo == null)
                return;
            mGo.GetComponent<CanvasGroup>().alpha = 0.3f;
        }

        public void HardDark()
        {
            if (mGo == null)
                return;
            mGo.GetComponent<CanvasGroup>().alpha = 0.15f;
        }

        /// <summary>
        /// mGo is set to null after destruction so that later Dark, NoDark or HardDark calls return
        /// early instead of touching a destroyed object.
        /// </summary>
        public void Destroy()
        {
            if (mGo != null)
                GameObject.DestroyImmediate(mGo);
            mGo = null;
        }
    }

    public enum eLogType
    {
        Normal,
        Warning,
        Error,
        Good,
        Strange,
    }

    /// <summary>
    /// One row in the scrolling log list, linked back to the category whose color and state it
    /// follows.
    /// </summary>
    public class Item
    {
        public int mIdx;
        public string mStr;
        public float mTime;
        public GameObject mGo;
        public Category mCat;
        public Text mText;
        public eLogType mType;

        /// <summary>
        /// The text color comes from the log type: white, yellow, red, green or cyan. The message
        /// text and the row tint are set afterwards by AddLog.
        /// </summary>
        public Item(string str, GameObject go, Category cat, eLogType type)
        {
            mStr = str;
            mGo = go;
            mCat = cat;
            mText = mGo.transform.Find("Text").GetComponent<Text>();
            mType = type;

            switch (mType)
            {
                case eLogType.Normal: mText.color = Color.white; break;
                case eLogType.Warning: mText.color = Color.yellow; break;
                case eLogType.Error: mText.color = Color.red; break;
                case eLogType.Good: mText.color = Color.green; break;
                case eLogType.Strange: mText.color = Color.cyan; break;
            }
        }

        public void UpdateColor()
        {
            mGo.transform.Find("Image").GetComponent<Image>().color = mCat.mColor;
        }
        
        public void Destroy()
        {
            if (mGo != null)
                GameObject.DestroyImmediate(mGo);
            mGo = null;
        }        

        /// <summary>
        /// Show(true) activates the row only while its type is enabled in mShowLog; Show(false)
        /// always deactivates it.
        /// </summary>
        public void Show(bool show)
        {
            if (mGo == null)
                return;
            if (show == true)
            {
                if (LogManager.mShowLog[mType] == true)
                    mGo.SetActive(true);
                else
                    mGo.SetActive(false);
            }
            else
            {
                mGo.SetActive(show);
            }
        }

        public void Dark(bool dark)
        {
            if (mGo == null)
                return;
            mGo.GetComponent<CanvasGroup>().alpha = dark == true ? 0.2f : 1f;
        }

        public void SetTextSize(int s)
        {
            mText.fontSize = s;
        }
    }

    /// <summary>
    /// The canvas scales with screen size against masterResolution, and sortOrder decides which
    /// overlay canvases it draws above. The panel starts inactive, so IsOpen is false until Open
    /// runs.
    /// </summary>
    public static void Init(Vector2 masterResolution, int sortOrder = 50)
    {
        // prefab
        mCanvas = new GameObject("Canvas_LogManager");
        var comp = mCanvas.AddComponent<Canvas>();
        comp.renderMode = RenderMode.ScreenSpaceOverlay;
        comp.sortingOrder = sortOrder;

        var scaler = mCanvas.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = masterResolution;

        mCanvas.AddComponent<GraphicRaycaster>();

        mGo = GameObject.Instantiate(Resources.Load<GameObject>("LogManager/LogManager"));
        mGo.transform.SetParent(mCanvas.transform);
        UITools.ResetRectTransform(mGo);
        mGo.SetActive(false);

        // EffectsPro drives the fade animations in Open and Close.
        mGo.AddComponent<EffectsPro>();

        mContent = mGo.transform.Find("Cadre1/ScrollView/Content").gameObject;
        mContentCategory = mGo.transform.Find("Cadre2/Items").gameObject;

        // quit button
        mGo.transform.Find("Button_Quit").GetComponent<Button>().onClick.AddListener(Close);
        mGo.transform.Find("Button_DeleteAll").GetComponent<Button>().onClick.AddListener(DeleteAll);


        mContentCategory.transform.Find("Header/Buttons/Button_eye1").GetComponent<Button>().onClick.AddListener(OnClickGlobalEye1);
        mContentCategory.transform.Find("Header/Buttons/Button_eye2").GetComponent<Button>().onClick.AddListener(OnClickGlobalEye2);
        mContentCategory.transform.Find("Header/Buttons/Button_eyeOff").GetComponent<Button>().onClick.AddListener(OnClickGlobalEyeOff);
        mContentCategory.transform.Find("Header/Buttons/Button_textSizeDown").GetComponent<Button>().onClick.AddListener(OnClickGlobalTextSizeDown);
        mContentCategory.transform.Find("Header/Buttons/Button_textSizeUp").GetComponent<Button>().onClick.AddListener(OnClickGlobalTextSizeUp);
        mContentCategory.transform.Find("Header/Buttons/Button_expand").GetComponent<Button>().onClick.AddListener(OnClickGlobalExpand);

        mGoLog[eLogType.Normal] = mGo.transform.Find("Button_Log").gameObject;
        mGoLog[eLogType.Good] = mGo.transform.Find("Button_LogGood").gameObject;
        mGoLog[eLogType.Warning] = mGo.transform.Find("Button_LogWarning").gameObject;
        mGoLog[eLogType.Error] = mGo.transform.Find("Button_LogError").gameObject;
        mGoLog[eLogType.Strange] = mGo.transform.Find("Button_LogStrange").gameObject;

        // t2 gives each listener its own copy of the type, and every type starts enabled in the
        // filter.
        foreach (eLogType t in Enum.GetValues(typeof(eLogType)))
        {
            var t2 = t;
            mGoLog[t].GetComponent<Button>().onClick.AddListener(() => { OnClickLog(t2); });
            mShowLog[t] = true;
        }

        // The type lists must exist before the welcome log below, because AddLog and the count
        // labels index into them.
        foreach (eLogType t in Enum.GetValues(typeof(eLogType)))
            mLogByType[t] = new List<Item>();
        UpdateAllLogTypeCountValue();
        // This call creates the "LogManager" category, so it is the first row in the panel.
        Log("LogManager", "Welcome to Log Manager", true);
    }

    /// <summary>
    /// Returns early while the panel is active, which includes a Close fade still in progress. The
    /// callback sets alpha to the effect progress, going from 0 to 1, and forces 1 on the end
    /// frame.
    /// </summary>
    public static void Open()
    {
        if (mGo.activeInHierarchy == true)
            return;

        mGo.GetComponent<CanvasGroup>().alpha = 0f;
        mGo.SetActive(true);

        mGo.GetComponent<EffectsPro>().StartEffect(eEffectType.JustCount, 0.4f, EffectBase.eAmortissement.Linear, delegate (float progress, float value, float previousProgress, EffectBase.eFrameType type)
        {
            if (type == EffectBase.eFrameType.Normal)
                mGo.GetComponent<CanvasGroup>().alpha = progress;
            if (type == EffectBase.eFrameType.End)
                mGo.GetComponent<CanvasGroup>().alpha = 1f;
            return true;
        });
    }

    /// <summary>
    /// The panel is deactivated only on the end frame, so IsOpen stays true during the fade-out and
    /// Open does nothing until it ends.
    /// </summary>
    public static void Close()
    {
        if (mGo.activeInHierarchy == false)
            return;

        mGo.GetComponent<EffectsPro>().StartEffect(eEffectType.JustCount, 0.3f, EffectBase.eAmortissement.Linear, delegate (float progress, float value, float previousProgress, EffectBase.eFrameType type)
        {
            if (type == EffectBase.eFrameType.Normal)
                mGo.GetComponent<CanvasGroup>().alpha = 1f - progress;
            if (type == EffectBase.eFrameType.End)
            {
                mGo.GetComponent<CanvasGroup>().alpha = 0f;
                mGo.SetActive(false);
            }
            return true;
        });
    }

    public static void SwitchOpenClose()
    {
        if (IsOpen() == true)
            Close();
        else
            Open();
    }

    public static bool IsOpen()
    {
        return mGo.activeInHierarchy;
    }

    public static void DrawGUI()
    {
        // rien a faire
    }

    /// <summary>
    /// When the name already exists, the existing category is recolored as well.
    /// </summary>
    public static Category AddCategory(string str, Color col)
    {
        Category res = AddCategory(str);
        res.SetColor(col);
        return res;
    }

    /// <summary>
    /// The lambdas capture cat, so each row's alone and remove buttons act on their own category.
    /// </summary>
    public static Category AddCategory(string str)
    {
        if (mCategory.ContainsKey(str))
            return mCategory[str];

        var go = GameObject.Instantiate(Resources.Load<GameObject>("LogManager/ItemCategory"));
        go.transform.SetParent(mContentCategory.transform, false);

        Category cat = new Category(str, go);
        go.transform.Find("Buttons/Button_color").GetComponent<Button>().onClick.AddListener(cat.NewColor);
        go.transform.Find("Buttons/Button_eye1").GetComponent<Button>().onClick.AddListener(cat.OnClicEye1);
        go.transform.Find("Buttons/Button_eye2").GetComponent<Button>().onClick.AddListener(cat.OnClicEye2);
        go.transform.Find("Buttons/Button_alone1").GetComponent<Button>().onClick.AddListener(() => { OnClickAlone1(cat); });
        go.transform.Find("Buttons/Button_alone2").GetComponent<Button>().onClick.AddListener(() => { OnClickAlone2(cat); });
        go.transform.Find("Buttons/Button_eyeOff").GetComponent<Button>().onClick.AddListener(cat.OnClicEyeOff);
        go.transform.Find("Buttons/Button_remove").GetComponent<Button>().onClick.AddListener(() => { OnClickDeleteCategory(cat); });
        go.transform.Find("Buttons/Button_textSizeDown").GetComponent<Button>().onClick.AddListener(cat.TextSizeDown);
        go.transform.Find("Buttons/Button_textSizeUp").GetComponent<Button>().onClick.AddListener(cat.TextSizeUp);

        mCategory.Add(str, cat);

        return cat;
    }

    /// <summary>
    /// Creates the category with the requested color when the name is new; otherwise only its color
    /// changes.
    /// </summary>
    public static void SetCategoryColor(string cat, Color col)
    {
        if (mCategory.ContainsKey(cat) == false)
            AddCategory(cat, col);
        mCategory[cat].SetColor(col);
    }
    
    /// <summary>
    /// The console line has the form "[category]message" with no space between the two parts;
    /// LogGood and LogStrange also write through Debug.Log.
    /// </summary>
    public static void Log(string catname, string str, bool logConsoleToo = true)
    {
        AddLog(catname, str, eLogType.Normal);
        if (logConsoleToo)
            Debug.Log("[" + catname + "]" + str);
    }
    
    public static void LogWarning(string catname, string str, bool logConsoleToo = true)
    {
        AddLog(catname, str, eLogType.Warning);
        if (logConsoleToo)
            Debug.LogWarning("[" + catname + "]" + str);
    }
    
    public static void LogError(string catname, string str, bool logConsoleToo = true)
    {
        AddLog(catname, str, eLogType.Error);
        if (logConsoleToo)
            Debug.LogError("[" + catname + "]" + str);
    }

    public static void LogGood(string catname, string str, bool logConsoleToo = true)
    {
        AddLog(catname, str, eLogType.Good);
        if (logConsoleToo)
            Debug.Log("[" + catname + "]" + str);
    }

    public static void LogStrange(string catname, string str, bool logConsoleToo = true)
    {
        AddLog(catname, str, eLogType.Strange);
        if (logConsoleToo)
            Debug.Log("[" + catname + "]" + str);
    }

    /// <summary>
    /// Expand is applied on each call so that a category created here matches the current global
    /// expand state.
    /// </summary>
    private static void AddLog(string catname, string str, eLogType type)
    {
        var cat = AddCategory(catname);
        cat.Expand(mExpand);

        var go = GameObject.Instantiate(Resources.Load<GameObject>("LogManager/ItemLog"));
        go.transform.SetParent(mContent.transform, false);
        UITools.ResetRectTransform(go);

        var it = new Item(str, go, cat, type);
        mLogs.Add(it);
        // AddItem updates the category count label and applies the category state to the new row.
        cat.AddItem(it);

        go.transform.Find("Image").GetComponent<Image>().color = cat.mColor;
        go.transform.Find("Text").GetComponent<Text>().text = str;
        go.transform.Find("ButtonDel").GetComponent<Button>().onClick.AddListener(() => { OnClickDeleteItem(it); });

        // The type list is updated before its count label, which shows the list size.
        mLogByType[it.mType].Add(it);
        UpdateLogTypeCountValue(it);
    }

    private static void DeleteAll()
    {
        DeleteAllCategory();
    }

    /// <summary>
    /// The item leaves its category list, the global list and its type list before its row is
    /// destroyed, and the type count label is refreshed.
    /// </summary>
    private static void DeleteItem(Item it)
    {
        it.mCat.mLogs.Remove(it);
        mLogs.Remove(it);
        mLogByType[it.mType].Remove(it);
        UpdateLogTypeCountValue(it);
        it.Destroy();
    }

    /// <summary>
    /// Destroys every category row and every item row, then empties all the lists and resets each
    /// type count label to 0; the type filters in mShowLog are kept.
    /// </summary>
    private static void DeleteAllCategory()
    {
        foreach (var cat in mCategory.Values)
            cat.Destroy();
        mCategory.Clear();

        foreach (var it in mLogs)
            it.Destroy();
        mLogs.Clear();

        // Delete all the log
        foreach (eLogType t in Enum.GetValues(typeof(eLogType)))
            mLogByType[t].Clear();
        UpdateAllLogTypeCountValue();
    }

    /// <summary>
    /// A while loop is used because DeleteItem removes from cat.mLogs, which would break a foreach.
    /// Removing the name means a later log under it builds a new category.
    /// </summary>
    private static void DeleteCategory(Category cat)
    {
        while(cat.mLogs.Count > 0)
            DeleteItem(cat.mLogs[0]);
        cat.Destroy();
        mCategory.Remove(cat.mName);
    }

    private static void OnClick()
    {
        Close();
    }

    private static void OnClickDeleteItem(Item it)
    {
        DeleteItem(it);
    }
    
    private static void OnClickDeleteCategory(Category cat)
    {
        DeleteCategory(cat);
    }

    /// <summary>
    /// The global eye buttons apply to each category in turn; empty categories ignore them.
    /// </summary>
    private static void OnClickGlobalEye1()
    {
        foreach (var it in mCategory.Values)
            it.OnClicEye1();
    }

    private static void OnClickGlobalEye2()
    {
        foreach (var it in mCategory.Values)
            it.OnClicEye2();
    }

    private static void OnClickGlobalEyeOff()
    {
        foreach (var it in mCategory.Values)
            it.OnClicEyeOff();
    }

    private static void OnClickGlobalTextSizeDown()
    {
        foreach (var it in mCategory.Values)
            it.TextSizeDown();
    }

    private static void OnClickGlobalTextSizeUp()
    {
        foreach (var it in mCategory.Values)
            it.TextSizeUp();
    }

    /// <summary>
    /// The split between Cadre1, the log list, and Cadre2, the category panel, moves along x: 0.6
    /// when expanded and 0.765 when collapsed, leaving the list more width when the category
    /// buttons are hidden.
    /// </summary>
    private static void OnClickGlobalExpand()
    {
        mExpand = !mExpand;
        foreach (var it in mCategory.Values)
            it.Expand(mExpand);

        mGo.transform.Find("Cadre2").GetComponent<RectTransform>().anchorMin = mExpand == true ? new Vector2(0.6f, 0f) : new Vector2(0.765f, 0f);
        mGo.transform.Find("Cadre1").GetComponent<RectTransform>().anchorMax = mExpand == true ? new Vector2(0.6f, 1f) : new Vector2(0.765f, 1f);
    }

    /// <summary>
    /// Hides every category, then shows c again, so only c's items stay visible.
    /// </summary>
    private static void OnClickAlone1(Category c)
    {
        foreach (var it in mCategory.Values)
            it.OnClicEyeOff();
        c.OnClicEye1();
    }

    /// <summary>
    /// Fades every category, then restores c, so c stands out at full alpha while the others stay
    /// faded.
    /// </summary>
    private static void OnClickAlone2(Category c)
    {
        foreach (var it in mCategory.Values)
            it.OnClicEye2();
        c.OnClicEye1();
    }

    /// <summary>
    /// Flips the filter and dims the type button to 0.2 alpha when off; each category then
    /// re-applies its current state so Show checks the new filter value.
    /// </summary>
    private static void OnClickLog(eLogType type)
    {
        mShowLog[type] = !mShowLog[type];
        mGoLog[type].GetComponent<CanvasGroup>().alpha = mShowLog[type] == true ? 1f : 0.2f;
        foreach (var it in mCategory.Values)
            it.UpdateAllItemAspectByCurrentState();
    }


    public static void UpdateLogTypeCountValue(Item it)
    {
        mGoLog[it.mType].transform.Find("Text").GetComponent<Text>().text = string.Empty + mLogByType[it.mType].Count;
    }

    public static void UpdateAllLogTypeCountValue()
    {
        foreach (eLogType t in Enum.GetValues(typeof(eLogType)))
            mGoLog[t].transform.Find("Text").GetComponent<Text>().text = string.Empty + mLogByType[t].Count;
    }

    /// <summary>
    /// Reads the size of the type list; the list for each type is created by Init.
    /// </summary>
    public static int GetTypeCountValue(eLogType type)
    {
        if (mLogByType == null)
            return 0;
        return mLogByType[type].Count;
    }

    public static void Process()
    {

    }
}
