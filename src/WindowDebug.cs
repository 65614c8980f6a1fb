/*
 * A debug panel that shows three scrolling text areas: the state of every content pack and its
 * files, the user list, and a mix of paths, tags, response-manager dumps and captured errors. One
 * scene instance registers itself as mBase in Start, and every static method then works through
 * it. Init finds the text fields by hierarchy path, wires the update button and starts capturing
 * errors through HandleLog into a session-long buffer. The panels are only rebuilt when
 * UpdateDisplay runs, which happens on Open and on each click of the update button. The text uses
 * Unity rich-text color tags throughout.
 */
using System.Collections.Generic;
using UnityEngine;
using MimeVex;
using AldaRix;
using WindowsSystem;
using UnityEngine.UI;
using System;

public class WindowDebug :  Window{

	private static float mPercentSize = .95f;
	/// <summary>
	/// The single live instance that every static method forwards to; those methods throw until a
	/// Start has set it.
	/// </summary>
	private static Window mBase;
	private static GameObject ButtonUpdate;

	private static Text mTextContents;
	private static Text mTextUsers;
	private static Text mTextOther;
	private static Action mEndCallback;

	/// <summary>
	/// Holds the rich-text copy of every exception and error logged since HandleLog was subscribed.
	/// It is only appended to, and nothing in this class clears it, so it grows for the whole
	/// session and is shown at the end of the third panel.
	/// </summary>
	private static string errors = string.Empty;

	void Start () {	
		// The first instance to start wins. Later ones return before base.Start and Init, so mBase
		// keeps pointing at the first.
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

	/// <summary>
	/// Each path must match the prefab hierarchy under mRoot. If a child is missing, Find returns
	/// null and the chained GetComponent or gameObject call throws.
	/// </summary>
	public static void Init()
	{
		mTextContents = mBase.mRoot.transform.Find("CadreContents/Scroll View/Viewport/Content/Text").GetComponent<Text>();
		mTextUsers = mBase.mRoot.transform.Find("CadreUsers/Scroll View/Viewport/Content/Text").GetComponent<Text>();
		mTextOther = mBase.mRoot.transform.Find("CadreOther/Scroll View/Viewport/Content/Text").GetComponent<Text>();
		ButtonUpdate = mBase.mRoot.transform.Find("ButtonUpdate").gameObject;
		// The panels are not live. They only change when this button is clicked or Open is called.
		ButtonUpdate.GetComponent<Button>().onClick.AddListener(delegate() {

			UpdateDisplay();

		});
		// Only logs raised after this subscription are captured. Init has no guard, so every extra
		// call adds another listener to the button and another log handler.
		Application.logMessageReceived += HandleLog;
	}

	/// <summary>
	/// Only Exception and Error entries are kept. An exception adds just its message in magenta. An
	/// error adds its message and then its stack trace in red. Assert, Log and Warning entries are
	/// dropped.
	/// </summary>
	static void HandleLog(string logString, string stackTrace, LogType type)
	{
		switch (type)
		{
		case LogType.Assert:
			break;
		case LogType.Log:
			break;
		case LogType.Exception:
			{
				errors = errors+ "<color=magenta>"+ logString +"</color>\n\n";
				break;
			}
		case LogType.Error:
			{
				errors = errors + "<color=red>" + logString + "</color>\n";
				errors = errors + "<color=red>" + stackTrace + "</color>\n\n";
				break;
			}
		case LogType.Warning:
			break;

		default:
			break;
		}
	}

	public static void Reset()
	{
	}

	/// <summary>
	/// Produces a colored boolean label: true gives "&lt;color=green&gt;True&lt;/color&gt;" and
	/// false gives "&lt;color=red&gt;False&lt;/color&gt;", using bool's own ToString text.
	/// </summary>
	public static string GetBoolString(bool val)
	{
		string col = "white";
		if (val == true) col = "green";
		if (val == false) col = "red";
		return "<color="+col+">"+val+"</color>";
	}

	/// <summary>
	/// Rebuilds all three panels from scratch. A connected user's content list is shown when
	/// someone is logged in, otherwise the full content list. Each pack lists its own files, then
	/// each localized variant with its own state, type and files.
	/// </summary>
	public static void UpdateDisplay()
	{
		List<ContentSystem.ContentDesc> list;

		if (UsersManager.IsUserConnected())
		{
			list = UsersManager.GetUserContentList();
		}
		else
		{
			list = ContentsManager.GetContentList();
		}

		// Read before the loops but only used in the third panel, where a null list is skipped.
		List<Tag> tagList = TagsManager.mTagList;

		string str = string.Empty;
		foreach (ContentSystem.ContentDesc c in list)
		{
			str = str + "\n------------------------\n" + c.code;
			str = str + "\nSelected Localized Content :" + ((c.mSelectedLocalizedContent != null)? c.mSelectedLocalizedContent.mSystemLanguage+"" : "Undefined");
            // Pack-level files: Corrupted shows red, Ready shows green, and any other state shows
            // white.
            foreach (System.Collections.Generic.KeyValuePair<ContentSystem.eContentFileType, ContentSystem.ContentFileState> kvpContentFile in c.mFileOfPack)
            {
                ContentSystem.ContentFileState contentFileState = kvpContentFile.Value;

                var colState = "white";
                if (contentFileState.mState == ContentSystem.ContentFileState.eState.Corrupted) colState = "red";
                if (contentFileState.mState == ContentSystem.ContentFileState.eState.Ready) colState = "green";
                var colBool = "white";

                str = str + "\n    " + contentFileState.filename; 
                    str = str + "\n       " + "State:<color=" + colState + ">" + contentFileState.mState + "</color>    LocalExist:" + contentFileState.localFileExist;
                    str = str + "\n       " + "byteToDownload:" + contentFileState.byteToDownload + "  byteDownloaded:" + contentFileState.byteDownloaded;
                str = str + "\n       " + "Progression: " + contentFileState.GetDownloadProgression();
            }
            foreach (System.Collections.Generic.KeyValuePair<UnityEngine.SystemLanguage, ContentSystem.LocalizedContentDesc> kvpLocalizedContent in c.mLocalizedContents)
            {
                ContentSystem.LocalizedContentDesc localizedContentDesc = kvpLocalizedContent.Value;

                str = str + "\n##### " + localizedContentDesc.mSystemLanguage + ": "+localizedContentDesc.libelle;

                var col = "white";
                if (localizedContentDesc.mState == ContentSystem.LocalizedContentDesc.eState.Error) col = "red";
                if (localizedContentDesc.mState == ContentSystem.LocalizedContentDesc.eState.Ready) col = "green";
                // Both Downloading and DownloadPaused map to blue, so the color alone cannot tell
                // them apart; the printed state can.
                if (localizedContentDesc.mState == ContentSystem.LocalizedContentDesc.eState.Downloading || localizedContentDesc.mState == ContentSystem.LocalizedContentDesc.eState.DownloadPaused) col = "blue";

                str = str + "\n<color="+col+">" + localizedContentDesc.mState + "</color>   Progression:" + localizedContentDesc.mDownloadProgression;

                // Type defaults to green, so any type other than Corrupted or Unknow shows green.
                var colType = "green";
                if (localizedContentDesc.mType == ContentSystem.LocalizedContentDesc.eType.Corrupted) colType = "red";
                if (localizedContentDesc.mType == ContentSystem.LocalizedContentDesc.eType.Unknow) colType = "white";
                str = str + "\nType:<color=" + colType + ">" + localizedContentDesc.mType + "</color>";


                foreach (System.Collections.Generic.KeyValuePair<ContentSystem.eContentFileType, ContentSystem.ContentFileState> kvp in localizedContentDesc.mFileOfPack)
                {
                    ContentSystem.ContentFileState contentFileState = kvp.Value;

                    var colState = "white";
                    if (contentFileState.mState == ContentSystem.ContentFileState.eState.Corrupted) colState = "red";
                    if (contentFileState.mState == ContentSystem.ContentFileState.eState.Ready) colState = "green";
                    var colBool = "white";

                    str = str + "\n    " + contentFileState.filename;
                    str = str + "\n       " + "State:<color=" + colState + ">" + contentFileState.mState + "</color>    LocalExist:" + contentFileState.localFileExist+ "";
                    str = str + "\n       " + "byteToDownload:" + contentFileState.byteToDownload +"  byteDownloaded:" + contentFileState.byteDownloaded + "";
                    str = str + "\n       " + "Progression: " + contentFileState.GetDownloadProgression();
                }
            }
			
		}

		mTextContents.text = str;

		List<UserDesc> userList = UsersManager.GetUsersList();
		str = string.Empty;
		// Each user header is followed by one indented line per entry in mContenusAutorises.
		foreach (UserDesc user in userList)
		{
			str = str + "\n------------------------\n" + user.prenom+" "+user.nom;
			foreach (string codeContent in user.mContenusAutorises)
			{
				str = str + "\n    " + codeContent;
			}
		}
		mTextUsers.text = str;

		// Panel order: the two data paths, then tags, then the two response-manager dumps, then
		// the captured errors.
		str = string.Empty;
		str = str + Settings.LecteurDataPath + "\n\n";
		str = str + Application.persistentDataPath + "\n\n";

        str += "\n\n------------------------- TAGS\n";
		if (tagList != null)
		{ 
			 foreach (Tag tag in tagList)
			 {
				// Each tag prints both its raw millisecond values and their MS2String form.
				str = str + "\n" 
				+ tag.mId +" - "+ tag.mLabel 
				+ "\nType=" + tag.mType
				+ "\nstartMs=" + tag.mStartMs + " - " + Tag.MS2String(tag.mStartMs, true)
				+ "\nendMS=" + tag.mEndMs + " - " + Tag.MS2String(tag.mEndMs, true)
				+ "\npause=" + tag.mPauseVideo;
			 }
		
		}

        str += "\n\n------------------------- Users Responses Manager\n";
        str = str + UsersResponsesManager.GetCommandsDebug() + "\n\n";
        str = str + UsersResponsesManager.DumpStateDebug() + "\n\n";

        str += errors;

		mTextOther.text = str;

	}
	/// <summary>
	/// The display is refreshed before the window opens, so it shows current data as soon as it
	/// appears.
	/// </summary>
	public static void Open(Action cb = null)
	{
		UpdateDisplay();
		mBase.Open(cb, 0.3f);
	}

	public static bool IsOpen()
	{
		return mBase.IsOpen();
	}

	/// <summary>
	/// Any stored end callback runs first, before cb is handed to the base close with the same 0.3f
	/// value that Open uses.
	/// </summary>
	public static void Close(System.Action cb = null)
	{
		if (mEndCallback != null) mEndCallback();

		mBase.Close(cb, 0.3f);
	}

	public static void Show(bool show)
	{
		mBase.Show(show);
	}

}
