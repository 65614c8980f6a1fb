/*
 * Runs named groups of per-frame callbacks ("main tasks", each holding "sub tasks") from one
 * GameObject whose Update drives them all once per frame. Callers create a main task, add sub
 * tasks, then start it with an end callback. From then on, each frame every live sub task's
 * callback runs until it reports Terminate. Once none remain, the end callback fires and the task
 * is dropped from the shared static registries. Sub tasks run in parallel or one at a time, and
 * the helpers at the end build one-sub-task tasks for delays and polling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AsynchronousTaskManager : MonoBehaviour {

    /// <summary>
    /// The host object, created lazily by InitIfNecessary. The static Process reaches the component
    /// through it, so it must be set before the first Update.
    /// </summary>
    public static GameObject mObj = null;

    public enum eItemState {
        NotStarted,
        Processing,
        Terminate
    }

    /// <summary>
    /// Refreshed each frame from the number of registered main tasks, including ones not started
    /// yet, so the Inspector shows it.
    /// </summary>
    public int currentRunningTask;

    // Use this for initialization
    void Start () {
        Debug.Log("Start AsynchronousTaskManager");
	}

    private void Update()
    {
        Process();
    }

    /// <summary>
    /// One main task: its sub tasks by id, a count of sub tasks still owed a Terminate, and a state
    /// that goes NotStarted, then Processing after Start, then Terminate, after which the manager
    /// removes it.
    /// </summary>
    public class  cMainItem
    {
        public string id;
        public Dictionary<string, cSubItem>  subTasks = new Dictionary<string, cSubItem>();
        /// <summary>
        /// Records every sub task id ever added, in order; finishing a sub task does not remove its
        /// id, and only the kill methods clear it.
        /// </summary>
        public List<string> allSubTaskUsed = new List<string>();
        public Action<string> callback;
        public bool toDelete;
        /// <summary>
        /// Incremented per added sub task and decremented when one finishes with decrement; the
        /// main task can only complete at zero.
        /// </summary>
        public int remainingToProcess;
        public eItemState state = eItemState.NotStarted;
        /// <summary>
        /// 1 in consecutive mode, so only the first live sub task in dictionary order runs each
        /// frame; otherwise effectively unlimited.
        /// </summary>
        public int maxSubtaskSimultaneously;
        public bool processTaskConsecutively;

        public cMainItem(string _id, bool _processTaskConsecutively)
        {
            id = _id;
            remainingToProcess = 0;
            state = eItemState.NotStarted;
            callback = null;
            processTaskConsecutively = _processTaskConsecutively;
            maxSubtaskSimultaneously = processTaskConsecutively ? 1 : Int32.MaxValue;

        }
        /// <summary>
        /// The end callback runs first, while the sub tasks still exist. The task is then marked
        /// Terminate and emptied, and the manager removes it on its next pass. The state change
        /// also stops a running Process loop, so a sub task callback may kill its own main task.
        /// </summary>
        public void TerminateImmeditaly(bool callEndCallback=false)
        {
            if (callback != null && callEndCallback)
                callback(id);
            state = eItemState.Terminate;
            ClearAllSubTask();
        }

        /// <summary>
        /// Recomputes the slot limit with the flag; setting only the field would leave the old
        /// limit in force.
        /// </summary>
        public void SetProcessTaskConsecutively(bool _processTaskConsecutively)
        {
            processTaskConsecutively = _processTaskConsecutively;
            maxSubtaskSimultaneously = processTaskConsecutively ? 1 : Int32.MaxValue;
        }

        public void AddSubTask(string subId, Func<cSubItem, int, float, System.Object, eSubTaskReturn> perFrameCb, System.Object data)
        {
            // A duplicate id is logged and ignored, leaving the existing sub task and the counter
            // unchanged.
            if (subTasks.ContainsKey(subId))
            {
                Debug.LogError("AsynchronousTaskManager AddSubTask subId already exist  !!! : " + subId);
                return;
            }

            subTasks.Add(subId, new cSubItem(subId, perFrameCb, data));
            allSubTaskUsed.Add(subId);
            remainingToProcess++;
        }

        /// <summary>
        /// With the decrement, the sub task is finished and skipped from then on. Without it, the
        /// sub task keeps its slot and its counters still advance, but its callback is no longer
        /// called. It also stays counted, so the main task cannot complete until the sub task is
        /// asked to terminate or the task is killed.
        /// </summary>
        public void TerminateSubTask(string subId, bool decrementProcessCounter= true)
        {
            if (subTasks.ContainsKey(subId) == false)
            {
                Debug.LogError("AsynchronousTaskManager TerminateSubTask subId not exist  !!! : " + subId);
                return;
            }
            if (decrementProcessCounter)
            {
                remainingToProcess--;
                subTasks[subId].terminateState = cSubItem.eState.Terminate;
            }
            else
                subTasks[subId].terminateState = cSubItem.eState.ProcessingButNoCallCallbackEachFrame;
        }

        /// <summary>
        /// Missing or already finished sub tasks are ignored. The request is honoured by
        /// cSubItem.Process on its next call, which returns Terminate without invoking the
        /// callback. It also ends a sub task left in the no-callback state.
        /// </summary>
        public void AskToTerminateSubTask(string subId)
        {
            if (subTasks.ContainsKey(subId) == false || subTasks[subId].terminateState == cSubItem.eState.Terminate)
            {
                return;
            }

            subTasks[subId].terminateState = cSubItem.eState.AskToTerminate;            
        }

        public void ClearAllSubTask()
        {
            subTasks.Clear();
        }

        public void Start(Action<string> _callback)
        {
            state = eItemState.Processing;
            callback = _callback;
        }

        /// <summary>
        /// Completion is seen one frame after the last sub task finishes. Example: a lone sub task
        /// returning Terminate on frame 3 drops remainingToProcess to 0, but it was processed that
        /// frame, so the count is 1. On frame 4 no live sub task is left, the count is 0 and the
        /// end callback fires. A started task with no sub tasks completes on its first pass.
        /// </summary>
        public void Process()
        {
            if (state == eItemState.Processing)
            {
                int numberOfSubtaskProcessing = 0;

                foreach (KeyValuePair<string, cSubItem> item in new List<KeyValuePair<string, cSubItem>>(subTasks))
                {
                    if (state != eItemState.Processing)
                        break;
                    // The loop walks a copy of the entries, so sub task callbacks may add or
                    // remove keys without breaking this foreach.
                    if (item.Value.terminateState != cSubItem.eState.Terminate && numberOfSubtaskProcessing < maxSubtaskSimultaneously)
                    {
                        switch (item.Value.Process())
                        {
                            case eSubTaskReturn.ContinuToExecute:
                                break;

                            case eSubTaskReturn.Terminate:
                                TerminateSubTask(item.Key, true);
                                break;

                            case eSubTaskReturn.StopCallbackButNotTerminate:
                                TerminateSubTask(item.Key, false);
                                break;
                        }
                        // Counted even if the sub task finished this frame, which delays
                        // completion by a frame and, in consecutive mode, keeps the next sub task
                        // from starting in the same frame.
                        numberOfSubtaskProcessing++;
                    }                    
                }
                if (remainingToProcess == 0 && numberOfSubtaskProcessing == 0)
                {
                    if (callback != null)
                        callback(id);
                    state = eItemState.Terminate;
                }
            }
        }
    }

    public class cSubItem
    {
        public enum eState { Processing, ProcessingButNoCallCallbackEachFrame, Terminate, AskToTerminate };

        public string id;
        public eState terminateState;
        Func<cSubItem, int, float, System.Object, eSubTaskReturn> perFrameCb;
        System.Object data;
        public float elapsedTime;
        public int frameCounter;

        public cSubItem(string _id,  Func<cSubItem, int, float, System.Object, eSubTaskReturn> _perFrameCb, System.Object _data)
        {
            terminateState = eState.Processing;
            id = _id;
            perFrameCb = _perFrameCb;
            data = _data;
            elapsedTime = 0;
            frameCounter = 0;
        }

        /// <summary>
        /// The termination request is checked before and after the callback, so a request made
        /// inside the callback wins over its return value. Time is added after the call, so the
        /// callback sees the time accumulated before this frame: on the first call frameCounter is
        /// 1 and elapsedTime is 0.
        /// </summary>
        public eSubTaskReturn Process()
        {
            // all of the item sould be desativated
            if (terminateState == eState.Terminate)
            {
                Debug.LogError("Ca ne doit pas arriver...");
                return eSubTaskReturn.ContinuToExecute;
            }

            // an asking to terminate
            if (terminateState == eState.AskToTerminate)
            {
                return eSubTaskReturn.Terminate;
            }

            // quand is alive and we should call the callback each frame
            if (perFrameCb != null && terminateState != eState.ProcessingButNoCallCallbackEachFrame)
            {
                frameCounter++;
                eSubTaskReturn res = perFrameCb(this, frameCounter, elapsedTime, data);
                
                // an asking to terminate
                if (terminateState == eState.AskToTerminate)
                {
                    return eSubTaskReturn.Terminate;
                }

                elapsedTime += Time.deltaTime;
                return res;
            }
            frameCounter++;
            elapsedTime += Time.deltaTime;
            return eSubTaskReturn.ContinuToExecute;
        }
    }


    // List of all item that should be processed
    public static Dictionary<string, cMainItem> mTaskDic = new Dictionary<string, cMainItem>();
    /// <summary>
    /// Holds the same objects as mTaskDic. The dictionary serves id lookups, and this list gives
    /// the index-based iteration Process removes from; both are updated together.
    /// </summary>
    public static List<cMainItem> mTaskList = new List<cMainItem>();


    public enum eSubTaskReturn
    {
        ContinuToExecute,
        Terminate,
        StopCallbackButNotTerminate
    }




    public static void InitIfNecessary()
    {
        if (mObj == null)
        {
            mObj = new GameObject("AsynchronousTaskManager");
            mObj.AddComponent<AsynchronousTaskManager>();
        }
    }

    public static bool MainTaskExist(string mainId)
    {
        return mTaskDic.ContainsKey(mainId);
    }
  

    /// <summary>
    /// A new id creates a NotStarted task in both registries. An existing terminated task is reused
    /// with its sub tasks cleared and its mode updated. A running one is rejected with an error,
    /// and one not yet started is left as it is, keeping its old mode.
    /// </summary>
    public static void CreateMainTask(string mainId, bool processTaskConsecutively=false)
    {
        InitIfNecessary();
        if (mTaskDic.ContainsKey(mainId))
        {
            Debug.Log("AsynchronousTaskManager CreateMainTask that already exist : " + mainId);
            if (mTaskDic[mainId].state == eItemState.Terminate)
            {
                mTaskDic[mainId].ClearAllSubTask();
                mTaskDic[mainId].SetProcessTaskConsecutively(processTaskConsecutively);
            }

            if (mTaskDic[mainId].state == eItemState.Processing)
            {
                Debug.LogError("AsynchronousTaskManager CreateMainTask Id already Exist and Processing !!! : " + mainId + "   --> Ignored");
                return;
            }
        }
        else
        {
            Debug.Log("AsynchronousTaskManager CreateMainTask : " + mainId);
            cMainItem newItem = new cMainItem(mainId, processTaskConsecutively);
            mTaskDic.Add(mainId, newItem);
            mTaskList.Add(newItem);
        }

    }

    public static void StartMainTask(string mainId, Action<string> cb)
    {
        InitIfNecessary();
        if (mTaskDic.ContainsKey(mainId) == false)
        {
            Debug.LogError("AsynchronousTaskManager StartMainTask mainId not exist  !!! : " + mainId);
            return;
        }
        Debug.Log("AsynchronousTaskManager StartMainTask : " + mainId);
        mTaskDic[mainId].Start(cb);        
    }


    /// <summary>
    /// Unknown ids are ignored silently. The task stays registered until the next pass removes it,
    /// so MainTaskExist still reports it until then.
    /// </summary>
    public static void KillMainTask(string mainId, bool callEndCallback=false)
    {
        if (mTaskDic.ContainsKey(mainId))
        {
            Debug.Log("KilltMainTask : " + mainId);
            mTaskDic[mainId].allSubTaskUsed.Clear();
            mTaskDic[mainId].remainingToProcess = 0;
            mTaskDic[mainId].TerminateImmeditaly(callEndCallback);
        }        
    }

    public static void KillAllTask(bool callEndCallback = false)
    {
        for(int i= mTaskList.Count-1; i>= 0; i--)
        {
            mTaskList[i].allSubTaskUsed.Clear();
            mTaskList[i].remainingToProcess = 0;
            mTaskList[i].TerminateImmeditaly(callEndCallback);
        }
    }

    public static void AddSubTask(string mainId, string subId, Func<cSubItem, int, float, System.Object, eSubTaskReturn> perFrameCb, System.Object data = null)
    {
        InitIfNecessary();
        if (mTaskDic.ContainsKey(mainId) == false)
        {
            Debug.LogError("AsynchronousTaskManager AddSubTask mainId not exist  !!! : " + mainId);
            return;
        }
        mTaskDic[mainId].AddSubTask(subId, perFrameCb, data);
    }

    /// <summary>
    /// Finishes the sub task and decrements the counter without calling its callback.
    /// </summary>
    static void TerminateSubTask(string mainId, string subId)
    {
        InitIfNecessary();
        if (mTaskDic.ContainsKey(mainId) == false)
        {
            Debug.LogError("AsynchronousTaskManager TerminateSubTask mainId not exist  !!! : " + mainId);
            return;
        }
        mTaskDic[mainId].TerminateSubTask(subId);
    }

    public static void AskToTerminateSubTask(string mainId, string subId)
    {
        InitIfNecessary();
        if (mTaskDic.ContainsKey(mainId) == false)
        {
            Debug.LogWarning("AsynchronousTaskManager AskToTerminateSubTask mainId not exist  !!! : " + mainId);
            return;
        }
        mTaskDic[mainId].AskToTerminateSubTask(subId);
    }

    /// <summary>
    /// Iterates backwards so RemoveAt does not shift tasks still to be visited. Each task's Process
    /// runs first, so a task completing this frame is removed in the same pass, right after its end
    /// callback.
    /// </summary>
    static void Process()
    {
        mObj.GetComponent<AsynchronousTaskManager>().currentRunningTask = mTaskList.Count;
        for (int i=mTaskList.Count-1; i>=0; i--)
        {
            mTaskList[i].Process();
            if (mTaskList[i].state == eItemState.Terminate)
            {
                Debug.Log("Automatic TASK Remove: " + mTaskList[i].id);
                mTaskDic.Remove(mTaskList[i].id);
                mTaskList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// The GUID suffix gives each call a fresh id, so CreateMainTask always takes its new-task
    /// branch. fct runs one frame after elapsedTime reaches the delay; since elapsedTime is 0 on
    /// the first call, a delay of 0 or less ends the sub task on its first frame.
    /// </summary>
    public static void ExecuteInSomeSeconds(float secondsToWaitBeforeExecute, Action<System.Object> fct, System.Object data)
    {
        String taskId = "ExecuteInSomeSeconds_" + Guid.NewGuid().ToString();
        CreateMainTask(taskId);
        AddSubTask(taskId, "Task1",
            (cSubItem subTask, int frameCount, float elapsedTime, System.Object datas) =>
            {
                if (elapsedTime >= secondsToWaitBeforeExecute)
                    return eSubTaskReturn.Terminate;

                return eSubTaskReturn.ContinuToExecute;
            }
            , null);

        StartMainTask(taskId,
            (string taskid) => {
                fct(data);
            }
            );
    }

    /// <summary>
    /// frameCount reaches N on the Nth processed frame. With N = 3 the sub task returns Terminate
    /// on the third frame and fct(data) runs on the fourth; values of 1 or less finish on the first
    /// frame.
    /// </summary>
    public static void ExecuteInSomeFrames(int framesToWaitBeforeExecute, Action<System.Object> fct, System.Object data = null)
    {
        String taskId = "ExecuteInSomeFrames_" + Guid.NewGuid().ToString();
        CreateMainTask(taskId);
        AddSubTask(taskId, "Task1",
            (cSubItem subTask, int frameCount, float elapsedTime, System.Object datas) =>
            {
                if (frameCount >= framesToWaitBeforeExecute)
                    return eSubTaskReturn.Terminate;

                return eSubTaskReturn.ContinuToExecute;
            }
            , null);

        StartMainTask(taskId,
            (string taskid) => {
                fct(data);
            }
            );
    }

    /// <summary>
    /// Polls getValue each frame: true ends the wait with res true. Otherwise, once Time.time has
    /// advanced maxDuration seconds since the call, the wait ends with false; 0 or less waits
    /// indefinitely. getValue is tested first, so a true on the timeout frame still reports true.
    /// cbEnd reads the captured res one frame later.
    /// </summary>
    public static void WaitTrue(float maxDuration, Func< bool> getValue, Action<bool> cbEnd)
    {
        String taskId = "WaitTrueTask_" + Guid.NewGuid().ToString();
        AsynchronousTaskManager.CreateMainTask(taskId);
        float startTime = Time.time;
        bool res = true;
        AddSubTask(taskId, "MySubTask1",
            (cSubItem subTask, int frameCount, float elapsedTime, System.Object datas) =>
            {
                if (getValue())
                {
                    res = true;
                    return eSubTaskReturn.Terminate;
                }

                float dur = Time.time - startTime;
                if (maxDuration > 0 &&  dur >= maxDuration)
                {
                    res = false;
                    return eSubTaskReturn.Terminate;
                }


                return eSubTaskReturn.ContinuToExecute;
            }
            , null);

        StartMainTask(taskId,
            (string taskid) => {
                if (cbEnd!= null)
                    cbEnd(res);
            }
            );
    }
}
