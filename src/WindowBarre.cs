/*
 * Runs the application's top menu bar as a single window whose state lives in static fields, so
 * other code can drive it without holding an instance. The first instance to start registers
 * itself in mBase and calls Init, which finds the button objects under mRoot and routes their
 * clicks to the reader event handlers. Open, Close, Show and the ShowButton methods all act
 * through these static references.
 */
using UnityEngine;
using UnityEngine.UI;

public class WindowBarre : WindowsSystem.Window
{
    /// <summary> Reference vers le parent WindowsSystem.Window du gameobject </summary>
    private static WindowsSystem.Window mBase; 

    private static GameObject ButtonLogout;     // Deconnexion
    private static GameObject ButtonQuit;       // Quit apllication
    private static GameObject ButtonSettings;   // Ouverture du menu de parametrage
    private static GameObject ButtonDebug;      // Ouverture du menu de debug
    private static GameObject ButtonMenu;       // Ouverture du menu principa
    private static GameObject ButtonHelp;       // Aide

    /// <summary> Callback to call on close. </summary>
    private static System.Action mEndCallback;


    private void Start()
    {
        // A later copy logs an error and returns before base.Start, so it never replaces the
        // registered window and never sets up its own buttons.
        if (mBase != null)  
        {          
            Debug.LogError("Il ne peut y avoir plusieurs instantiations d'un meme menu ! This windows will be ignored");
            return;
        }

        base.Start();

        mBase = this;
        Init();
    }

    private void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Initialisation des boutons contenus dans la barre de menus
    /// </summary>
    public static void Init()
    {
        // ButtonSettings is the marker that Init already ran, so the Init call inside Open does
        // not find the buttons again or add a second click listener to each one.
        if (ButtonSettings != null) return;

        // Paths are relative to mRoot; if one is missing, Transform.Find returns null and reading
        // gameObject throws, which stops Init before any listener is attached.
        ButtonSettings = mBase.mRoot.transform.Find("HorizontalLayer/Right/Button_Settings").gameObject;
        ButtonLogout = mBase.mRoot.transform.Find("HorizontalLayer/Right/Button_Logout").gameObject;
        ButtonQuit = mBase.mRoot.transform.Find("HorizontalLayer/Right/Button_Quit").gameObject;
        ButtonDebug = mBase.mRoot.transform.Find("HorizontalLayer/Right/Button_Debug").gameObject;
        ButtonMenu = mBase.mRoot.transform.Find("HorizontalLayer/Button_Menu").gameObject;
        ButtonHelp = mBase.mRoot.transform.Find("HorizontalLayer/Right/Button_Help").gameObject;

        ButtonSettings.GetComponent<Button>().onClick.AddListener(() =>
        {
            AldaRix.EventsManagerLecteur.OnClicBarreSettings();
        });

        ButtonLogout.GetComponent<Button>().onClick.AddListener(() =>
        {
            AldaRix.EventsManagerLecteur.OnClicBarreLogout();
        });

        ButtonQuit.GetComponent<Button>().onClick.AddListener(() =>
        {
            AldaRix.EventsManagerLecteur.OnClicBarreQuit();
        });

        ButtonDebug.GetComponent<Button>().onClick.AddListener(() =>
        {
            AldaRix.EventsManagerLecteur.OnClicBarreDebug();
        });

        ButtonMenu.GetComponent<Button>().onClick.AddListener(() =>
        {
            AldaRix.EventsManagerLecteur.OnClicBarreMenu();
        });

        ButtonHelp.GetComponent<Button>().onClick.AddListener(() =>
        {
            AldaRix.EventsManagerLecteur.OnClicBarreHelp();
        });
    }

    /// <summary>
    /// Like the other ShowButton methods, this needs Init to have run first, through Start or Open,
    /// or the cached button field is still null.
    /// </summary>
    public static void ShowButtonQuit(bool show)
    {
        ButtonQuit.SetActive(show);
    }

    public static void ShowButtonLogout(bool show)
    {
        ButtonLogout.SetActive(show);
    }

    public static void ShowButtonMenu(bool show)
    {
        ButtonMenu.SetActive(show);
    }

    public static void ShowButtonSettings(bool show)
    {
        ButtonSettings.SetActive(show);
    }



    /// <summary>
    /// Reset 
    /// </summary>
    public static void Reset()
    {

    }

    /// <summary>
    /// Open.
    /// </summary>
    /// <param name="cb">Callback.</param>
    public static void Open(System.Action cb = null)
    {
        Init();

        // The caller's callback does not run when the window opens; the window gets an empty
        // delegate, and the stored callback only runs later, from Close.
        mEndCallback = cb;
        mBase.Open(delegate ()
        {
        }, 0.3f);
    }

    /// <summary>
    /// Close.
    /// </summary>
    /// <param name="cb">Callback.</param>
    public static void Close(System.Action cb = null)
    {
        // The stored callback runs before the close starts and is never cleared, so each later
        // Close runs it again until another Open replaces it.
        if (mEndCallback != null) mEndCallback();
        mBase.Close(cb, 0.3f);
    }

    /// <summary>
    /// Show.
    /// </summary>
    /// <param name="show">If set to <c>true</c> show.</param>
    public static void Show(bool show)
    {
        mBase.Show(show);
    }


    private static float mPercentSize = 0.95f;

}
