/*
 * Static front end for a file-browser window built from a prefab. Init must run once before Open
 * or Close, because both animate the window that Init finds and hides. Open stores the two
 * callbacks, and the receiver component forwards submit and cancel to onSubmit and onCancel, which
 * invoke them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FileBrowserManager
{    
    static GameObject mRoot;
    static GameObject mGo;

    static GameObject mOpenWin;
    //--
    static System.Action<string[]> mOnValidate;
    static System.Action mOnCancel;

    //----
    public FileBrowserManager()
    {
    }

    public static void Init(GameObject root)
    {
        mRoot = root;
        mGo = GameObject.Instantiate(Resources.Load<GameObject>("FileBrowserManager/FileBrowserManager"));
        mGo.transform.SetParent(mRoot.transform);
        UITools.ResetScale(mGo);
        UITools.SetPosition(mGo, 0f, 0f);
        mGo.SetActive(true);
        mOpenWin = mGo.transform.Find("FileBrowser_Open").gameObject;
        mOpenWin.SetActive(false);
    }

    public static void Process()
    {
    }

    public static void Open(System.Action<string[]> _onValidate, System.Action _onCancel)
    {        
        mOnValidate = _onValidate;
        mOnCancel = _onCancel;

        UITools.ShowFadingAnimated(mOpenWin,true,0.5f, null);
    }

    public static void Close()
    {
        UITools.ShowFadingAnimated(mOpenWin, false, 0.5f, null);
    }

    /// <summary>
    /// Wraps the single submitted string in a one-element array; the window stays open until Close
    /// is called.
    /// </summary>
    public static void onSubmit(string str)
    {
        string[] paths = new string[1];
        paths[0] = str;
        if (mOnValidate != null)
            mOnValidate(paths);
    }

    public static void onCancel()
    {
        if (mOnCancel != null)
            mOnCancel();
    }
}
