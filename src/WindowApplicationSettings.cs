/*
 * A settings window for the user data folder and the video export GOP size, attached to a scene
 * object and extending WindowsSystem.Window. The first instance to reach Start becomes the static
 * mBase; any later one logs an error and skips base.Start. Open calls Init every time, which
 * reloads both fields from MimeVex.Settings and replaces the two button handlers. Validate saves
 * both values only when the folder exists and the user confirms. The static methods use mBase, so
 * they need Start to have run first.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class WindowApplicationSettings : WindowsSystem.Window
{
    private static WindowsSystem.Window mBase;
    
    private static GameObject ButtonFermer;
    private static GameObject ButtonValider;

    private static float mPercentSize = 0.95f;

    // Start is called before the first frame update
    void Start()
    {
        // Keeps the first instance as the only one the static methods drive.
        if (mBase!=null)
        {
            Debug.LogError("Il ne peut y avoir plusieurs instantiations d'un meme menu ! This windows will be ignored");
            return;
        }
        base.Start();

        mBase = this;
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }

    public static void Init()
    {
        ButtonFermer = mBase.mRoot.transform.Find("Window/Down/buttons/Button_Close").gameObject;
        ButtonValider = mBase.mRoot.transform.Find("Window/Down/buttons/Button_Valider").gameObject;

        // ----
        GameObject textField = mBase.mRoot.transform.Find("Window/Middle/line_DataPath/InputField").gameObject;
        // Init du texte
        textField.GetComponent<InputField>().onEndEdit.RemoveAllListeners();
        textField.GetComponent<InputField>().text = MimeVex.Settings.UserDataPath;
        textField.GetComponent<InputField>().onEndEdit.AddListener(delegate (string str)
        {   
        });
        // Strips leading spaces as the user types, e.g. "  abc" gives n = 2 and "abc". Setting the
        // text fires this handler again, but it then finds no leading space and changes nothing.
        textField.GetComponent<InputField>().onValueChanged.AddListener(delegate (string str)
        {
            int n = 0;
            while (str.Length>0 && str[0]==' ')
            {
                str = str.Substring(1);
                n++;
            }
            if (n > 0)
            {
                textField.GetComponent<InputField>().text = str;
            }
        });
        // ----
        textField = mBase.mRoot.transform.Find("Window/Middle/line_GOP/InputField").gameObject;
        // Init du texte
        textField.GetComponent<InputField>().onEndEdit.RemoveAllListeners();
        // The current GOP size is shown as its integer text.
        textField.GetComponent<InputField>().text = MimeVex.Settings.UserVideoExportFfmpegGopSize+"";
        textField.GetComponent<InputField>().onEndEdit.AddListener(delegate (string str)
        {
        });
        textField.GetComponent<InputField>().onValueChanged.AddListener(delegate (string str)
        {
        });
        // ----

        ButtonFermer.GetComponent<Button>().onClick.RemoveAllListeners();
        ButtonFermer.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            Close();
        });

        ButtonValider.GetComponent<Button>().onClick.RemoveAllListeners();
        ButtonValider.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            string s = mBase.mRoot.transform.Find("Window/Middle/line_DataPath/InputField").GetComponent<InputField>().text;
            // Text that is not an integer falls back to 20.
            int gop = 20;
            if (!int.TryParse(mBase.mRoot.transform.Find("Window/Middle/line_GOP/InputField").GetComponent<InputField>().text,out gop))
                gop = 20;

            // Settings change only after the folder check passes and the user answers OK; Cancel
            // leaves the settings unchanged and the window open.
            if (Directory.Exists(s))
            {
                DialogBox.Open(DialogBox.eType.MessageOkCancel, DialogBox.eInfoType.Warning, delegate (DialogBox.eResponse rep2, object[] parametres2)
                {
                    switch (rep2)
                    {
                        case DialogBox.eResponse.OK:
                            MimeVex.Settings.UserDataPath = s;
                            MimeVex.Settings.UserVideoExportFfmpegGopSize = gop;
                            Close();
                            break;
                        case DialogBox.eResponse.CANCEL:
                            break;
                    }
                }, (Localisation.GetString("Dialog_MSG_021", false))
                );
            }
            else
            {
                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Warning, delegate (DialogBox.eResponse rep2, object[] parametres2)
                {
                    switch (rep2)
                    {
                        case DialogBox.eResponse.OK:
                            break;
                    }
                }, (Localisation.GetString("Dialog_MSG_022", false))
                );

            }
        });
    }

    public static void Reset()
    {
    }

    public static bool IsOpen()
    {
        return mBase.IsOpen();
    }

    /// <summary>
    /// Because Init runs here on every Open, edits left unsaved in an earlier session are replaced
    /// by the stored settings.
    /// </summary>
    public static void Open(System.Action cb)
    {
        Init();
        mBase.Open(cb, 0.3f);
    }

    public static void Close(System.Action cb = null)
    {
        mBase.Close(cb, 0.3f);
    }

    public static void Show(bool show)
    {
        mBase.Show(show);
    }
}
