/*
 * Queues HTTP requests made with Unity's WWW class, runs at most one at a time, polls them, and
 * draws a debug panel listing them. The AddRequest overloads append an unstarted cRequest to the
 * shared static list. Each call to RequestManager.Process starts waiting requests while fewer than
 * one is in flight, then polls every unfinished request; cRequest.Process fires the completion
 * callback once WWW reports done, or the each-frame callback until then. Finished requests are
 * removed only while RemoveLastItem is true, so by default they stay listed for DoGUI_Request,
 * which uses GUILayout and so belongs inside OnGUI.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class RequestManager
{
    /// <summary>
    /// While true, each Process call drops every request whose canBeDeleted is set; while false,
    /// finished requests pile up in mItemList. DoGUI_Request's toggle writes this flag.
    /// </summary>
    public static bool RemoveLastItem = false;
    /// <summary>
    /// Insertion order is the order in which Process starts queued requests.
    /// </summary>
    public static List<cRequest> mItemList = new List<cRequest>();

    /// <summary>
    /// Callbacks receive the request itself, so they can read www, IsError or the form data.
    /// </summary>
    public delegate void requestCallback(cRequest req);

    public class cRequest
    {
        /// <summary>
        /// Stays null until Start runs.
        /// </summary>
        public WWW www;
        /// <summary>
        /// Set when the response arrives or by Stop; once true, Process no longer polls the request
        /// and it stops counting against the one-request limit.
        /// </summary>
        public bool canBeDeleted;
        public string mUrl;
        public requestCallback mCallback;
        public requestCallback mCallbackEachFrame;
        /// <summary>
        /// Non-null makes Start send a POST; null sends a GET.
        /// </summary>
        public WWWForm mForm;
        /// <summary>
        /// Only the dictionary constructor sets this; the GUI uses it to list the fields.
        /// </summary>
        public Dictionary<string, string> mFormFields;
        public bool mStarted;

        public cRequest(string url, requestCallback cb, requestCallback cbEachFrame)
        {
            mUrl = url;
            mCallback = cb;
            mCallbackEachFrame = cbEachFrame;
            canBeDeleted = false;
            mForm = null;
            mStarted = false;
        }

        public cRequest(string url, WWWForm form, requestCallback cb, requestCallback cbEachFrame)
        {
            mUrl = url;
            mCallback = cb;
            mCallbackEachFrame = cbEachFrame;
            canBeDeleted = false;
            mForm = form;
            mStarted = false;
        }

        public cRequest(string url, Dictionary<string, string> formFields, requestCallback cb, requestCallback cbEachFrame)
        {
            mUrl = url;
            mCallback = cb;
            mCallbackEachFrame = cbEachFrame;
            canBeDeleted = false;
            mFormFields = formFields;
            mStarted = false;
            // Every pair is copied into a new form, so this request is always a POST, even for an
            // empty dictionary; a null dictionary throws in the foreach.
            mForm = new WWWForm();
            foreach(KeyValuePair<string, string> item in formFields)
            {
                mForm.AddField(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Called by RequestManager.Process when a slot is free; creating the WWW sends the request
        /// at once.
        /// </summary>
        public void Start()
        {
            mStarted = true;
            if(mForm != null)
                www = new WWW(mUrl, mForm);
            else
                www = new WWW(mUrl);
        }

        /// <summary>
        /// Only raises the flag: the WWW is not disposed, but the request is no longer polled and
        /// frees its slot.
        /// </summary>
        public void Stop()
        {
            canBeDeleted = true;
        }

        /// <summary>
        /// Returns false while unfinished, so false means either no error or not done yet; check
        /// canBeDeleted to tell them apart.
        /// </summary>
        public bool IsError()
        {
            if(canBeDeleted == false)
                Debug.LogWarning("IsError can be done because not finish !");
            if(canBeDeleted == false)
                return false;
            return string.IsNullOrEmpty(www.error) == false;
        }

        public void Process()
        {
            if(mStarted)
            {
                if(www.isDone)
                {
                    if(string.IsNullOrEmpty(www.error) == false)
                    {
                        Debug.LogWarning("Request Response ERROR: " + www.error + "\nOn URL: " + www.url);
                    }
                    else
                    {
                        Debug.LogWarning("Request Response: " + www.text + ".  Data byte len: " + www.bytesDownloaded);
                    }

                    // Set before the callback, so a callback that calls IsError gets the real
                    // result instead of the not-finished warning.
                    canBeDeleted = true;

                    if(mCallback != null)
                        mCallback(this);
                }
                else
                {
                    if(mCallbackEachFrame != null)
                        mCallbackEachFrame(this);
                }
            }
        }
    }

    public static void Init()
    {

    }

    /// <summary>
    /// Works in three passes: start queued requests up to the limit, poll unfinished ones, then
    /// optionally remove finished ones.
    /// </summary>
    public static void Process()
    {
        int startedReqNumber = 0;
        foreach(cRequest req in mItemList)
        {
            if(req.canBeDeleted == false && req.mStarted)
                startedReqNumber++;
        }

        // Limit on requests in flight at once.
        int maxReq = 1;

        if(startedReqNumber < maxReq)
        {
            // Example: one request in flight gives startedReqNumber 1, so nothing starts; after it
            // finishes its canBeDeleted is true, the count is 0, missingReq is 1, and the first
            // unstarted request in list order is started.
            int missingReq = maxReq - startedReqNumber;

            //START All Requests to retreive information
            int i = 0;
            foreach (cRequest item in mItemList)
            {
                if(item.mStarted == false)
                {
                    if(i < missingReq)
                    {
                        item.Start();
                        i++;
                    }
                }
            }
        }

        // A request started above is polled in the same call, so a response already done is
        // handled without waiting a frame.
        for(int i = 0; i < mItemList.Count; i++)
        {
            if(mItemList[i].canBeDeleted == false)
            {
                mItemList[i].Process();
            }
        }

        // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
        for(int i = mItemList.Count - 1; i >= 0; i--)
        {
            if(mItemList[i].canBeDeleted && RemoveLastItem)
                mItemList.RemoveAt(i);
        }
    }

    public static cRequest AddRequest(string url, requestCallback callback)
    {
        return AddRequest(url, callback, null);
    }

    /// <summary>
    /// None of the overloads starts the request; it waits in the list until a Process call has a
    /// free slot.
    /// </summary>
    public static cRequest AddRequest(string url, requestCallback callback, requestCallback cbEachFrame)
    {
        Debug.LogWarning("GET AddRequest: " + url);
        cRequest req = new cRequest(url, callback, cbEachFrame);
        mItemList.Add(req);
        return req;
    }

    // FORM REQUEST TO
    public static cRequest AddRequest(string url, WWWForm form, requestCallback callback)
    {
        return AddRequest(url, form, callback, null);
    }

    public static cRequest AddRequest(string url, WWWForm form, requestCallback callback, requestCallback cbEachFrame)
    {
        Debug.LogWarning("POST AddRequest: " + url);
        cRequest req = new cRequest(url, form, callback, cbEachFrame);
        mItemList.Add(req);
        return req;
    }

    // FORM REQUEST TO + Fields
    public static cRequest AddRequest(string url, Dictionary<string, string> formFields, requestCallback callback)
    {
        return AddRequest(url, formFields, callback, null);
    }

    public static cRequest AddRequest(string url, Dictionary<string, string> formFields,requestCallback callback, requestCallback cbEachFrame)
    {
        Debug.LogWarning("POST AddRequest: " + url);
        cRequest req = new cRequest(url, formFields, callback, cbEachFrame);
        mItemList.Add(req);
        return req;
    }

    /// <summary>
    /// Kept between GUI calls so the scroll view holds its position.
    /// </summary>
    public static Vector2 scrollPosition;
    // Return the number of result
    public static int DoGUI_Request()
    {
        // GUIStyle is a reference type, so the colour and alignment changes below alter the skin's
        // own box style, not a copy.
        style = GUI.skin.box;
        style.normal.textColor = Color.white; //<-- You can specify all of the style properties you want here.
        style.alignment = TextAnchor.UpperLeft; //<-- Left aligned text      

        GUI.color = Color.white;
        GUILayout.Label("REQUEST");

        RequestManager.RemoveLastItem = GUILayout.Toggle(RequestManager.RemoveLastItem, "RemoveLastItem automaticaly");

        // Outside play mode only the header and toggle are drawn and 0 is returned.
        if(Application.isPlaying == false)
            return 0;

        scrollPosition = GUILayout.BeginScrollView (scrollPosition, GUILayout.Width(850), GUILayout.Height(600));

        int i = 0;
        foreach(cRequest req in mItemList)
        {
            GUI.color = Color.white;
            GUILayout.Space(10);
            GUILayout.Label(i + " ---------------------------------------");
            GUI.color = Color.cyan;
            // Points the skin's box and text area slots at the same style object, so the request
            // text areas use white, upper-left aligned text.
            GUI.skin.box = style;
            GUI.skin.textArea = style;
            GUILayout.TextArea(req.mUrl, GUILayout.Width(800));
            GUI.color = Color.white;

            GUILayout.BeginHorizontal();

            if(GUILayout.Button("Copy clipboard", GUILayout.Width(100)))
            {
                GUIUtility.systemCopyBuffer = req.mUrl;
            }

            GUILayout.EndHorizontal();
            GUI.color = Color.white;

            if(req.mForm != null)
            {
                // Lists the form's headers, not its fields; field values show only below, for
                // requests built from a dictionary.
                GUILayout.Label("FORMS: " + req.mForm.headers.Count);
                foreach(KeyValuePair<string, string> item in req.mForm.headers)
                {
                    GUILayout.Label(item.Key + " : " + item.Value);
                }
            }


            GUI.color = Color.white;
            // Same test as Start, so the label matches the method actually sent.
            GUILayout.Label(req.mForm != null ? "POST" : "GET");

            if(req.mFormFields != null)
            {
                GUILayout.Label("FORMS Fields");
                foreach(KeyValuePair<string, string> item in req.mFormFields)
                {
                    GUILayout.BeginHorizontal();

                    if(GUILayout.Button("Copy clipboard", GUILayout.Width(100)))
                    {
                        GUIUtility.systemCopyBuffer = item.Value;
                    }

                    GUILayout.Label("   " + item.Key + " : " + item.Value);

                    GUILayout.EndHorizontal();

                }
            }

            if(req.www != null)
            {
                if(req.www.isDone)
                {
                    if(string.IsNullOrEmpty(req.www.error) == false)
                    {
                        GUI.color = Color.red;
                        GUILayout.TextArea(req.www.error, GUILayout.Width(800));
                        GUI.color = Color.white;

                        GUILayout.BeginHorizontal();

                        if(GUILayout.Button("Copy clipboard", GUILayout.Width(100)))
                        {
                            GUIUtility.systemCopyBuffer = req.www.error;
                        }

                        GUILayout.EndHorizontal();
                    }
                    else
                    {
                        GUI.color = Color.green;
                        GUILayout.TextArea(req.www.text, GUILayout.Width(800));
                        GUI.color = Color.white;

                        GUILayout.BeginHorizontal();

                        if(GUILayout.Button("Copy clipboard", GUILayout.Width(100)))
                        {
                            GUIUtility.systemCopyBuffer = req.www.text;
                        }

                        if(GUILayout.Button("Json Url", GUILayout.Width(100)))
                        {
                            // Opens an external JSON formatter page with the request URL appended
                            // after the fragment mark.
                            Application.OpenURL("https://jsonformatter.curiousconcept.com/#" + req.www.url);
                        }

                        GUILayout.EndHorizontal();
                    }
                    GUI.color = Color.white;
                }
                else
                {
                    // Shown only while the request is still in flight.
                    GUILayout.Label("Progress: " + req.www.progress);
                    GUILayout.Label("UploadProgress: " + req.www.uploadProgress);
                }
            }

            GUI.color = Color.white;
            // The return values are discarded, so these toggles only display the flags and
            // clicking them changes nothing.
            GUILayout.Toggle(req.canBeDeleted, "canBeDeleted");
            GUILayout.Toggle(req.mStarted, "mStarted");
            i++;
        }

        GUILayout.EndScrollView();
        // Counts every request drawn, finished or not.
        return i;
    }

    /// <summary>
    /// Reassigned at the start of each DoGUI_Request call.
    /// </summary>
    public static GUIStyle style;
}
