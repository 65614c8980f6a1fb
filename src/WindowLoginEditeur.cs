/*
 * Runs the login window as a scene component whose single instance is kept in a static field, so
 * static calls can reach it from anywhere. Start registers the first instance and runs Init. Init
 * finds the buttons and fields under mRoot and attaches their listeners once. Open reloads saved
 * credentials from PlayerPrefs into the fields. The connect button saves them back and closes the
 * window when SessionManager.Login reports success.
 */
using UnityEngine;
using DaldeVio;
using UnityEngine.UI;

public class WindowLoginEditeur : WindowsSystem.Window
{
    static private WindowsSystem.Window mBase;
    //--------------------------------------------
    const float mPercentSize = 0.95f;
    static private InputField mField_Username;
    static private InputField mField_Password;
    //--------------------------------------------
    static private GameObject ButtonConnecter;
    static private GameObject ButtonClose;
    static private GameObject ButtonCreerCompte;

    //--------------------------------------------
    // system
    //--------------------------------------------
    void Start()
    {
        // A second instance logs an error and returns before base.Start, leaving mBase pointing at
        // the first instance.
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
        // ButtonClose is only ever set by this method, so a non-null value means the listeners are
        // already attached. Open can therefore call Init on every opening without stacking
        // duplicate handlers.
        if (ButtonClose != null)
        {
            return;
        }
        ButtonConnecter = mBase.mRoot.transform.Find("Window/PartLeft/ButtonConnecter").gameObject;
        ButtonCreerCompte = mBase.mRoot.transform.Find("Window/PartLeft/ButtonCreerCompte").gameObject;
        ButtonClose = mBase.mRoot.transform.Find("Window/PartRight/ButtonClose").gameObject;

        mField_Username = mBase.mRoot.transform.Find("Window/PartLeft/InputFieldUsername").GetComponent<InputField>();
        mField_Password = mBase.mRoot.transform.Find("Window/PartLeft/InputFieldPassword").GetComponent<InputField>();

        ButtonClose.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            Close();
        });

        ButtonConnecter.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            PlayerPrefs.SetString("LoginEditeur", mField_Username.text);
            PlayerPrefs.SetString("PasswordEditeur", mField_Password.text);
            SessionManager.Login(mField_Username.text, mField_Password.text,
            delegate (bool res, UserDesc ud)
            {
                if (res == true)
                {
                    Close();
                }
                else
                {

                }
            });
        });
    }

    public static void Reset()
    {
    }

    //--------------------------------------------
    static public bool IsOpen() { return mBase.IsOpen(); }
    static public void Open(System.Action cb)
    {
        // Init reads mBase.mRoot, so Open works only after Start has run on the registered
        // instance.
        Init();
        mField_Username.text = PlayerPrefs.GetString("LoginEditeur");
        mField_Password.text = PlayerPrefs.GetString("PasswordEditeur");
        mBase.Open(cb, 0.3f);
    }
    static public void Close(System.Action cb = null)
    {
        mBase.Close(cb, 0.3f);
    }
    static public void Show(bool show) { mBase.Show(show); }
}
