using UnityEngine;
using WindowsSystem;
using System;


using System.Text;//StringBuilder

using UnityEngine.Events;//unityAction

using RenderHeads.Media.AVProVideo;
using UnityEngine.UI;
using UnityEngine.Networking;

using MimeVex;

//----------------------------
public class WindowAbout : Window
{
    /// <summary>
    /// The single live instance; the static methods all go through it and throw if no instance has
    /// started.
    /// </summary>
    public static Window mBase;

    // Variables
    static GameObject ButtonFermer;
    static GameObject ButtonValider;
    static float mPercentSize = 0.95f;
    
    // Mono
    protected new void Start()
    {
        if (mBase != null)
        {
            Debug.LogError("Il ne peut y avoir plusieurs instantiations d'un meme menu ! This windows will be ignored");
            // A second instance returns before base.Start, so it is never set up and mBase keeps
            // the first one.
            return; //it's needle to have only one instantiation of this menu
        }
        
        base.Start();
        mBase = this;
    }


    //-----------------
    // Update is called once per frame
    protected new void Update()
    {
        base.Update();
    }
    
    //-----------------
    public static void Init()
    {
        //execute once
        if (ButtonFermer != null) return;

        //--Setup Buttons
        ButtonFermer = mBase.mRoot.transform.Find("Window/Down/buttons/Button_Close").gameObject;
        // ButtonFermer being non-null marks Init as done, so the listener is added only once.
        ButtonValider = mBase.mRoot.transform.Find("Window/Down/buttons/Button_Valider").gameObject;
        mBase.mRoot.transform.Find("Window/Middle/TextB").GetComponent<Text>().text = "v" + Settings.EDITOR_VERSION;

        ButtonFermer.GetComponent<Button>().onClick.AddListener(delegate { Close(); });

    }//---fct Init

    //-----------------
    public static void Reset()
    {
    }//---fct Reset

    static public bool IsOpen()
    {
        return mBase.IsOpen();
    }//---fct IsOpen

    //-----------------
    static public void Open(Action cb)
    {
        // Init runs on every Open but does its work only once; the 0.3 is passed to the base
        // window's Open and Close.
        Init();//force init

        mBase.Open(cb, 0.3f);
    }//---fct Open

    //-----------------
    static public void Close(Action cb = null)
    {
        mBase.Close(cb, 0.3f);
    }//---fct Close

    //-----------------
    static public void Show(bool show)
    {
        mBase.Show(show);
    }//---fct Show

}//---class
