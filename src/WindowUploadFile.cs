/*
 * A window that lists remote content items as rows and downloads a chosen item into a local
 * folder. All state is static and shared by one registered instance. Start registers that instance
 * and calls Init, which wires the refresh and cancel buttons once. Open records the destination
 * folder and upload callback, then rebuilds the rows from SessionManager's content list. Clicking
 * a row downloads the file, first asking whether to overwrite if it already exists. Each row's
 * button tint shows whether the file is present locally. Close detaches the thumbnail callbacks
 * before closing.
 */
using UnityEngine;
using UnityEngine.UI;
using WindowsSystem;
using DaldeVio;
using System;
using static Webservice;
using UnityEngine.EventSystems;
using System.IO;
using DaldeVio.nsFileExplorer;
using MimeVex;


/// <summary>
/// WindowUploadFile
/// </summary>
public class WindowUploadFile : Window
{
    /// <summary>
    /// The one registered instance; every static method works through it.
    /// </summary>
    private static Window mBase;

    private static float mPercentSize = 0.95f;
	// Use this for initialization


	private void Start ()
    {
        // A second copy logs an error and returns without registering, so the static methods keep
        // using the first copy.
        if (mBase != null) { Debug.LogError("Il ne peut y avoir plusieurs instantiations d'un meme menu ! This windows will be ignored"); return; }
        base.Start();
        mBase = this;
        Init();
    }
	
	// Update is called once per frame
	private void Update () 
    {
        base.Update();
    }

    private static GameObject ButtonRefresh;

    private static GameObject mContentLayout;




    private static string mDestPath;
    private static Action<string, string> mCallbackUpload;

    public static void Init()
    {
        // A non-null ButtonRefresh means Init has already run, so Start and Open can both call it
        // without adding duplicate listeners.
        if (ButtonRefresh != null) { return; }

        // These paths must match the window's prefab hierarchy, or Find returns null and the
        // following lines throw.
        mContentLayout = mBase.mRoot.transform.Find("Window/Part2/Scroll View/Viewport/Content").gameObject;
        ButtonRefresh = mBase.mRoot.transform.Find("Window/BarreTop/buttons/Button_Refresh").gameObject;
        ButtonRefresh.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            // Refresh re-fetches the content list and then rebuilds the rows, whatever result the
            // fetch reports.
            SessionManager.GetContenusChutier(delegate (bool res)
            {
                UpdateDisplay();
            });
        });


        mBase.mRoot.transform.Find("Window/BarreDown/Button_CANCEL").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            Close();
        });
    }

    public static void Reset()
    {

    }

    



    /// <summary>
    /// Shows a progress dialog while downloading. Cancel stops the transfer if it has started.
    /// cbEnd(true) is called only when the result is not Error, so on failure the caller's
    /// follow-up steps are skipped.
    /// </summary>
    public static void Download(ContenuChutierEditeur c, string destPath, Action<bool> cbEnd)
    {
        FileRequestManager.cFileDownload fd = null;
        // fd is declared before the dialog so the Cancel handler can capture it; a Cancel that
        // arrives before FileDownload returns finds null and stops nothing.
        DialogBox.DialogBoxItem dlg = DialogBox.Open(DialogBox.eType.MessageProgressOkCancel, DialogBox.eInfoType.Information, delegate (DialogBox.eResponse rep, object[] parametres)
        {
            switch (rep)
            {
                case DialogBox.eResponse.OK:

                    break;
                case DialogBox.eResponse.CANCEL:
                    if (fd != null)
                        fd.Stop();
                    break;
            }
        }, Localisation.GetString("Dialog_MSG_020"), Path.GetFileNameWithoutExtension(destPath));

        fd = FileRequestManager.FileDownload("http://" + Settings.HostServer + "/" + c.path, destPath, false, delegate (FileRequestManager.eRequestResult result, string err)
        {
            if (result != FileRequestManager.eRequestResult.Error)
            {
                // The progress dialog type is expected to expose an Image as mCustomObj; its fill
                // amount is used as the progress bar.
                Image img = (Image)dlg.mCustomObj;
                img.fillAmount = 1f;
                if (cbEnd != null)
                {
                    cbEnd(true);
                }
            }
            else
            {
                Debug.Log("Error Download: " + err);
            }

            // The dialog is closed and the file explorer refreshed on success and on error alike.
            dlg.Close();
            FileExplorer.UpdateAll(false);

        }, delegate (float partProgress, float fileTotalProgress)
        {
            Image img = (Image)dlg.mCustomObj;
            // Progress is shown from the whole-file figure, not from the partial one.
            img.fillAmount = fileTotalProgress;
        });
    }

    public static void AddItem(ContenuChutierEditeur c)
    {
        GameObject go = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/ContentRemoteFile"));
        go.name = "Item";
        go.transform.SetParent(mContentLayout.transform);
        go.UITools_ResetScale();

        go.transform.Find("LineOfFileList/TextZone/TextTitre").GetComponent<Text>().text = c.nom;
        go.transform.Find("LineOfFileList/TextZone/TextDesc").GetComponent<Text>().text = c.description;
        go.transform.Find("LineOfFileList/Date/Text").GetComponent<Text>().text = c.dateModification;
        


        // The local file name is the item's name plus the extension of its remote path. For
        // example, mDestPath "D:/Data", nom "Intro" and path "media/a.mp4" give
        // "D:/Data/Intro.mp4".
        string destPath = mDestPath + "/" + c.nom + Path.GetExtension(c.path);

        // Names that would resolve outside mDestPath, such as ones containing "..", are rejected
        // and the half-built row is destroyed.
        if (!IsInsideFolder(mDestPath, destPath))
        {
            Debug.LogError("Invalid file name: " + c.nom);
            DestroyImmediate(go);
            return;
        }

        


        if (File.Exists(destPath))
        {
            // A green tint means the file already exists locally and a grey tint means it does
            // not; the download callbacks below repeat this check afterwards.
            go.transform.Find("LineOfFileList/Button").GetComponent<Image>().color = new Color32(143, 188, 156, 255);
        }
        else
        {
            go.transform.Find("LineOfFileList/Button").GetComponent<Image>().color = new Color32(186, 186, 186, 255);
        }


        if (c.tex != null)
        {
            Sprite s = Sprite.Create(c.tex, new Rect(0, 0, c.tex.width, c.tex.height), new Vector2(0, 0));
            go.transform.Find("LineOfFileList/Image").GetComponent<Image>().sprite = s;
            go.transform.Find("LineOfFileList/Image").GetComponent<Image>().preserveAspect = true;
        }

        // Sets the thumbnail later if the texture arrives after the row is built. Close sets this
        // callback back to null.
        c.callbackOnThumbBecomeReady = delegate ()
        {
            Sprite s = Sprite.Create(c.tex, new Rect(0, 0, c.tex.width, c.tex.height), new Vector2(0, 0));
            go.transform.Find("LineOfFileList/Image").GetComponent<Image>().sprite = s;
            go.transform.Find("LineOfFileList/Image").GetComponent<Image>().preserveAspect = true;
        };

        go.transform.Find("LineOfFileList/Button").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            if (File.Exists(destPath))
            {
                // The file already exists, so the user must confirm the overwrite; Cancel does
                // nothing.
                WindowDialog.Open(WindowDialog.eType.EcraserFichier, delegate (DialogBox.eResponse rep2, object[] parametres2)
                {
                    switch (rep2)
                    {
                        case DialogBox.eResponse.OK:

                            try
                            {
                                // Closes open players and clears the explorer selection before
                                // deleting the file.
                                FileExplorer.mInstanceFileExplorer.CloseAllToolPlayer();
                                if (FileExplorer.mInstanceFileExplorer.mSelectedItemFileList != null)
                                {
                                    FileExplorer.mInstanceFileExplorer.mSelectedItemFileList.Select(false);
                                }
                                File.Delete(destPath);
                            }
                            catch(Exception e)
                            {
                                Debug.LogError(e.Message);
                                DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_MSG_010"));
                                // If deletion throws, an error dialog is shown and the break skips
                                // the wait and the download.
                                break;
                            }


                            // Polls until the deleted file is really gone. The second delegate
                            // receives whether that happened, and the file is downloaded again
                            // only if it did.
                            AsynchronousTaskManager.WaitTrue(5, delegate ()
                            {
                                if (!File.Exists(destPath))
                                {
                                    return true;
                                }
                                return false;
                            },
                            delegate (bool r)
                            {
                                if (r)
                                {
                                    Download(c, destPath, delegate (bool res)
                                    {

                                        if (mCallbackUpload != null)
                                        {
                                            // The callback receives the remote URL and the local
                                            // path of the file just downloaded.
                                            mCallbackUpload("http://" + Settings.HostServer + "/" + c.path, destPath);
                                        }

                                        if (File.Exists(destPath))
                                        {
                                            go.transform.Find("LineOfFileList/Button").GetComponent<Image>().color = new Color32(143, 188, 156, 255);
                                        }
                                        else
                                        {
                                            go.transform.Find("LineOfFileList/Button").GetComponent<Image>().color = new Color32(186, 186, 186, 255);
                                        }
                                    });
                                }
                                else
                                {
                                    DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, null, Localisation.GetString("Dialog_MSG_010"));
                                }
                            });




                            break;
                        case DialogBox.eResponse.CANCEL:

                            break;
                    }
                });
            }
            else
            {
                Download(c, destPath, delegate (bool res)
                {
                    if (mCallbackUpload != null)
                    {
                        mCallbackUpload("http://" + Settings.HostServer + "/" + c.path, destPath);
                    }

                    if (File.Exists(destPath))
                    {
                        go.transform.Find("LineOfFileList/Button").GetComponent<Image>().color = new Color32(143, 188, 156, 255);
                    }
                    else
                    {
                        go.transform.Find("LineOfFileList/Button").GetComponent<Image>().color = new Color32(186, 186, 186, 255);
                    }
                });
            }
        });


        go.SetActive(true);
        go.UITools_ResetScale();
    }

    /// <summary>
    /// Resolves both paths and requires the file to lie strictly below the folder. The trailing
    /// separator on root stops "D:/Data2/x" from matching folder "D:/Data". The length check
    /// rejects the folder itself. Invalid paths that make GetFullPath throw count as outside.
    /// </summary>
    private static bool IsInsideFolder(string folder, string path)
    {
        try
        {
            string root = Path.GetFullPath(folder + "/");
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.Ordinal) && full.Length > root.Length;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static void UpdateDisplay()
    {
        // DestroyImmediate lowers childCount at once; a deferred Destroy would leave the count
        // unchanged and the loop would never end.
        while (mContentLayout.transform.childCount > 0)
            DestroyImmediate(mContentLayout.transform.GetChild(0).gameObject);

        // With no content list, the window stays empty.
        if (SessionManager.mContenusChutierList == null)
            return;


        foreach (ContenuChutierEditeur c in SessionManager.mContenusChutierList)
        {
            AddItem(c);
        }
    }


    public static bool IsOpen()
    {
        return mBase.IsOpen();
    }

    /// <summary>
    /// The destination and callback are stored before UpdateDisplay because AddItem reads both
    /// while building rows.
    /// </summary>
    public static void Open(string destPath, Action cb, Action<string, string> cbUpload)
    {
        mCallbackUpload = cbUpload;

        mDestPath = destPath;

        Init();
        UpdateDisplay();
        mBase.Open(cb, 0.3f);
    }

    /// <summary>
    /// Clears each item's thumbnail callback so that late thumbnails no longer update rows of the
    /// closed window.
    /// </summary>
    public static void Close(Action cb = null)
    {
        if (SessionManager.mContenusChutierList != null)
        {
            foreach (ContenuChutierEditeur c in SessionManager.mContenusChutierList)
            {
                c.callbackOnThumbBecomeReady = null;
            }
        }

        mBase.Close(cb, 0.3f);
    }

    public static void Show(bool show)
    {
        mBase.Show(show);
    }

    
}
