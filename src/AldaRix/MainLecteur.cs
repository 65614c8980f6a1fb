using UnityEngine;

using AldaRix;
using MimeVex;

/// <summary>
/// Start class of the player. MainLogicLecteur sets the Player mode first, so that the settings,
/// the log file and the managers that read the mode take the player's branch; localisation comes
/// before the UI builds its labels.
/// </summary>
public class MainLecteur : MonoBehaviour
{
	/// <summary>
	/// RegisteredUser asks for a login, RegisteredUserOrGuest also offers the guest button, and
	/// RealPlayer skips the login for the main menu.
	/// </summary>
	public enum ePlayerMode { RegisteredUser, RegisteredUserOrGuest, RealPlayer }

	public ePlayerMode playerMode = ePlayerMode.RegisteredUser;

	void Start()
	{
		CacheSystem.Cache.Init();
		MainLogicLecteur.Init(this.gameObject);
		Settings.Init();
		DebugLogManager.Init();
		Localisation.ReadLanguage();
		LogManager.Init(new Vector2(1280, 720), 50);
		DialogBox.Init(GameObject.Find("Canvas"), 100);
		RequestManager.Init();
		SkinManager.Init();

		LecteurVideoManager.Init();
		FoldersManager.Init();
		TagsManager.Init();
		InteractionsManager.Init();
		TextZoneClipManager.Init();
		MarkerManager.Init();
		ShapeManager.Init();
		WindowsManager.Init();

		Localisation.ReApplyLanguage();
		GA.OnEvent_Start();

		// Only asserts, exceptions and errors are forwarded to GA, as in the editor.
		Application.logMessageReceived += delegate(string logString, string stackTrace, LogType type)
		{
			if (type == LogType.Assert || type == LogType.Exception || type == LogType.Error)
				GA.OnEvent_Log(logString, stackTrace, type);
		};
	}

	void Update()
	{
		DebugLogManager.Process();
		LogManager.Process();
		MainLogicLecteur.Process();
		Data.GameData.Process();
		UsersResponsesManager.Process();
		FoldersManager.Process();
		LecteurVideoManager.Process();
		DialogBox.Process();
		RequestManager.Process();
		FTPManager.FTPManager.Process();
		WindowsManager.Process();
	}

	void OnGUI()
	{
		MainLogicLecteur.DrawGui();
	}

	void OnApplicationQuit()
	{
		MainLogicLecteur.OnQuit();
		DebugLogManager.OnQuit();
	}
}
