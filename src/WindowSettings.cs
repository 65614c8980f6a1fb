/*
 * A settings window for the server address, with a version label and a full reset. The scene
 * instance registers as mBase in Start, and Init wires the buttons once. Open reloads the address
 * from Settings each time. Apply trims the address, stores it in PlayerPrefs and shows a dialog
 * that returns to the login window. Cancel returns to login without saving.
 */
using UnityEngine;
using AldaRix;
using WindowsSystem;
using UnityEngine.UI;

public class WindowSettings :  Window {

	private static float mPercentSize = .95f;
	private static Window mBase;
	private static GameObject ButtonApply;
	private static GameObject ButtonCancel;
	private static GameObject ButtonResetUsers;
	private static GameObject ButtonResetContents;
	private static GameObject ButtonResetAll;
	private static Text Text_Version;

	private static System.Action mEndCallback;

	private static InputField mField_ServerIP;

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
	
	// Update is called once per frame
	void Update () {	
		base.Update();
	}

	public static void Init()
	{
		// A non-null ButtonApply means the window is already wired, so the repeat Init from Open
		// adds no extra listeners.
		if (ButtonApply != null) return;
		ButtonApply = mBase.mRoot.transform.Find("Image/Buttons/ButtonApply").gameObject;
		ButtonCancel = mBase.mRoot.transform.Find("Image/Buttons/ButtonCancel").gameObject;
		ButtonResetAll = mBase.mRoot.transform.Find("Image/Buttons/ButtonReset").gameObject;
		mField_ServerIP = mBase.mRoot.transform.Find("Image/InputFieldIPServer").GetComponent<InputField>();
		Text_Version = mBase.mRoot.transform.Find("Image/Text_Version").GetComponent<Text>();

		Text_Version.text = "v" + MimeVex.Settings.LECTEUR_VERSION;

		ButtonApply.GetComponent<Button>().onClick.AddListener(delegate() {

			// Trailing slashes and backslashes are stripped one at a time: "abc/\/" becomes "abc".
			// Empty text stays empty.
			while (mField_ServerIP.text.Length > 0 && (mField_ServerIP.text[mField_ServerIP.text.Length-1]=='/' || mField_ServerIP.text[mField_ServerIP.text.Length-1]=='\\'))
			{
				mField_ServerIP.text = mField_ServerIP.text.Substring(0, mField_ServerIP.text.Length-1);				
			}

			PlayerPrefs.SetString("HostServer", mField_ServerIP.text);

			
			// Closing the dialog closes the current windows and reopens login.
			DialogBox.Open(DialogBox.eType.Message, DialogBox.eInfoType.Error, delegate(DialogBox.eResponse rep2, object[] parametres2) { 
				WindowsManager.CloseCurrentWindows();
				WindowsManager.OpenWindow(WindowsManager.eWindow.Login);

			},  Localisation.GetString("Dialog_ERROR_018"));
		});
		// Cancel leaves the typed address unsaved, and the next Open overwrites it from Settings.
		ButtonCancel.GetComponent<Button>().onClick.AddListener(delegate() {

			WindowsManager.CloseCurrentWindows();
			WindowsManager.OpenWindow(WindowsManager.eWindow.Login);

		});
		ButtonResetAll.GetComponent<Button>().onClick.AddListener(delegate()
		{
			EventsManagerLecteur.OnUserClicReset();
		});
	}

	public static void Reset()
	{
	}

	public static void Open(System.Action cb = null)
	{
		Init();
		mField_ServerIP.text = MimeVex.Settings.HostServer;
		mBase.Open(cb, 0.3f);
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
