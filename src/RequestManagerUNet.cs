/*
 * Queues HTTP requests built on UnityWebRequest and drives them from a MonoBehaviour's per-frame
 * Update. Static helpers such as GET, POST, PUT, HEAD and DELETE create a subclass of cRequest,
 * append it to the shared static mItemList and lazily create the host GameObject. Each frame,
 * Process starts queued requests one at a time in list order and polls the running one. It fires
 * the request's per-frame callback while it runs and its done callback when it finishes.
 * GetFileSize, DownloadFile and DownloadPartFile wrap these helpers and reduce the finished
 * request to plain values for their callers. DoGUI_RequestUnet draws an IMGUI inspector over the
 * same list and owns the RemoveLastItem switch that lets finished requests be dropped from it.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

public class RequestManagerUNet : MonoBehaviour
{
    /// <summary>
    /// Host object created by InitIfNecessary; while it is non-null no second host is created
    /// through that path, so one component's Update drives the static queue.
    /// </summary>
    public static GameObject mObj = null;
    /// <summary>
    /// When false, finished requests stay in mItemList so the debug GUI can still show them; when
    /// true, Process removes them at the end of its pass. Set from the toggle in DoGUI_RequestUnet.
    /// </summary>
    public static bool RemoveLastItem = false;
    /// <summary>
    /// Scroll state of the debug GUI, kept across OnGUI calls because IMGUI redraws from scratch
    /// each call.
    /// </summary>
    public static Vector2 scrollPosition;
    /// <summary>
    /// Receives the request itself, so a callback reads mResult and www from it.
    /// </summary>
    public delegate void requestCallback( cRequest req );

    public enum eMethod
    {
        GET = 0,
        POST,
        PUT,
        DELETE,
        HEAD
    }
    /// <summary>
    /// Running is set at construction; Complete and Error are set in cRequest.Process, Aborded by
    /// cRequest.Stop.
    /// </summary>
    public enum eRequestResult
    {
        Running = 0,
        Complete,
        Error,
        Aborded
    }

    void Start()
    {
        Debug.Log("Start RequestManagerUNet");
        Init();
    }

    /// <summary>
    /// Shared queue in insertion order; that order decides which request starts next, because
    /// Process starts the earliest unstarted entry.
    /// </summary>
    static public List<cRequest> mItemList = new List<cRequest>();
    
    // =============================================
    // Update called every frame
    // =============================================
    void Update()
    {
        Process();
    }

    void OnQuit()
    {
    }

    /// <summary>
    /// Called by every request helper, so the first request made creates the host GameObject and
    /// its component, whose Update then calls Process every frame.
    /// </summary>
    static public void InitIfNecessary()
    {
        if (mObj == null)
        {
            mObj = new GameObject("RequestManagerUNet");
            mObj.AddComponent<RequestManagerUNet>();
        }
    }

    static public void Init()
    {
    }

    // ==========================================
    // Process Every Frame
    // ==========================================
    static public void Process()
    {
        // --------------------------------------
        // Count nb running
        // --------------------------------------
        int nbRunning = 0;
        // A request counts as running from Start until it finishes or is stopped, both of which
        // set canBeDeleted.
        foreach (cRequest r in mItemList)
        {
            if( !r.canBeDeleted && r.mStarted )
                nbRunning++;
        }
        
        // --------------------------------------
        // Start new requests
        // --------------------------------------
        int maxParallelRequests = 1;
        // With the limit of 1 at most one request is in flight. Example: nbRunning 0 gives
        // nbNewStart 1, so only the first unstarted, not-stopped entry in list order starts this
        // frame; while it runs nbRunning is 1 and nothing new starts.
        if( nbRunning < maxParallelRequests )
        {
            int nbNewStart = maxParallelRequests - nbRunning;
            int nb = 0;
            foreach (cRequest r in mItemList)
            {
                // A stopped request is skipped because Stop sets canBeDeleted, so it is never
                // sent; a request started here is also polled later in this same pass.
                if(!r.mStarted && !r.canBeDeleted && nb < nbNewStart)
                {
                    r.Start();
                    nb++;
                }
            }
        }

        // --------------------------------------
        // Processing for status responses
        // --------------------------------------
        for( int i = 0 ; i < mItemList.Count ; i++)
        {
            // The indexed loop keeps working if a done callback adds a request to mItemList during
            // this pass, which would make a foreach throw; such a new entry is not started yet, so
            // its Process does nothing this frame.
            if(!mItemList[i].canBeDeleted)
                mItemList[i].Process();
        }

        // --------------------------------------
        // Remove old requests
        // --------------------------------------
        for (int i = mItemList.Count-1 ; i >= 0 ; i--)
        {
            // Walking backwards keeps RemoveAt from shifting unvisited entries, so none is
            // skipped.
            if( mItemList[i].canBeDeleted && RemoveLastItem )
            {
                mItemList.RemoveAt(i);
            }
        }
    }

    // ==========================================
    // Requests
    // ==========================================
    static public cRequest GET(string url, Dictionary<string,string> headerFields, requestCallback callback, requestCallback cbEachFrame)
    {
        // Each helper follows the same pattern: ensure the host exists, log, queue the request and
        // return it at once. Nothing is sent here; Process starts it when its turn comes, and the
        // caller can call Stop on the returned object to cancel it.
        InitIfNecessary();
        Debug.LogWarning( "GET AddRequest: " + url );
        cRequest req = new cRequestGET( url, headerFields, callback, cbEachFrame );
        mItemList.Add( req );
        return req;
    }

    /// <summary>
    /// The POST overloads differ only in the body form; each fills one body field of cRequestPOST,
    /// which decides how InstantiateUnityWebRequest builds the request.
    /// </summary>
    static public cRequest POST(string url, WWWForm formData, Dictionary<string,string> headerFields,
        requestCallback callback, requestCallback cbEachFrame)
    {
        InitIfNecessary();
        Debug.LogWarning( "POST AddRequest: " + url );
        cRequest req = new cRequestPOST( url, formData, headerFields, callback, cbEachFrame );
        mItemList.Add( req );
        return req;
    }

    static public cRequest POST(string url, string postData, Dictionary<string,string> headerFields,
        requestCallback callback, requestCallback cbEachFrame)
    {
        InitIfNecessary();
        Debug.LogWarning( "POST AddRequest: " + url );
        cRequest req = new cRequestPOST( url, postData, headerFields, callback, cbEachFrame );
        mItemList.Add( req );
        return req;
    }

    static public cRequest POST(string url, List<IMultipartFormSection> listMultipartFormSections, Dictionary<string,string> headerFields,
        requestCallback callback, requestCallback cbEachFrame)
    {
        InitIfNecessary();
        Debug.LogWarning( "POST AddRequest: " + url );
        cRequest req = new cRequestPOST( url, listMultipartFormSections, headerFields, callback, cbEachFrame );
        mItemList.Add( req );
        return req;
    }

    static public cRequest POST(string url, List<IMultipartFormSection> listMultipartFormSections, byte[] boundary, Dictionary<string,string> headerFields,
        requestCallback callback, requestCallback cbEachFrame)
    {
        InitIfNecessary();
        Debug.LogWarning( "POST AddRequest: " + url );
        cRequest req = new cRequestPOST( url, listMultipartFormSections, boundary, headerFields, callback, cbEachFrame );
        mItemList.Add( req );
        return req;
    }

    static public cRequest POST(string url, byte[] body, Dictionary<string,string> headerFields,
        requestCallback callback, requestCallback cbEachFrame)
    {
        InitIfNecessary();
        Debug.LogWarning( "POST AddRequest: " + url );
        cRequest req = new cRequestPOST( url, body, headerFields, callback, cbEachFrame );
        mItemList.Add( req );
        return req;
    }

    static public cRequest PUT(string url, string bodyData, Dictionary<string,string> headerFields,
        requestCallback callback, requestCallback cbEachFrame)
    {
        InitIfNecessary();
        Debug.LogWarning( "PUT AddRequest: " + url );
        cRequest req = new cRequestPUT( url, bodyData, headerFields, callback, cbEachFrame );
        mItemList.Add( req );
        return req;
    }

    static public cRequest PUT(string url, byte[] bodyData, Dictionary<string,string> headerFields,
        requestCallback callback, requestCallback cbEachFrame)
    {
        InitIfNecessary();
        Debug.LogWarning( "PUT AddRequest: " + url );
        cRequest req = new cRequestPUT( url, bodyData, headerFields, callback, cbEachFrame );
        mItemList.Add( req );
        return req;
    }

    static public cRequest HEAD(string url, Dictionary<string,string> headerFields,
        requestCallback callback, requestCallback cbEachFrame)
    {
        InitIfNecessary();
        Debug.LogWarning( "HEAD AddRequest: " + url );
        cRequest req = new cRequestHEAD( url, headerFields, callback, cbEachFrame );
        mItemList.Add( req );
        return req;
    }

    static public cRequest DELETE(string url, Dictionary<string,string> headerFields,
        requestCallback callback, requestCallback cbEachFrame)
    {
        InitIfNecessary();
        Debug.LogWarning( "DELETE AddRequest: " + url );
        cRequest req = new cRequestDELETE( url, headerFields, callback, cbEachFrame );
        mItemList.Add( req );
        return req;
    }

    // =============================================
    // POST Class
    // =============================================
    public class cRequestPOST : cRequest
    {
        /// <summary>
        /// Each constructor sets one body field, except the multipart one with a boundary, which
        /// sets listMultipartFormSections and boundary together; the others stay null and match no
        /// branch.
        /// </summary>
        public byte[] bytesData;
        public string postData;
        public WWWForm formData;
        public List<IMultipartFormSection> listMultipartFormSections;
        public byte[] boundary;
        public Dictionary<string,string> formFields;

        public cRequestPOST( string url, byte[] _bodyData, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame )
                    : base( url, RequestManagerUNet.eMethod.POST, headerFields, cbDone, cbEachFrame )
        {
            bytesData = _bodyData;
        }

        public cRequestPOST( string url, string _postData, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame )
                    : base( url, RequestManagerUNet.eMethod.POST, headerFields, cbDone, cbEachFrame )
        {
            postData = _postData;
        }
        
        public cRequestPOST( string url, WWWForm _formData, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame )
                    : base( url, RequestManagerUNet.eMethod.POST, headerFields, cbDone, cbEachFrame )
        {
            formData = _formData;
        }

        public cRequestPOST( string url, List<IMultipartFormSection> _listMultipartFormSections, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame )
                    : base( url, RequestManagerUNet.eMethod.POST, headerFields, cbDone, cbEachFrame )
        {
            listMultipartFormSections = _listMultipartFormSections;
        }

        public cRequestPOST( string url, List<IMultipartFormSection> _listMultipartFormSections, byte[] _boundary, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame )
                    : base( url, RequestManagerUNet.eMethod.POST, headerFields, cbDone, cbEachFrame )
        {
            listMultipartFormSections = _listMultipartFormSections;
            boundary = _boundary;
        }

        /// <summary>
        /// The fields are handed to UnityWebRequest.Post, which sends them as a URL-encoded form.
        /// </summary>
        public cRequestPOST( string url, Dictionary<string,string> _formFields, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame )
                    : base( url, RequestManagerUNet.eMethod.POST, headerFields, cbDone, cbEachFrame )
        {
            formFields = _formFields;
        }

        /// <summary>
        /// Checks the body fields in a fixed order and assigns www in each matching branch, so with
        /// more than one set the last match would win; with one set, exactly one branch builds the
        /// request.
        /// </summary>
        public override void InstantiateUnityWebRequest()
        {
            if( bytesData != null)
            {
                www = new UnityWebRequest( mUrl, UnityWebRequest.kHttpVerbPOST );
                // The raw bytes are set as the upload handler, so the request sends
                // these bytes as its body.
                UploadHandlerRaw uploadHandler = new UploadHandlerRaw( bytesData );
                www.uploadHandler = uploadHandler;
                // The constructor used above attaches no download handler, so without this buffer
                // the reply body could not be read through downloadHandler after completion.
                www.downloadHandler = new DownloadHandlerBuffer();
            }

            if( postData != null )
            {
                www = UnityWebRequest.Post( mUrl , postData );
            }

            if( formData != null )
            {
                www = UnityWebRequest.Post( mUrl, formData );
            }

            if( formFields != null)
            {
                www = UnityWebRequest.Post( mUrl , formFields );
            }

            if( listMultipartFormSections != null)
            {
                // A null boundary lets UnityWebRequest generate the multipart separator; a given
                // one is used as is.
                if( boundary == null )
                    www = UnityWebRequest.Post( mUrl , listMultipartFormSections );
                else
                    www = UnityWebRequest.Post( mUrl , listMultipartFormSections, boundary );
            }
        }
    }
    
    // =============================================
    // PUT Class
    // =============================================
    public class cRequestPUT : cRequest
    {
        /// <summary>
        /// One of the two is set per constructor, and InstantiateUnityWebRequest picks the Put
        /// overload from whichever is non-null.
        /// </summary>
        string stringBodyData;
        byte[] bytesBodyData;

        public cRequestPUT( string url, string bodyData, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame )
                    : base( url, RequestManagerUNet.eMethod.PUT, headerFields, cbDone, cbEachFrame )
        {
            stringBodyData = bodyData;
        }

        public cRequestPUT( string url, byte[] bodyData, Dictionary<string, string> headerFields, requestCallback cbDone, requestCallback cbEachFrame )
                    : base( url, RequestManagerUNet.eMethod.PUT, headerFields, cbDone, cbEachFrame )
        {
            bytesBodyData = bodyData;
        }

        public override void InstantiateUnityWebRequest()
        {
            if( stringBodyData != null)
                www = UnityWebRequest.Put( mUrl, stringBodyData );

            if( bytesBodyData != null)
                www = UnityWebRequest.Put( mUrl, bytesBodyData );
        }
    }

    // =============================================
    // HEAD Class
    // =============================================
    public class cRequestHEAD : cRequest
    {
        public cRequestHEAD(string url, Dictionary<string,string> headerFields, requestCallback cbDone, requestCallback cbEachFrame)
                    : base( url, RequestManagerUNet.eMethod.HEAD, headerFields, cbDone, cbEachFrame )
                {
                }

        public override void InstantiateUnityWebRequest()
        {
            // Only the response headers are of use here; GetFileSize reads them.
            www = UnityWebRequest.Head( mUrl );
        }
    }

    // =============================================
    // DELETE Class
    // =============================================
    public class cRequestDELETE : cRequest
    {
        public cRequestDELETE(string url, Dictionary<string,string> headerFields, requestCallback cbDone, requestCallback cbEachFrame)
                    : base( url, RequestManagerUNet.eMethod.DELETE, headerFields, cbDone, cbEachFrame )
                {
                }

        public override void InstantiateUnityWebRequest()
        {
            www = UnityWebRequest.Delete( mUrl );
        }
    }

    // =============================================
    // GET Class
    // =============================================
    public class cRequestGET : cRequest
    {
        public cRequestGET(string url, Dictionary<string,string> headerFields, requestCallback cbDone, requestCallback cbEachFrame)
                    : base( url, RequestManagerUNet.eMethod.GET, headerFields, cbDone, cbEachFrame )
                {
                }

        public override void InstantiateUnityWebRequest()
        {
            www = UnityWebRequest.Get( mUrl );
            www.chunkedTransfer = true; // to prevent error CURL
        }
    }
    
    // =============================================
    // Class on Request
    // =============================================
    static public GUIStyle style;
    /// <summary>
    /// Common state of one queued request. The manager reads mStarted and canBeDeleted to schedule
    /// it, subclasses supply www through InstantiateUnityWebRequest, and callers read mResult and
    /// www in their callbacks. Lifecycle: construct, Start once, Process each frame until done, or
    /// Stop at any point.
    /// </summary>
    public abstract class cRequest
    {
        public UnityWebRequest www;
        public AsyncOperation asyncOperation;
        /// <summary>
        /// Set once the request finished or was stopped; from then on the manager no longer starts
        /// or polls it and may remove it.
        /// </summary>
        public bool canBeDeleted;
        public string mUrl;
        /// <summary>
        /// Owned copy of the caller's headers, filled in the constructor and applied in Start.
        /// </summary>
        public Dictionary<string, string> mHeaderFields = new Dictionary<string, string>();
        requestCallback mCallbackDone;
        requestCallback mCallbackEachFrame;
        public bool mStarted;
        public eMethod mMethod;
        public eRequestResult mResult;

        public cRequest(string url, eMethod method, Dictionary<string,string> headerFields, requestCallback cbDone, requestCallback cbEachFrame)
        {
            mUrl = url;
            mCallbackDone = cbDone;
            mCallbackEachFrame = cbEachFrame;
            canBeDeleted = false;
            mStarted = false;
            mResult = eRequestResult.Running;

            mMethod = method;

            // Entries are copied, so later changes to the caller's dictionary do not reach this
            // request; a null dictionary leaves it empty.
            if( headerFields != null)
            {
                foreach( KeyValuePair<string,string> kvp in headerFields)
                {
                    mHeaderFields.Add(kvp.Key, kvp.Value);
                }
            }
        }

        /// <summary>
        /// Must assign www, since Start uses it right after.
        /// </summary>
        public abstract void InstantiateUnityWebRequest();

        public void Start()
        {
            // www must exist before headers are set, and headers must be set before Send, because
            // UnityWebRequest rejects header changes after the request is sent.
            InstantiateUnityWebRequest();

            mStarted = true;
            foreach ( KeyValuePair<string,string> header in mHeaderFields )
            {
                www.SetRequestHeader( header.Key, header.Value);
            }

            asyncOperation = www.Send();
        }

        /// <summary>
        /// Works before or after Start: before, www is null and nothing is aborted, and the set
        /// canBeDeleted keeps Process from ever starting it. The done callback then runs with
        /// mResult Aborded, which IsError reports as false.
        /// </summary>
        public void Stop()
        {
            canBeDeleted = true;
            if(www != null)
            {
                www.Abort();
            }
            mResult = eRequestResult.Aborded;
            if(mCallbackDone != null)
                mCallbackDone(this);
        }

        /// <summary>
        /// Only Error counts; Running, Complete and Aborded all return false.
        /// </summary>
        public bool IsError()
        {
            return mResult == eRequestResult.Error;
        }

        /// <summary>
        /// Polls once per frame while started; a request not yet started does nothing.
        /// </summary>
        public void Process() // called from RequestManagerUNet.Process
        {
            if (mStarted)
            {
                if(www.isDone)
                {
                    // Success needs both an empty error and status 200 or 206, so any other
                    // status, e.g. 201 or 204, is recorded as Error even when no transport error
                    // occurred.
                    if( string.IsNullOrEmpty(www.error ) && (www.responseCode == 200 || www.responseCode == 206) )
                    {
                        Debug.LogWarning("Request Done");
                        mResult = eRequestResult.Complete;
                    }
                    else
                    {
                        Debug.LogWarning("Request Response ERROR: " + www.error + " [code http: " + www.responseCode + "]" + "\nOn URL: " + www.url);
                        mResult = eRequestResult.Error;
                    }
                    // Setting canBeDeleted before the callback means this completion path runs
                    // once, because Process skips the request from the next pass on.
                    canBeDeleted = true;
                    if(mCallbackDone != null)
                        mCallbackDone(this);
                }
                else
                {
                    if(mCallbackEachFrame != null)
                        mCallbackEachFrame(this);
                }
            }
        }
    };

    // ==========================================================
    // HEAD
    // ==========================================================
    public static cRequest GetFileSize( string url, System.Action<bool, int, bool> cbResult)
    {
        InitIfNecessary();
        Debug.LogWarning("GetSize AddRequest: " + url);
        // The result arrives as (success, length, acceptsRanges); on failure it is (false, 0,
        // false).
        var req = HEAD(url, null, ( r =>
        {
            if( r.IsError() )
            {
                if( cbResult != null )
                    cbResult( false, 0, false );
            }
            else
            {
                var headerContentLengthStr = r.www.GetResponseHeader("Content-Length");
                int headerContentLength = 0;
                // A missing or non-numeric Content-Length leaves the length at 0 and the parse
                // result is not passed on, so 0 means either an empty file or an unknown size.
                // Example: Content-Length 1048576 with Accept-Ranges bytes gives (true, 1048576,
                // true).
                bool b = int.TryParse( headerContentLengthStr, out headerContentLength );

                var headerAcceptRanges = r.www.GetResponseHeader("Accept-Ranges");
                // Only the exact value bytes counts as range support; none, another value or a
                // missing header gives false.
                bool bHeaderAcceptRanges = (headerAcceptRanges != null && headerAcceptRanges == "bytes");

                if( cbResult != null )
                    cbResult( true, headerContentLength, bHeaderAcceptRanges );
            }
        }), null );
        
        return req;
    }

    public static cRequest DownloadFile( string url, System.Action<eRequestResult, byte[], string> cbResult, requestCallback cbEachFrame )
    {
        InitIfNecessary();

        var req = GET(url, null, ( r =>
        {
            // On Error the callback gets no data and the www error text; otherwise it gets
            // mResult, the downloaded bytes and an empty message.
            if( r.IsError() )
            {
                if( cbResult != null )
                    cbResult( r.mResult, null, r.www.error );
            }
            else
            {
                // A request ended with Stop is not an Error and reaches this branch with mResult
                // Aborded; the null check on www covers one stopped before it was started.
                if( cbResult != null )
                    cbResult( r.mResult, r.www != null ? r.www.downloadHandler.data : null, string.Empty );
            }

        }), cbEachFrame );

        return req;
    }

    /// <summary>
    /// The Range header has the form bytes=start-end, end inclusive: start 100 and len 50 send
    /// "bytes=100-149". A 206 reply counts as success in cRequest.Process.
    /// </summary>
    public static cRequest DownloadPartFile( string url, int start, int len, System.Action<eRequestResult, byte[], string> cbResult, requestCallback cbEachFrame )
    {
        InitIfNecessary();

        var headers = new Dictionary<string, string>();
        int end = start + len - 1;
        headers.Add( "Range", "bytes=" + start + "-" + (end) );
        // A server that honours the header replies 206, which Process accepts; one that ignores it
        // and replies 200 with the whole file also counts as Complete, so the bytes received can
        // exceed len.
        var req = GET(url, headers, ( r =>
        {
            if( r.IsError() )
            {
                if( cbResult != null )
                    cbResult( r.mResult, null, r.www.error );
            }
            else
            {
                Debug.Log( "DownloadPartFile - receivedData len = " + r.www.downloadHandler.data.Length );
                if( cbResult != null )
                    cbResult( r.mResult, r.www.downloadHandler.data, string.Empty );
            }

        }), cbEachFrame );

        return req;
    }

    // ==========================================================
    // GUI
    // ==========================================================
    static public void DoGUI_RequestUnet()
    {
        // GUIStyle is a reference type, so these lines restyle the current skin's box style itself
        // rather than a copy; the loop below also installs it as the skin's textArea style.
        style = GUI.skin.box;
        style.normal.textColor = Color.white;
        style.alignment = TextAnchor.UpperLeft;
        GUI.color = Color.white;
        GUILayout.Label("REQUEST UNET");          
        
        // The toggle is drawn before the play-mode check, so RemoveLastItem can be set even
        // outside play mode; the request list is drawn only while playing.
        RemoveLastItem = GUILayout.Toggle(RemoveLastItem, "RemoveLastItem automaticaly" );
        if(!Application.isPlaying)
            return;
        
        scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(850f), GUILayout.Height(600f));
        int nb = 0;
        foreach (cRequest r in mItemList)
        {
            GUI.color = Color.white;
            GUILayout.Space(10f);
            // nb is the entry's index in mItemList, counted as the loop goes.
            GUILayout.Label( nb + " ---------------------------------------" );
            GUI.color = Color.cyan;

            GUI.skin.box = style;
            GUI.skin.textArea = style;

            GUILayout.TextArea( r.mMethod + " - " + r.mUrl, GUILayout.Width( 800f ) );

            // HEADER
            GUI.color = Color.white;
            GUILayout.Label("HEADER");
            foreach( KeyValuePair<string,string> kvp in r.mHeaderFields)
            {
                GUILayout.Label("   " + kvp.Key + " : " + kvp.Value);
            }
            // - body data
            if( r.mMethod == eMethod.POST )
            {
                // Only cRequestPOST constructors pass eMethod.POST to the base, so this cast holds
                // for requests created by the helpers here.
                cRequestPOST p = (cRequestPOST)r;
                GUILayout.Label("bytesData (bytes): " + (p.bytesData != null ? "" + p.bytesData.Length : "NULL") + " bytes");
                GUILayout.Label("postData (string): " + (p.postData != null ? p.postData : "NULL") );
                GUILayout.Label("boundary (bytes): " + (p.boundary != null ? "" + p.boundary.Length : "NULL") + " bytes");
                // - multipart data
                if( p.listMultipartFormSections != null)
                {
                    GUILayout.Label("Multipart Form Sections");
                    foreach (IMultipartFormSection section in p.listMultipartFormSections)
                    {
                        GUILayout.Label("   " + section.sectionName + " : Data " + (section.sectionData != null ? "" + section.sectionData.Length : "NULL") + " bytes");
                    }
                }
                // - form
                GUILayout.Label("FORM");
                if( p.formFields != null )
                {
                    foreach( KeyValuePair<string,string> kvp in p.formFields)
                    {
                        GUILayout.Label("   " + kvp.Key + " : " + kvp.Value );
                    }
                }
            }

            GUILayout.BeginHorizontal();
            // Copies the request URL, not the reply.
            if( GUILayout.Button( "Copy clipboard", GUILayout.Width( 100 ) ) )
            {
                GUIUtility.systemCopyBuffer = r.mUrl;
            }
            GUILayout.EndHorizontal();

            // BODY
            if(r.www != null)
            {
                if(r.www.isDone)
                {
                    if( !string.IsNullOrEmpty(r.www.error) )
                    {
                        GUI.color = Color.red;
                        GUILayout.TextArea( r.www.error, GUILayout.Width( 800f ) );
                        GUI.color = Color.white;
                        GUILayout.BeginHorizontal();
                        if( GUILayout.Button( "Copy clipboard", GUILayout.Width( 100 ) ) )
                        {
                            GUIUtility.systemCopyBuffer = r.www.error;
                        }
                        GUILayout.EndHorizontal();
                    }
                    else
                    {
                        GUI.color = Color.green;
                        if(r.www.downloadHandler != null && r.www.downloadHandler.text != null)
                        {
                            // Reply text of 500 characters or more is replaced by ... in the
                            // panel; the copy button below still copies the full text.
                            string display = (r.www.downloadHandler.text.Length < 500) ? r.www.downloadHandler.text : "...";
                            GUILayout.TextArea(display, GUILayout.Width( 800f ) );
                        }
                        GUI.color = Color.white;
                        GUILayout.BeginHorizontal();
                        if( GUILayout.Button( "Copy clipboard", GUILayout.Width( 100 ) ) )
                        {
                            GUIUtility.systemCopyBuffer = r.www.downloadHandler.text;
                        }
                        if( GUILayout.Button( "Json Url", GUILayout.Width( 100 ) ) )
                        {
                            // Opens an external JSON formatter page in the browser with the
                            // request URL appended after the # sign.
                            Application.OpenURL("https://jsonformatter.curiousconcept.com/#" + r.www.url);
                        }
                        GUILayout.EndHorizontal();
                    }
                    GUI.color = Color.white;
                }
                else
                {
                    // Shown while the request is in flight; a queued request not yet started has
                    // www null and shows neither block.
                    GUILayout.Label("Progress Download: " + r.www.downloadProgress);
                    GUILayout.Label("Progress Upload: " + r.www.uploadProgress);
                }
            }
            GUI.color = Color.white;
            // Display only: the toggles' return values are discarded, so clicking them changes
            // nothing.
            GUILayout.Toggle(r.canBeDeleted, "canBeDeleted");
            GUILayout.Toggle(r.mStarted, "mStarted");

            nb++;
        }
        GUILayout.EndScrollView ();
    }
}
