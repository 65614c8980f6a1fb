/*
 * Sends usage analytics to Google Analytics. The static GA facade turns screen and event enums
 * into calls on GoogleAnalytics, and each of its public methods returns early when MainLogicBase
 * reports no network. The GoogleAnalytics component must be present in the scene: its Start stores
 * the single instance and loads or creates a client ID that persists across launches. Each
 * Register method builds a POST form and runs the send as a coroutine on that instance, or drops
 * the hit with a warning if no instance exists yet. Request failures are only logged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MimeVex;

///
///  https://developers.google.com/analytics/devguides/collection/protocol/v1/parameters
///  https://ga-dev-tools.appspot.com/hit-builder/
///  https://ga-dev-tools.appspot.com/debugger/
/// https://ga-dev-tools.appspot.com/explorer/#! 
/// 

public static class GA
{
    /// <summary>
    /// Screen names are sent as their enum text through ToString, so renaming a member changes the
    /// page name that gets reported.
    /// </summary>
    public enum eScreen
    {
        Start,
        DialogBox_Message,
    }
    
    /// <summary>
    /// Event names are also sent as their ToString text, as category and sometimes as action, so
    /// renaming a member splits its reports.
    /// </summary>
    public enum eEvent
    {
        LogError,
        
        StartByPlatform,
        StartByDeviceID,

        EditorFullscreen,

        EditorAddTag_Simple,
        EditorAddTag_SingleChoise,
        EditorAddTag_MultiChoise,
        EditorAddTag_Cibles,
        EditorReadSequenceFileBadVersion,

        EditorSwitchMode,
        EditorExport,
        EditorOnExportSuccess,
        EditorOnExportFail,


        LecteurLogin,
        LecteurLoginError,
        LecteurLoginError_UserUnknowInLocalFile,
        LecteurLoginError_UserUnknowInDatabase,

        LecteurSelectContent,
        LecteurVideoStart,
        LecteurVideoCorrupted,
        LecteurSendResultats,

        LecteurReadSequenceFileBadVersion,

        LecteurContinueLoadContent,
        LecteurLoadContent,

        LecteurDeleteContent,
        LecteurCheckIntegrityDuration,
    }

    

    /// <summary>
    /// The screen name is sent both as document host and as page, and the title defaults to empty.
    /// </summary>
    public static void OnDisplayScreen(eScreen sc, string title= "")
    {
		if (!MainLogicBase.NetworkAvailable()) {
			return;
		}

        GoogleAnalytics.RegisterPageView
        (
            MainLogicBase.GetGoogleAnalitycsID(),
            MainLogicBase.GetAppName(),
            MainLogicBase.GetAppVersion(),
            sc.ToString(),
            sc.ToString(),
            title
        );
    }

	/// <summary>
	/// The event name becomes both category and action, the device's unique ID is the label, and
	/// the value is always 0.
	/// </summary>
	public static void OnEvent(eEvent ev)
    {
		if (!MainLogicBase.NetworkAvailable()) {
			return;
		}

		GoogleAnalytics.RegisterEvent
        (
			MainLogicBase.GetGoogleAnalitycsID(),
            ev.ToString(),
            ev.ToString(),
			MainLogicBase.GetUniqueID(),
            0
        );
    }


	/// <summary>
	/// Same as the single-argument overload, except that the caller's label replaces the action
	/// text.
	/// </summary>
	public static void OnEvent(eEvent ev, string label)
    {
		if (!MainLogicBase.NetworkAvailable()) {
			return;
		}

        GoogleAnalytics.RegisterEvent
        (
			MainLogicBase.GetGoogleAnalitycsID(),
            ev.ToString(),
            label,
			MainLogicBase.GetUniqueID(),
            0
        );
    }
    
    /// <summary>
    /// Sends the Start page view followed by two events: one with the platform as action and one
    /// with the device ID as action. Both use the app version as label.
    /// </summary>
    public static void OnEvent_Start()
    {
		if (!MainLogicBase.NetworkAvailable()) {
			return;
		}

        OnDisplayScreen(eScreen.Start);

        GoogleAnalytics.RegisterEvent
        (
			MainLogicBase.GetGoogleAnalitycsID(),
            eEvent.StartByPlatform.ToString(),
            string.Empty + Application.platform,
            string.Empty + MainLogicBase.GetAppVersion(),
            0
        );

        GoogleAnalytics.RegisterEvent
        (
			MainLogicBase.GetGoogleAnalitycsID(),
            eEvent.StartByDeviceID.ToString(),
			MainLogicBase.GetUniqueID(),
            string.Empty + MainLogicBase.GetAppVersion(),
            0
        );
    }
    
    /// <summary>
    /// The category is the log type as text, for example "Error" or "Exception"; the message is the
    /// action and the app version is the label.
    /// </summary>
    public static void OnEvent_Log(string logString, string stackTrace, LogType type)
    {
		if (!MainLogicBase.NetworkAvailable()) {
			return;
		}

		GoogleAnalytics.RegisterEvent
        (
			MainLogicBase.GetGoogleAnalitycsID(),
            string.Empty + type,
            logString,
			MainLogicBase.GetAppVersion(),
            0
        );
    }

}

public class GoogleAnalytics : MonoBehaviour
{
    /// <summary>
    /// Holds this value until Start runs. Register calls made before Start are dropped anyway,
    /// because mInstance is still null then.
    /// </summary>
    private static string CID = "UNKNOW";
    public static string Host = "http://www.google-analytics.com/collect";

	private static GoogleAnalytics mInstance;


    // Use this for initialization
    void Start()
    {
		mInstance = this;

        // On the first launch, Random.Range with int arguments excludes its maximum, so the new ID
        // falls between 0 and 999998. It is then saved and reused on later launches.
        CID = PlayerPrefs.GetString("GA_CID", string.Empty + UnityEngine.Random.Range(0, 999999));
        PlayerPrefs.SetString("GA_CID", string.Empty + CID);

    }

    void Update()
    {
    }

	public static void RegisterPageView(string ID, string appname, string appversion ,string documentHostname,  string page, string title)
    {
		if (mInstance == null) {
			Debug.LogWarning("GA RegisterView by instance NULL. GoogleAnalytics script must exist on scene.");
			return;
		}

        WWWForm form = new WWWForm();

        form.AddField("v", "1");
		form.AddField("tid", ID);
        form.AddField("cid", CID);
        form.AddField("t", "appview");
        form.AddField("dh", documentHostname);
        form.AddField("dp", page);
        form.AddField("dt", title);

        // Repeats the page as the screen name field of the appview hit.
        form.AddField("cd", page);

        form.AddField("av", appversion);
        form.AddField("an", appname);

        // The User-Agent is added to the form's header dictionary, and that dictionary is passed
        // to the POST.
        var headers = form.headers;
        headers["User-Agent"] = "Mobile/1.0";

        Debug.LogWarning("GA : RegisterView PageView=" + page);
		mInstance.StartCoroutine(mInstance.SendRequestPOST(Host, form, headers));
    }

	public static void RegisterEvent(string ID, string category, string action, string label, int value, string appversion=null)
    {
		if (mInstance == null) {
			Debug.LogWarning("GA RegisterEvent by instance NULL. GoogleAnalytics script must exist on scene.");
			return;
		}

        WWWForm form = new WWWForm();

        form.AddField("v", "1");
		form.AddField("tid", ID);
        form.AddField("cid", CID);
        form.AddField("t", "event");
        form.AddField("ec", category);
        form.AddField("ea", action);
        form.AddField("el", label);
        form.AddField("ev", value);
        // The app version field is added only when one is given; none of the GA methods above pass
        // one.
        if (appversion != null)
        {
            form.AddField("av", appversion);
        }

        var headers = form.headers;
        headers["User-Agent"] = "Mobile/1.0";

        Debug.LogWarning("GA : RegisterEvent " + ID + "  Event, category:" + category + "  action:" + action + "  label:" + label + "  value:" + value);
		mInstance.StartCoroutine(mInstance.SendRequestPOST( Host, form, headers));
    }


    /// <summary>
    /// With a null header dictionary the form is posted directly; otherwise its raw data is sent
    /// with the given headers.
    /// </summary>
    IEnumerator SendRequestPOST(string url, WWWForm form, Dictionary<string, string> header)
    {
        WWW www;
        if (header != null)
        {
            www = new WWW(url, form.data, header);
        }
        else
        {
            www = new WWW(url, form);
        }
        // Suspends the coroutine until the request finishes, so the error check below sees the
        // final result.
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
        }
        else
        {
            Debug.LogWarning("GA Error: " + www.error);
        }
    }

    /// <summary>
    /// On success it logs the response text; on failure it logs the error at error level rather
    /// than as a warning.
    /// </summary>
    IEnumerator SendRequestGET(string url)
    {
        WWW www = new WWW(url);

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Request OK: " + www.text);
        }
        else
        {
            Debug.LogError("GA Error: " + www.error);
        }
    }
}
