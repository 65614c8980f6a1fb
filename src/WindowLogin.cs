/*
 * A login window that prefills the username and password from PlayerPrefs. It saves both when
 * Enter is clicked and forwards the login or guest choice to EventsManagerLecteur. The scene
 * instance registers as mBase in Start. Init wires everything once, and Open calls Init again
 * before filling in the fields.
 */
using UnityEngine;
using AldaRix;
using WindowsSystem;
using UnityEngine.UI;

public class WindowLogin :  Window{

	private static float mPercentSize = .95f;
	private static Window mBase;
	private static GameObject ButtonEnter;
	private static GameObject ButtonGuest;

	private static GameObject mContentLayout;
	private static System.Action mEndCallback;

	private static InputField mField_Username;
	private static InputField mField_Password;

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
		// A non-null ButtonEnter means the window is already wired. This guard lets Open call Init
		// without adding duplicate listeners.
		if (ButtonEnter != null) return;
		ButtonEnter = mBase.mRoot.transform.Find("Image/ButtonEnter").gameObject;
		ButtonGuest = mBase.mRoot.transform.Find("Image/ButtonGuest").gameObject;
		mField_Username = mBase.mRoot.transform.Find("Image/InputFieldUsername").GetComponent<InputField>();
		mField_Password = mBase.mRoot.transform.Find("Image/InputFieldPassword").GetComponent<InputField>();
		ButtonEnter.GetComponent<Button>().onClick.AddListener(delegate() {
		
			// Both fields are saved before the login event fires, so the next Open prefills them
			// even if this login fails.
			PlayerPrefs.SetString("LastUsername", mField_Username.text);
			PlayerPrefs.SetString("LastUserPassword", mField_Password.text);

			EventsManagerLecteur.OnUserClicLogin(mField_Username.text, mField_Password.text);
		});

		// The guest button is visible only in RegisteredUserOrGuest mode. Because of the guard
		// above, this check runs only once.
		ButtonGuest.SetActive(MimeVex.MainLogicBase.mMain.GetComponent<MainLecteur>().playerMode == MainLecteur.ePlayerMode.RegisteredUserOrGuest);
		ButtonGuest.GetComponent<Button>().onClick.AddListener(delegate()
		{

			EventsManagerLecteur.OnUserClicLoginGuest();
		});
	}

	public static void Reset()
	{
	}

	public static void Open(System.Action cb = null)
	{
		Init();
		// Fields fall back to empty strings when nothing has been stored yet.
		mField_Username.text = PlayerPrefs.GetString("LastUsername", string.Empty);
		mField_Password.text = PlayerPrefs.GetString("LastUserPassword", string.Empty);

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
