/*
 * Builds the main menu as a scroll list of ItemMenu objects, one per content entry. The entries
 * come from the user's content list and the internal content list, both filtered by the theme
 * selected in FoldersManager. The scene instance registers as mBase in Start, and Init caches the
 * layout that UpdateDisplay clears and refills. Open refreshes the folders first, then the list,
 * then animates the window in.
 */
using System.Collections.Generic;
using UnityEngine;
using AldaRix;
using WindowsSystem;

public class WindowMenuPrincipal :  Window{

	private static float mPercentSize = .95f;
	private static Window mBase;


	private static GameObject mContentLayout;
	private static System.Action mEndCallback;

	void Start () {	
		if (mBase != null)
		{
			Debug.LogError("Il ne peut y avoir plusieurs instantiations d'un meme menu ! This windows will be ignored");	
			return;
		}
		base.Start();
		
		mBase = this;
		Init();
	}

    void Update()
    {
        base.Update();
    }
	
	public static void Init()
	{
		// Unlike the other windows, Init has no early return; calling it again only re-resolves
		// this reference.
		mContentLayout = mBase.mRoot.transform.Find("Scroll View/Viewport/Content/ContentLayout").gameObject;	
	}

	public static void Reset()
	{
	}

	/// <summary>
	/// Creates one menu item from the prefab, named "ItemMenu_" plus the content code. It links the
	/// item back through c.mItemMenu, so the content record can reach its menu entry. The scale is
	/// reset both after parenting and after activation.
	/// </summary>
	public static void AddItem(ContentSystem.ContentDesc c)
	{	
		
		GameObject thumb = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/ItemMenu"));
		thumb.name = "ItemMenu_" + c.code;
		thumb.transform.SetParent(mContentLayout.transform);
		UITools.ResetScale(thumb);

        ItemMenu itemMenu = thumb.GetComponent<ItemMenu>();
        itemMenu.Init();
        itemMenu.SetContentDesc(c);
		itemMenu.mNeedUpdateThumb = true;
        itemMenu.UpdateDisplay();

        c.mItemMenu = itemMenu;
		
        thumb.SetActive(true);

		UITools.ResetScale(thumb);
	}

    public static void UpdateDisplay()
    {
        List<ContentSystem.ContentDesc> contentListFromUser = UsersManager.GetUserContentList();
        List<ContentSystem.ContentDesc> contentListInternal = InternalContentManager.GetInternalContentList();

        // DestroyImmediate removes the child at once, so childCount drops on every pass. A
        // deferred Destroy would leave the count unchanged and the loop would never end.
        while (mContentLayout.transform.childCount > 0)
        {
            GameObject.DestroyImmediate(mContentLayout.transform.GetChild(0).gameObject);
        }
        
        // User contents are skipped when an internal content has the same code, so the internal
        // one wins. For example, if the user has A and B and the internal list has B, the menu
        // shows A from the user list, then B from the internal list.
        foreach (ContentSystem.ContentDesc c in contentListFromUser)
        {
            if (FoldersManager.IsSelectedTheme(c.theme, c.subTheme) == true)
            {
                if (ExistContentWithGivenCode(contentListInternal, c.code) == false)
                { 
                     AddItem(c);
                 }
            }
        }

        foreach (ContentSystem.ContentDesc c in contentListInternal)
        {
            if (FoldersManager.IsSelectedTheme(c.theme, c.subTheme) == true)
            {
                AddItem(c);
            }
        }

    }

    /// <summary>
    /// A linear scan that uses string equality on code; an empty list returns false.
    /// </summary>
    static public bool ExistContentWithGivenCode( List<ContentSystem.ContentDesc> list, string code)
    {
        foreach (ContentSystem.ContentDesc c in list)
        {
            if (c.code == code)
                return true;
        }
        return false;
    }

	public static void Open(System.Action cb = null)
	{
		FoldersManager.UpdateDisplay();
		UpdateDisplay();
		// The wrapper checks for null, so Open can be called without a callback.
		mBase.Open(delegate
		{
			if (cb != null) cb();
		}, 0.3f);
	}

	public static void Close(System.Action cb = null)
	{
		if (mEndCallback != null) mEndCallback();

		mBase.Close(cb, 0.3f );
	}

	public static void Show(bool show)
	{
		mBase.Show(show);
	}

}
