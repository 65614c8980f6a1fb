/*
 * Drives a one-shot startup load of server data and reports its progress.
 * StartDownloadAllResourcesFromDB resets the shared static lists, stores the callbacks and starts
 * the params, contents and optional user-responses requests. Each request adds a label to
 * mDownloadingItems and removes it through LoadDataResultProcess when it answers; LoadImage does
 * the same with its path. Process must be called repeatedly: each call handles the current state,
 * reports pending and failed labels through the update callback, and advances once
 * mDownloadingItems is empty, ending with the end callback, post-load initialization and the
 * Terminate state. GetFile serves bytes from the local cache or downloads and caches them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Net.NetworkInformation;
using JsonFx.Json;
using AldaRix;

namespace Data
{
    public class GameData
    {
        /// <summary>
        /// Process only moves these states forward, one step per call: ProcessRequest, then
        /// DownloadingDatas, then ReadyToInitializeSomeStuff, then Terminate; Nothing and Terminate
        /// do no work.
        /// </summary>
        public enum eState
        {
            Nothing,
            ProcessRequest,
            DownloadingDatas,
            ReadyToInitializeSomeStuff,
            Terminate,
        }

        private static eState mState = eState.Nothing;
        /// <summary>
        /// Labels of requests still in flight, such as "Request Params" or an image path. Process
        /// waits for this list to drain before moving on, so every label added must later be
        /// removed with exactly the same string.
        /// </summary>
        private static List<string> mDownloadingItems = new List<string>();
        private static List<string> mDownloadedItems = new List<string>();
        /// <summary>
        /// Failed items as rich-text lines colored red, shown through the update callback; a
        /// non-empty list makes the end callback report false.
        /// </summary>
        private static List<string> mErrorItems = new List<string>();
        private static float mElapsedTime = 0f;
        /// <summary>
        /// Both are set by StartDownloadAllResourcesFromDB and either may be null. The end callback
        /// gets true only when no error was recorded. The update callback gets the newline-joined
        /// pending and error labels on every Process call in the two download states.
        /// </summary>
        private static Action<bool, string> mCallbackEndDownload = null;
        private static Action<string> mCallbackUpdateDownload = null;

        public static Dictionary<int, Batiment> mBatiments = new Dictionary<int, Batiment>();      
        public static Dictionary<string, Language> mLanguages = new Dictionary<string, Language>();
        public static Dictionary<string, LocalisationData> mLocalisations = new Dictionary<string, LocalisationData>();
        /// <summary>
        /// Keyed by param id. It is filled first from the local params file, then replaced by the
        /// server list when LoadData_Params succeeds, and is read by the Params getters.
        /// </summary>
        public static Dictionary<string, Param> mParams = new Dictionary<string, Param>();

        // -------------------------------------------------------------
        public static void Init()
        {
            // Goes through SetState, so the exit hook of the previous state runs and the elapsed
            // time is reset.
            SetState(eState.Nothing);
        }

        // -------------------------------------------------------------
        public static void Process()
        {
            // Each call handles only the current state, so once the pending list is empty in
            // ProcessRequest it takes three more calls to reach Terminate.
            switch (mState)
            {
                case eState.Nothing:
                    break;

                case eState.ProcessRequest:
                    {
                        string txt = string.Empty;
                        int count = 0;
                        foreach (string str in mDownloadingItems)
                        {
                            // Puts a newline before every item except the first, listing pending
                            // labels before errors; for example, pending "a" and "b" with no
                            // errors give "a\nb".
                            txt = txt + ((count++ > 0) ? "\n" : string.Empty) + str;
                        }

                        foreach (string str in mErrorItems)
                        {
                            txt = txt + ((count++ > 0) ? "\n" : string.Empty) + str;
                        }

                        if (mCallbackUpdateDownload != null)
                            mCallbackUpdateDownload(txt);

                        // An empty pending list here means every request started by
                        // LoadDataFromWebService, and any image load, has answered; the next state
                        // again waits for the list to empty.
                        if (mDownloadingItems.Count == 0)
                        {
                            LoadDataFromServeur();
                            SetState(eState.DownloadingDatas);
                        }
                    }
                    break;

                case eState.DownloadingDatas:
                    {
                        string txt = string.Empty;
                        int count = 0;
                        foreach (string str in mDownloadingItems)
                        {
                            txt = txt + ((count++ > 0) ? "\n" : string.Empty) + str;
                        }

                        foreach (string str in mErrorItems)
                        {
                            txt = txt + ((count++ > 0) ? "\n" : string.Empty) + str;
                        }

                        if (mCallbackUpdateDownload != null)
                            mCallbackUpdateDownload(txt);

                        if (mDownloadingItems.Count == 0)
                        {
                            // Success means no item failed during the whole run, since mErrorItems
                            // is cleared only when a new run starts.
                            if (mCallbackEndDownload!=null)
                                mCallbackEndDownload(mErrorItems.Count==0, string.Empty);

                            // Destroys the group with this name, which LoadImage fills with
                            // textures when it is passed that name.
                            DynamicObjectsGroupsManager.DestroyGroup("LoadDataFromServeur");
                           
                            SetState(eState.ReadyToInitializeSomeStuff);
                        }
                    }
                    break;

                case eState.ReadyToInitializeSomeStuff:
                {
                        // Post-load initialization runs only after the end callback has fired.
                        // Assets no longer referenced are then freed and a collection is forced
                        // before the folder display is refreshed.
                        EventsManagerLecteur.InitAfterDataLoaded();

                        Resources.UnloadUnusedAssets();
                        System.GC.Collect();

                        FoldersManager.UpdateDisplay();

                        SetState(eState.Terminate);
                    }
                    break;
                    
                case eState.Terminate:
                    {
                    }
                    break;
            }

        }

        // -------------------------------------------------------------
        public static void StartDownloadAllResourcesFromDB(Action<bool, string> cb, Action<string> cbUpdateDescSablier = null)
        {
            // Only the ProcessRequest state is refused. From any other state, including
            // DownloadingDatas or Terminate, a new run starts and replaces the lists and
            // callbacks.
            if (GetState() == eState.ProcessRequest)
            {
                LogManager.LogWarning(eLogCat.DataManager.ToString(), "Unable to StartDownloadAllResourcesFromDB because already Downloading.", true);
                if (cb != null)
                    cb(false, "Already Downloading !");
                return;
            }

            SetState(eState.ProcessRequest);

            // Cleared before LoadDataFromWebService adds its first label, so labels and errors
            // from an earlier run don't count toward this one.
            mDownloadedItems.Clear();
            mDownloadingItems.Clear();
            mErrorItems.Clear();

            mCallbackEndDownload = cb;
            mCallbackUpdateDownload = cbUpdateDescSablier;

            Debug.Log("Download All Resources From DB");

            // The state is set before the requests start, so Process begins in ProcessRequest and
            // waits on the labels this call adds.
            LoadDataFromWebService();
        }

        // -------------------------------------------------------------
        public static void InformError(string str)
        {
            // Only logs under the DataManager category; it doesn't add to mErrorItems, so it has
            // no effect on the success flag of a run.
            LogManager.LogError(string.Empty + eLogCat.DataManager, str, true);
        }

        // -------------------------------------------------------------
        public static void CleanCache()
        {
            LogManager.Log("Cache", "Clean Cache", true);
            CacheSystem.Cache.ClearItemsData();
        }

        // -------------------------------------------------------------
        public static void LoadImage(string path, Action<Texture2D> cb, string dynamicGroupObject = null, bool ignoreCache = false)
        {
			Debug.Log("LoadImage " + path);
            // Registering the path as pending makes Process wait for this image before advancing;
            // the callback below removes it by the same string.
            mDownloadingItems.Add(path);
            GetFile(path,
                (string res, byte[] data, bool fromCache) =>
                {
                    if (data != null)
                    {
                        LogManager.LogGood(eLogCat.DataManager.ToString(), "LoadImage " + path + " OK", true);
                    }
                    else
                    {
                        LogManager.LogError(eLogCat.DataManager.ToString(), "LoadImage " + path + " ERROR", true);
                    }

                    mDownloadingItems.Remove(path);
                    mDownloadedItems.Add(path + " " + (fromCache ? "from Cache" : "from Http") + " " + ((data != null) ? "Done" : "ERROR"));

                    if (data != null)
                    {
                        mDownloadedItems.Add(path + " " + (fromCache ? "from Cache" : "from Http") + " " + ((data != null) ? "Done" : "ERROR"));
                    }
                    else
                    {
                        // A failed fetch is recorded as a red error line, which makes the run
                        // report false to the end callback.
                        mErrorItems.Add("<color=#ff0000ff>" + path + " " + (fromCache ? "from Cache" : "from Http") + " " + ((data != null) ? "Done" : "ERROR") + "</color>");
                    }

                    // Texture2D.LoadImage replaces this placeholder's size and pixels with the
                    // decoded PNG or JPEG data. It returns false when the bytes aren't a supported
                    // format, and then the "Textures/no" texture from Resources is used instead.
                    Texture2D img = new Texture2D(10, 10);

                    if (data!=null)
                    { 
                        bool bLoadingResultat = img.LoadImage(data);
                        if (!bLoadingResultat)
                        {
                            LogManager.LogError(eLogCat.DataManager.ToString(), "LoadImage " + path + " ERROR with file format !!! (not PNG or JPEG)", true);
                            img = Resources.Load<Texture2D>("Textures/no");
                            img.name = "no";
                        }

                        // When bytes arrived, the texture now held in img, decoded or fallback, is
                        // added to the named group; the fallback used for missing bytes is not
                        // added.
                        if (dynamicGroupObject != null)
                        {
                            DynamicObjectsGroupsManager.AddObject(dynamicGroupObject, img);
                        }
                    }
                    else
                    {
                        img = Resources.Load<Texture2D>("Textures/no");
                        img.name = "no";
                    }

                    LogManager.Log(eLogCat.DataManager + string.Empty, "Texture loaded resolution: " + img.width + "," + img.height, true);

                    // The callback gets a texture in every case; a failed fetch or decode is
                    // marked by the name "no".
                    if (cb != null)
                        cb(img);
                },
                ignoreCache
            );             
        }

        // -------------------------------------------------------------
        public static void GetFile(string url, Action<string, byte[], bool> cb, bool ignoreCache = false)
        {
            // A cached copy is used unless ignoreCache is set; the callback then runs right away,
            // inside this call, with fromCache true.
            if (CacheSystem.Cache.HasItem(url) && !ignoreCache)
            {
                string path = CacheSystem.Cache.GetItemPath(url);

                if (cb != null)
                    cb(url, CacheSystem.Cache.GetItemBytes(url), true);
            }
            else
            {
                RequestManager.AddRequest(url,
                    (RequestManager.cRequest req) =>
                    {
          
                        if (!req.IsError())
                        {
                            // Downloaded bytes are always passed to the cache, even with
                            // ignoreCache, and the cache data is saved right after each download.
                            CacheSystem.Cache.AddItem(url, req.www.bytes);
                            CacheSystem.Cache.SaveItemsData();

                            if (cb != null)
                                cb(url, req.www.bytes, false);
                        }
                        else
                        {
                            // A failed request yields null bytes with fromCache false; LoadImage
                            // turns that into an error line and the fallback texture.
                            if (cb != null)
                                cb(url, null, false);
                        }
                    }
                );
            }
        }

        public static void GetVersion(Action<bool, float> cb)
        {
            // A null result reports false with version 0. Otherwise the string result is parsed,
            // so "2.1" gives 2.1f with true.
            Webservice.GetVersion(
                (object userObject, object resultObject) =>
                {
                    float res = 0;
                    if (resultObject != null)
                    {
                        string s = (string)resultObject;
                        // float.Parse uses the invariant culture, so a result like "1.5" reads the
                        // same whatever the system's decimal separator is.
                        res = float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    if (cb != null)
                    {
                        cb((resultObject != null) ? true : false, res);
                    } 
                },
                null);
        }

        // -------------------------------------------------------------
        public static void LoadDataFromServeur()
        {
        }

        public static void LoadDataResultProcess(string str, bool res)
        {
            if (res)
            {
                LogManager.LogGood(eLogCat.DataManager.ToString(), "LoadData_" + str + " OK", true);
            }
            else
            {
                LogManager.LogError(eLogCat.DataManager.ToString(), "LoadData_" + str + " ERROR", true);
            }

            // Removes the label built as "Request " plus str, so str must match the name used when
            // the request was added: "Params" removes "Request Params". A false result adds a red
            // "Params ERROR" line instead of a done entry.
            mDownloadingItems.Remove("Request " + str);
            if (res)
            {
                mDownloadedItems.Add(str + " " + ((res) ? "Done" : "ERROR"));
            }
            else
            {
                mErrorItems.Add("<color=#ff0000ff>" + str + " " + ((res) ? "Done" : "ERROR") + "</color>");
            }
        }

        // -------------------------------------------------------------
        public static void LoadDataFromWebService()
        {
            mDownloadingItems.Add("Request Params");
            // The local params file is read first, so mParams holds the last saved values. A
            // successful server answer replaces them and is written back; a failed one leaves the
            // file values in place.
            Params.LoadParamsFile();
            LoadData_Params((bool res0) =>
            {
                LoadDataResultProcess("Params", res0);

                if (res0)
                {
                    Params.WriteParamsFile();
                }

				// These labels are added in the same callback, right after "Request Params" was
				// removed. The contents check and the optional user-responses send are started one
				// after the other without waiting on each other, and each removes its own label.
				mDownloadingItems.Add("Request Contenus");
                Check_Contenus((bool res) =>
                {
                    LoadDataResultProcess("Contenus", res);
                });

                // The user-responses send is started, and counted as pending, only when the
                // setting asks to send data at start.
                if (MimeVex.Settings.TryToSendDataAtStart)
                {
                    mDownloadingItems.Add("Request UsersResponses");
                    UsersResponsesManager.TryToSendAllData((bool res) =>
                    {
                        LoadDataResultProcess("UsersResponses", res);
                    });
                }
           });
        }

        //---------------------------------------------------
        public static void Check_Contenus(Action<bool> cb)
        {
            Webservice.CheckContenus(
                (object userObject, object resultObject) =>
                {
                    if (resultObject != null)
                    {
                        Dictionary<string, object> status = (Dictionary<string, object>)resultObject;
                        List<ContentSystem.ContentDesc> localContenti = ContentsManager.GetContentList();

                        foreach (KeyValuePair<string, object> kdv in status)
                        {
                            // The server answers a map from content name to a string. Only entries
                            // whose value is the string "false" remove the matching local content;
                            // names with no local match are ignored.
                            if ((string)kdv.Value == "false")
                            {
                                ContentSystem.ContentDesc cont = ContentsManager.ContentsListContainGivenName(kdv.Key);

                                if (cont != null)
                                {
                                    Debug.LogWarning("CHECK Contenus - REMOVE CONTENT : "+ cont.code+"   "+ GetFirstLocalizedTitre(cont));
                                    ContentsManager.RemoveContent(cont);
                                }
                            }
                        }

                        // The content file is rewritten after every non-null answer, even when
                        // nothing was removed. A null answer leaves local contents and the file
                        // untouched and reports false.
                        ContentsManager.WriteContenuFile();
                    }

                    if (cb != null)
                    {
                        cb((resultObject != null) ? true : false);
                    }
                },
                null);
        }

        public static string GetFirstLocalizedTitre(ContentSystem.ContentDesc c)
        {
            // Returns the label of whichever localized entry the dictionary enumerates first, or
            // an empty string when there are none.
            foreach (KeyValuePair<SystemLanguage, ContentSystem.LocalizedContentDesc> kdv in c.mLocalizedContents)
            {
                return kdv.Value.libelle;
            }
            return string.Empty;
        }

        //---------------------------------------------------
        public static void LoadData_Contenus(Action<bool> cb)
        {
            Webservice.GetContenus(
                (object userObject, object resultObject) =>
                {
                    if (resultObject != null)
                    {
                        List<ContentSystem.ContentDesc> localContenti = ContentsManager.GetContentList();

                        List<ContentSystem.ContentDesc> contenti = resultObject as List<ContentSystem.ContentDesc>;
                        string obsoleteContentCode = string.Empty;

                        foreach (ContentSystem.ContentDesc c in contenti)
                        {
                            ContentSystem.ContentDesc localContent = ContentsManager.ContentsListContainGivenName(c.code);
                            // A local content with the same code but a different date is flagged
                            // obsolete on both copies, for example local date "A" against server
                            // date "B". Equal dates, or no local copy, leave the flags unchanged.
                            if (localContent != null && localContent.date != c.date)
                            {
                                LogManager.Log(eLogCat.ContentsManager + string.Empty, "LoadData_Contenus: On efface ce contenu " + localContent.code + " car notre date interne (" + localContent.date + ") est différente de la date (" + c.date + ") du nouveau contenu du meme nom.", true);
                                obsoleteContentCode += localContent.code + "\n";
                                localContent.hasBeenDetectedObsolete = true; ;
                                c.hasBeenDetectedObsolete = true;
                            }
                            //Tricking to memorize the oldest date for each language
                            if (localContent != null)
                            {
                                foreach (KeyValuePair<SystemLanguage, ContentSystem.LocalizedContentDesc> kdv in c.mLocalizedContents)
                                {
                                    if (localContent.mLocalizedContents.ContainsKey(kdv.Key))
                                    {
                                        // For each language present in both copies, the server
                                        // entry takes the local dateOfLocalContent, so the locally
                                        // stored date carries over into the replacement list.
                                        c.mLocalizedContents[kdv.Key].dateOfLocalContent = localContent.mLocalizedContents[kdv.Key].dateOfLocalContent;
                                    }
                                }
                            }
                        }

                        // Clears and refills the list object returned by GetContentList with the
                        // server entries, so local contents missing from the server answer are
                        // dropped before the file is written.
                        localContenti.Clear();
                        foreach (ContentSystem.ContentDesc c in contenti)
                        {
                            localContenti.Add(c);
                        }

                        EventsManagerLecteur.OnDataJustUpdatedFromWebService();

                        ContentsManager.WriteContenuFile();
                    }

                    if (cb != null)
                    {
                        cb((resultObject != null) ? true : false);
                    }
                },
                null);
        }

        //---------------------------------------------------
        public static void LoadData_Params(Action<bool> cb)
        {
            Webservice.GetParams(
                (object userObject, object resultObject) =>
                {
                    if (resultObject != null)
                    {
                        // The server list fully replaces mParams, including values loaded from the
                        // local file; Dictionary.Add throws if the list repeats an id.
                        mParams.Clear();

                        List<Param> list = resultObject as List<Param>;
                        foreach (Param p in list)
                        {
                            mParams.Add(p.id, p);
                        }   

                        EventsManagerLecteur.OnDataJustUpdatedFromWebService();
                    }

                    if (cb != null)
                    {
                        cb((resultObject != null) ? true : false);
                    }
                },
                null);
        }

        // -------------------------------------------------------------
        public static void SetState(eState st)
        {
            // The hooks run before mState is assigned, so inside OnExitState and OnEnterState
            // GetState still returns the old state.
            OnExitState(mState);

            OnEnterState(st);

            mState = st;
            mElapsedTime = 0;
        }

        // -------------------------------------------------------------
        public static void OnExitState(eState exitedState)
        {
            switch (exitedState)
            {
                default: break;
            }
        }

        // -------------------------------------------------------------
        public static void OnEnterState(eState enteredState)
        {
            switch (enteredState)
            {
                default: break;
            }
        }

        // -------------------------------------------------------------
        public static eState GetState()
        {
            return mState;
        }

        // -------------------------------------------------------------
        public static string GetMacAddress()
        {
            string sMacAdress = string.Empty;

            // Walks every interface and logs each one with a non-empty address, but returns only
            // the first that is Ethernet and up. If none qualifies, the result is "errorMac" even
            // when other addresses were found.
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface adapter in nics)
            {
                PhysicalAddress address = adapter.GetPhysicalAddress();
                if (address.ToString() != string.Empty)
                {
                    sMacAdress = address.ToString();
                    Debug.Log(sMacAdress + " --> type=" + adapter.NetworkInterfaceType+ "    name="+ adapter.Name+ "    status="+ adapter.OperationalStatus);

                    if (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet && adapter.OperationalStatus == OperationalStatus.Up)
                    {
                        return sMacAdress;
                    }
                }
            }

            return "errorMac";
        }
    }
}
