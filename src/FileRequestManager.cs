/*
 * Downloads files to disk and uploads files, with each download kept in one static queue that a
 * hidden, self-created GameObject pumps every frame. FileDownload queues a cFileDownload, and the
 * Update-driven Process starts at most ItemsCanRunAtSameTime of them and drops those flagged
 * deletable. Each download is a state machine whose OnEnterState launches requests through
 * RequestManagerUNet; their callbacks write the file, move to End or Error and report through the
 * caller's callbacks. When the target file already exists and resuming is asked for, the remote
 * size is fetched first and only the missing byte range is requested. FileUpload bypasses the
 * queue and sends a single PUT right away.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FileRequestManager : MonoBehaviour {
	/// <summary>
	/// Holds the host object made by InitIfNecessary; while it is non-null, no second manager is
	/// created.
	/// </summary>
	public static		GameObject				mObj = null;
	
	/// <summary>
	/// Ceiling on downloads that are started and not yet deletable; Process fills free slots up to
	/// this number each frame.
	/// </summary>
	const int 			ItemsCanRunAtSameTime = 10;

	/// <summary>
	/// Every queued, running or finished-but-not-yet-removed download, shared by all static members
	/// and by the component's Update and OnApplicationQuit.
	/// </summary>
	static List<cFileDownload>					mItemList = new List<cFileDownload>();
	
	// ===================================================================
	// ===================================================================
	// ===================================================================	
	void Start()
    {
		Debug.Log("Start FileRequestManager");
		// Init has an empty body, so starting the component changes no state.
		Init();
    }

    // ===================================================================
    // ===================================================================
    // ===================================================================    
    void Update()
    {
		// Runs the static queue once per frame, so progress and new starts depend on this
		// component staying alive in the scene.
		Process();
	}

	// ===================================================================
	// ===================================================================
	// ===================================================================
	void OnApplicationQuit()
	{
		// Flushes whatever each running download has received so far, so a later resumed download
		// can continue from that data.
		foreach (var e in mItemList)
		{
			e.SaveImmeditaly();
		}
	}

	// ===================================================================
	// ===================================================================
	// ===================================================================
	public static void InitIfNecessary()
	{
		// Creates the host object the first time only; its Update drives Process from then on.
		if (mObj == null)
		{
			mObj = new GameObject("FileRequestManager");
			mObj.AddComponent<FileRequestManager>();
		}
	}

	// ===================================================================
	// ===================================================================
	// ===================================================================
	public static void Init()
    {
        
    }

    // ===================================================================
    // ===================================================================
    // ===================================================================
    public static void Process()
    {
		// Pour gerer le nb d'elements en dl simultanés
		int nbDlActive = 0;
        // Counts slots in use: an item is counted once it has left Nothing and has not yet reached
        // End or Error.
        foreach (var e in mItemList)
        {
            if (!e.mCanBeDeleted && e.IsStarted())
            {                
                nbDlActive++;
            }
        }

        // With 3 active and 12 waiting, futurDlActive is 10 - 3 = 7, so the first 7 waiting items
        // in list order are started and the rest wait for later frames.
        if (nbDlActive < ItemsCanRunAtSameTime)
		{
            int futurDlActive = ItemsCanRunAtSameTime - nbDlActive;
            int added = 0;
			foreach (var e in mItemList)
			{
                // Items in End or Error also count as started, so they are never restarted; Start
                // can move an item straight to End or Error within this same call.
                if (!e.IsStarted() && added < futurDlActive)
                {
                    e.Start();
                    added++;
                }
			}
		}

		// Per-item Process has an empty body, so progress actually arrives through the request
		// callbacks.
		for (int i = 0; i < mItemList.Count; i++)
		{
			if (!mItemList[i].mCanBeDeleted)
				mItemList[i].Process();
		}

		// Walks backwards so that RemoveAt does not shift items that are still to be checked.
		for(int i= mItemList.Count-1;i>=0; i--)
		{
			if (mItemList[i].mCanBeDeleted)
                mItemList.RemoveAt(i);
		}
	}

    // ===================================================================
    // ===================================================================
    // ===================================================================        
    public static cFileDownload FileDownload(string url, string pathname, bool reprise, Action<eRequestResult, string> cbResult, Action<float, float> cbEachFrame)
    {
		// Makes sure the per-frame pump exists before anything is queued.
		InitIfNecessary();
		Debug.LogWarning("FileDownload: "+url);
		// The constructor only records settings; the transfer starts on a later Process call, once
		// a slot is free.
		cFileDownload f = new cFileDownload(url, pathname, reprise, cbResult, cbEachFrame);
		mItemList.Add(f);
		// The returned handle lets the caller Stop the download or read its byte counts.
		return f;
	}
	
	// ===================================================================
	// ===================================================================
	// ===================================================================
	public enum eRequestResult { NotStarted, Running, Complete, Error, Aborded }
	/// <summary>
	/// One download moving through Nothing, Start, then GetFileSize or DownloadFile, then
	/// DownloadPartFile, and finally End or Error; End and Error set mCanBeDeleted so the manager
	/// removes it.
	/// </summary>
	public class cFileDownload
	{
		public enum eState { Nothing, Start, GetFileSize, DownloadFile, DownloadPartFile, End, Error }
		/// <summary>
		/// Private state, changed only through SetState so that the enter and exit handlers always
		/// run.
		/// </summary>
		eState 		mState;
		/// <summary>
		/// Set on entering End or Error; the manager then stops processing the item and removes it.
		/// </summary>
		public bool mCanBeDeleted;
		float		mElapsedTime;
		
		/// <summary>
		/// Remote length reported by the size request; it is used to size the missing range and the
		/// overall fraction.
		/// </summary>
		public int					mFileSize;
		/// <summary>
		/// Bytes known so far, counting local file bytes on a resume plus what has been received.
		/// </summary>
		public int					mTotalBytesRead;
		/// <summary>
		/// Whether the server supports byte ranges; resuming needs it.
		/// </summary>
		public bool					mAcceptRange;

		public string				mUrl;

		string  					mPathname;
		/// <summary>
		/// Resume flag: if true, an existing file is extended; if false, it is deleted and
		/// downloaded again.
		/// </summary>
		bool						mReprise;
		public Action<eRequestResult, string>    mCallbackResult;
		public Action<float, float>     mCallbackEachFrame;
		string						mError;

		/// <summary>
		/// Local file contents loaded when resuming; GetFileSize and DownloadPartFile both read its
		/// length, so it must be set before either state is entered.
		/// </summary>
		byte[]						mBuffer;

		RequestManagerUNet.cRequest	mDownloadRequest;
		RequestManagerUNet.cRequest	mGetFileSizeRequest;

		/// <summary>
		/// Outcome passed to mCallbackResult; it becomes Running on Start.
		/// </summary>
		eRequestResult  			mResult;

		// ===================================================================
		// ===================================================================
		// ===================================================================
		public cFileDownload(string url, string pathname, bool reprise, Action<eRequestResult, string> callbackResult, Action<float, float> callbackEachFrame)
		{
			mCanBeDeleted = false;
            mUrl = url;
            mPathname = pathname;
            mReprise = reprise;
            mCallbackResult = callbackResult;
            mCallbackEachFrame = callbackEachFrame;
			mResult = eRequestResult.NotStarted;
			mTotalBytesRead = 0;

            // ------------------------------------------
			// Si le fichier existe deja
			// alors enregistrer sa taille
			if (File.Exists(mPathname) && mReprise)
			{                
				try
				{
					var f = new System.IO.FileInfo(mPathname);
                    // The long file length is cast to int.
                    mTotalBytesRead = (int)f.Length;
				}				
				catch (Exception e)
				{
					Debug.LogError(e.Message);
				}
			}
			// mState already defaults to Nothing, so this call hits the same-state guard in
			// SetState and returns after logging a warning.
			SetState(eState.Nothing);
		}

        // ===================================================================
        // ===================================================================
        // ===================================================================
        public void Process()
		{

		}

        // ===================================================================
        // ===================================================================
        // ===================================================================
        public void Start()
		{
			Debug.Log("cFileDownload START");
			// Entering Start synchronously chooses and launches the first request.
			SetState(eState.Start);
		}

        // ===================================================================
        // ===================================================================
        // ===================================================================
        public void Stop()
		{
			Debug.Log("cFileDownload STOP");
            // Only the request matching the current state is stopped; in other states the item is
            // simply moved to End.
            switch (mState)
            {
                case eState.GetFileSize:
                    if (mGetFileSizeRequest != null)
                        mGetFileSizeRequest.Stop();
                    break;
                case eState.DownloadFile:
                case eState.DownloadPartFile:
                    if (mDownloadRequest != null)
                        mDownloadRequest.Stop();                    
                    break;
            }
			// End marks the item deletable and clears both request references, so the next Process
			// removes it.
			SetState(eState.End);
		}

        // ===================================================================
        // ===================================================================
        // ===================================================================
        public bool IsStarted()
        {
            // True in every state after Nothing, including End and Error.
            return (mState != eState.Nothing);
        }

        // ===================================================================
        // ===================================================================
        // ===================================================================
        public float GetGlobalProgression()
        {
			float res = 0;
            return res;
        }

        // ===================================================================
        // ===================================================================
        // ===================================================================       
        public float GetCurrentPartProgression()
        {
            float res = 0;
			return res;
		}

		// ===================================================================
		// ===================================================================
		// ===================================================================
		public void SaveImmeditaly()
		{
			Debug.LogWarning("SaveImmeditaly " + mPathname);
			// Only states with data in flight can write anything; in other states the call only
			// logs.
			switch (GetState())
			{
				case eState.DownloadFile:					
					// Overwrites the target file with the partial body received so far.
					if(mDownloadRequest != null 
                        && mDownloadRequest.www != null
                        && mDownloadRequest.www.downloadHandler != null
                        && mDownloadRequest.www.downloadHandler.data != null)
                    {
						try
						{
							File.WriteAllBytes(mPathname, mDownloadRequest.www.downloadHandler.data);
						}
						catch (Exception e)
						{
							Debug.LogError(e.Message);
						}                        
					}
					break;
				case eState.DownloadPartFile:
                    if (mDownloadRequest != null
                        && mDownloadRequest.www != null
                        && mDownloadRequest.www.downloadHandler != null
                        && mDownloadRequest.www.downloadHandler.data != null)
                    {
						// Cleared first so that a failed read leaves it null and the fallback
						// below is used.
						mBuffer = null;
						try
						{
							// Re-reads the file on disk as the prefix: with 4000 bytes on disk and
							// 1500 received, 5500 bytes are written.
							mBuffer = File.ReadAllBytes(mPathname);
						}
						catch (Exception e)
						{
							Debug.LogError(e.Message);
						}                        
                        if (mBuffer != null)
                        {
                            byte[] finalBuffer = new byte[mBuffer.Length + mDownloadRequest.www.downloadHandler.data.Length];
                            Array.Copy(mBuffer, finalBuffer, mBuffer.Length);
                            Array.Copy(mDownloadRequest.www.downloadHandler.data, 0, finalBuffer, mBuffer.Length, mDownloadRequest.www.downloadHandler.data.Length);
                            File.WriteAllBytes(mPathname, finalBuffer);                            
                        }
                        else
                        {
							try
							{
								// If the prefix could not be read, only the received range is
								// written.
								File.WriteAllBytes(mPathname, mDownloadRequest.www.downloadHandler.data);
							}
							catch (Exception e)
							{
								Debug.LogError(e.Message);
							}
							
						}                        
					}
                    break;
			}
		}

        // ===================================================================
        // ===================================================================
        // ===================================================================
        public void SetState(eState st)
		{
			// Re-entering the current state is ignored, so enter handlers never run twice in a row
			// for one state.
			if (mState == st)
			{
				Debug.LogWarning("cFileDownload SetState avec meme state: " + st);
				return;
			}
			Debug.Log("cFileDownload SetState : " + st);
			// mState is assigned before OnEnterState because enter handlers call SetState again,
			// for example Start leading to DownloadFile; the nested call must see the new state as
			// the one being exited.
			OnExitState(mState);
			mState = st;
			OnEnterState(st);
			// Runs after OnEnterState, so after a nested transition the timer is reset once by
			// each level.
			mElapsedTime = 0;
		}

		// ===================================================================
		// ===================================================================
		// ===================================================================
		public void OnExitState(eState exitedState)
		{
		}

		// ===================================================================
		// ===================================================================
		// ===================================================================
		public void OnEnterState(eState enteredState)
		{
			switch (enteredState)
			{
				case eState.Nothing:
                    break;

                case eState.Start:
					// Set before branching, so error paths below overwrite it with Error.
					mResult = eRequestResult.Running;
					// si le fichier existe deja 
                    if (File.Exists(mPathname))
					{
						// et si on ne veut pas reprendre alors on le supprime
						if (!mReprise)
						{
							try
							{
								Debug.LogWarning("### delete 1");
								// A non-resume request always starts from an empty file.
								File.Delete(mPathname);
							}
							catch (Exception e)
							{
								mError = e.Message.ToString();
								SetState(eState.Error);
								mResult = eRequestResult.Error;
								if (mCallbackResult != null)
									mCallbackResult(mResult, mError);
								break;
							}
							mTotalBytesRead = 0;
							SetState(eState.DownloadFile);
						}
						else // sinon on va chercher la taille restante a telecharger
						{
							try
							{
								// The whole local file is held in memory; its length becomes the
								// range start for the partial request.
								mBuffer = File.ReadAllBytes(mPathname);
								mTotalBytesRead = mBuffer.Length;
							}
							catch (Exception e)
							{
								mError = e.Message.ToString();
                                SetState(eState.Error);
                                mResult = eRequestResult.Error;
                                if (mCallbackResult != null)
                                    mCallbackResult(mResult, mError);
                                break;
                            }
                            // Before resuming, the remote size has to be known so the missing
                            // range can be computed.
                            SetState(eState.GetFileSize);
                        }
					}
                    else // sinon on telecharge direct le fichier
                    {
                        SetState(eState.DownloadFile);
                    }
                    break;
				case eState.GetFileSize:
                    // -----------------------------------------------------------------------------------------
					// Recupere la taille du fichier online et voir si elle est superieur a notre taille locale
                    mGetFileSizeRequest = RequestManagerUNet.GetFileSize(mUrl, (res, size, acceptRange) =>
                    {
                        mFileSize = size;                        
						mAcceptRange = acceptRange;

                        // Cases: request failed gives GetFileSize Error; remote is larger and
                        // ranges are accepted gives a partial download; remote is larger without
                        // range support gives the range error; remote is not larger gives Complete
                        // with nothing downloaded.
                        if (!res || mFileSize > mBuffer.Length)
						{
                            if (res && acceptRange)
                                SetState(eState.DownloadPartFile);
                            else
                            {
                                // The message tells a refused range apart from a failed size
                                // query.
                                mError = (res && !acceptRange) ? "HTTP Server not Accept Range on file" : "GetFileSize Error";
                                SetState(eState.Error);
                                mResult = eRequestResult.Error;
                                if (mCallbackResult != null)
                                    mCallbackResult(mResult, mError);
                                return;
                            }
                        }                            
                        else
                        {
							// The local copy is treated as complete when it is at least as long as
							// the remote file.
							Debug.Log("cFileDownload : le fichier est copmplet. remoteFileSize=" + mFileSize + "    In file buffer=" + mBuffer.Length);
							SetState(eState.End);
							mResult = eRequestResult.Complete;
							if (mCallbackResult != null)
								mCallbackResult(mResult, String.Empty);
						}
                    });
                    break;

                case eState.DownloadFile:
                    // Downloads the whole body; the file is written only when the completion
                    // callback runs, not during transfer.
                    mDownloadRequest = RequestManagerUNet.DownloadFile(mUrl, (res, buff, err) =>
                    {
                        // An aborted request still goes through the write path, so whatever was
                        // received is saved.
                        if (res != RequestManagerUNet.eRequestResult.Error)
						{
							try
							{
								var d = Path.GetDirectoryName(mPathname);
								// Creates missing parent folders so the write does not fail on a
								// new path.
								if (!Directory.Exists(d))
								{
									Directory.CreateDirectory(d);
								}

								// A null body writes nothing, yet the item still ends with a zero
								// byte count and a non-error result.
								if (buff != null)
								{
									File.WriteAllBytes(mPathname, buff);
								}
							}
							catch (Exception e)
							{
								mError = e.Message.ToString();
								SetState(eState.Error);
								mResult = eRequestResult.Error;
								if (mCallbackResult != null)
									mCallbackResult(mResult, mError);
								return;
							}
                            mTotalBytesRead = (buff != null) ? buff.Length : 0;
                            SetState(eState.End);
                            mResult = eRequestResult.Complete;
                            // Start from Complete and only downgrade to Aborded if the request
                            // reported an abort.
                            if (res == RequestManagerUNet.eRequestResult.Complete)
								mResult = eRequestResult.Complete;
                            if (res == RequestManagerUNet.eRequestResult.Aborded)
								mResult = eRequestResult.Aborded;
                            if (mCallbackResult != null)
                                mCallbackResult(mResult, String.Empty);
                        }
                        else
                        {
                            mError = err;
                            SetState(eState.Error);
                            mResult = eRequestResult.Error;
                            if (mCallbackResult != null)
                                mCallbackResult(mResult, mError);
                            return;
                        }
                    }, (r) =>
                    {
                        // Progress tracking: the byte count follows the data received so far; both
                        // callback arguments carry the same fraction.
                        mTotalBytesRead = r.www.downloadHandler.data.Length;                        
                        if (mCallbackEachFrame != null)
                            mCallbackEachFrame(r.www.downloadProgress, r.www.downloadProgress);
                    });
                    break;

                case eState.DownloadPartFile:
					// Range request: with 4000 bytes local and a 10000-byte remote file, start is
					// 4000 and len is 6000.
					int start = mBuffer.Length;
					int len = mFileSize - start;
                    mDownloadRequest = RequestManagerUNet.DownloadPartFile(mUrl, start, len, (res, buff, err) =>
                    {
                        if (res != RequestManagerUNet.eRequestResult.Error)
                        {
                            // Joins the local prefix and the new range, then rewrites the whole
                            // file.
                            byte[] finalBuffer = new byte[mBuffer.Length + buff.Length];
                            Array.Copy(mBuffer, finalBuffer, mBuffer.Length);
                            Array.Copy(buff, 0, finalBuffer, mBuffer.Length, buff.Length);
							// Set before the write, so a failed write still leaves the count at
							// the merged length.
							mTotalBytesRead = finalBuffer.Length;
                            try
                            {
                                File.WriteAllBytes(mPathname, finalBuffer);
                            }
                            catch (Exception e)
                            {
                                mError = e.Message.ToString();
                                SetState(eState.Error);
                                mResult = eRequestResult.Error;
                                if (mCallbackResult != null)
                                    mCallbackResult(mResult, mError);
                                return;
                            }
                            // Same result mapping as for the full download.
                            SetState(eState.End);
                            mResult = eRequestResult.Complete;
                            if (res == RequestManagerUNet.eRequestResult.Complete)
                                mResult = eRequestResult.Complete;
                            if (res == RequestManagerUNet.eRequestResult.Aborded)
                                mResult = eRequestResult.Aborded;
                            if (mCallbackResult != null)
                                mCallbackResult(mResult, String.Empty);
                        }
                        else
                        {
                            mError = err;
                            SetState(eState.Error);
                            mResult = eRequestResult.Error;
                            if (mCallbackResult != null)
                                mCallbackResult(mResult, mError);
                            return;
                        }
                    }, (r) =>
                    {
                        // Counts the local prefix plus the bytes received in this range.
                        mTotalBytesRead = mBuffer.Length + r.www.downloadHandler.data.Length;
                        // Fraction of the whole file: (4000 + 3000) / 10000 = 0.7, while the first
                        // argument is this range's own progress.
                        var f = (float)(start + (int)r.www.downloadedBytes) / (float)mFileSize;
						if (mCallbackEachFrame != null)
                            mCallbackEachFrame(r.www.downloadProgress, f);
                    });
                    break;

                case eState.End:
                    mCanBeDeleted = true;	
					// Drops request references once finished; Error keeps them.
					mDownloadRequest = null;
					mGetFileSizeRequest = null;
					break;
                 
                case eState.Error:
                    // Marked deletable so the manager removes the failed item on its next pass.
                    mCanBeDeleted = true;
					break;
            }
		}

		// ===================================================================
		// ===================================================================
		// ===================================================================
		public eState GetState()
		{
			return mState;
		}
	}

	// ===================================================================
	// ===================================================================
	// ===================================================================	
	public static RequestManagerUNet.cRequest FileUpload(string url, string pathname, Action<eRequestResult, string> cbResult, Action<float, float> cbEachFrame)
	{
		// Upload path: the file is read whole into memory and sent at once; it does not join the
		// download queue or count against its limit.
		byte[] content = null;
		try
		{
			content = File.ReadAllBytes(pathname);
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.Message);
			// A read failure is reported with a fixed message and no request is made, so callers
			// must handle a null return.
			if (cbResult != null)
				cbResult(eRequestResult.Error, "Error loading file.");
			return null;
		}

		// Result codes of the request layer are mapped to this class's enum, with fixed error
		// strings.
		var req = RequestManagerUNet.PUT(url, content, null, (r) =>
		{
			switch (r.mResult)
			{
				case RequestManagerUNet.eRequestResult.Complete: if (cbResult != null) cbResult(eRequestResult.Complete, String.Empty); break;
				case RequestManagerUNet.eRequestResult.Aborded: if (cbResult != null) cbResult(eRequestResult.Aborded, "Aborded"); break;
				case RequestManagerUNet.eRequestResult.Error: if (cbResult != null) cbResult(eRequestResult.Error, "Error"); break;
			}
			Debug.Log(r.www.downloadHandler.text);
		}, (r) =>
		{
			if (cbEachFrame != null)
				cbEachFrame(r.www.uploadProgress, r.www.uploadProgress);
		});
		
		// Returned so the caller can track or stop the upload.
		return req;
	}
}
