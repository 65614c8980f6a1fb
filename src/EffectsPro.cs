/*
 * Runs time-based tweening effects from a MonoBehaviour's Update. QuickEffect eases a float toward
 * an end value, passes each frame's value to a callback, and calls an end callback once when it
 * finishes; starting part-way through the range shortens its run. EffectsPro keeps two pools.
 * Per-instance effects made by StartEffect are processed, then pruned once terminated or killed.
 * Static quick effects are keyed by id, and starting an id again replaces the earlier entry. A
 * lazily created holder object carries the component so the static pool is updated each frame. The
 * task helpers wrap effects as AsynchronousTaskManager subtasks that close when the effect reports
 * its End frame.
 */
using UnityEngine; 
using System.Collections.Generic;
using System;

/// <summary>
/// Delivers its value only through mQuickCallback and mQuickEndCallback; both constructors pass
/// null as the first and last base constructor arguments.
/// </summary>
public class QuickEffect : EffectBase
{
    /// <summary>
    /// Bounds of the eased range; the per-frame value always moves toward mFieldEndValue.
    /// </summary>
    float mFieldStartValue;
    float mFieldEndValue;

    /// <summary>
    /// Where interpolation begins, clamped by Init into the range spanned by the two field values.
    /// </summary>
    float mStartValue;

    UnityEngine.Object mData;

    protected Action<UnityEngine.Object, float> mQuickCallback;
    protected Action<UnityEngine.Object> mQuickEndCallback;

    /// <summary>
    /// Starts at the field's start value, so Init computes a start ratio of 0 and the duration is
    /// not shortened.
    /// </summary>
    public QuickEffect(string id, float waitDuration, float duration, eAmortissement am, float startFieldValue, float endFieldValue, UnityEngine.Object data, Action<UnityEngine.Object, float> callback, Action<UnityEngine.Object> endCallback) : base(null, waitDuration, duration, am, null)
    {
        Init(id, waitDuration, duration, am, startFieldValue, endFieldValue, startFieldValue, data, callback, endCallback);

    }
    /// <summary>
    /// Begins from startValue, which Init clamps into range and uses to shorten the run.
    /// </summary>
    public QuickEffect(string id, float waitDuration, float duration, eAmortissement am, float startFieldValue, float endFieldValue, float startValue, UnityEngine.Object data, Action<UnityEngine.Object, float> callback, Action<UnityEngine.Object> endCallback) : base(null, waitDuration, duration, am, null)
    {
        Init(id, waitDuration, duration, am, startFieldValue, endFieldValue, startValue, data, callback, endCallback);

    }

    /// <summary>
    /// Shortens mDuration by the eased share of the range already covered. Example: a field from 0
    /// to 100 with start 25 gives ratio 0.25. Linear then keeps 75% of the duration. SmoothOut
    /// gives sin(0.25·π/2) ≈ 0.383 and keeps about 61.7%.
    /// </summary>
    public void Init(string id, float waitDuration, float fieldDuration, eAmortissement am, float startFieldValue, float endFieldValue, float startValue, UnityEngine.Object data, Action<UnityEngine.Object, float> callback, Action<UnityEngine.Object> endCallback)
    {
        mId = id;
        mQuickCallback = callback;
        mQuickEndCallback = endCallback;
        mData = data;
        mFieldStartValue = startFieldValue;
        mFieldEndValue = endFieldValue;
        mStartValue = startValue;

        // Min and Max make the clamp work for descending ranges too, e.g. a field from 100 to 0
        // with start 120 clamps to 100.
        mStartValue = Mathf.Clamp(mStartValue, Mathf.Min(mFieldStartValue, mFieldEndValue), Mathf.Max(mFieldStartValue, mFieldEndValue));

        // Distance already travelled from the field start over the full range; after the clamp
        // this lies between 0 and 1.
        float startRatio = Mathf.Abs(mFieldStartValue - mStartValue) / Mathf.Abs(mFieldStartValue - mFieldEndValue);

        float t = startRatio;
        float linear = t;
        // st is a sine ease-out, si equals 1 − cos(t·π/2) as an ease-in, and sio is a half-cosine
        // ease-in-out; each maps 0 to 0 and 1 to 1.
        float st = Mathf.Sin(t * Mathf.PI * 0.5f);
        float si = 1.0f + Mathf.Cos(t * Mathf.PI * 0.5f + Mathf.PI);
        float sio = (1.0f + Mathf.Cos(t * Mathf.PI + Mathf.PI)) * 0.5f;

        switch (mAmortssement)
        {
            case eAmortissement.Linear: startRatio = linear; break;
            case eAmortissement.SmoothIn: startRatio = si; break;
            case eAmortissement.SmoothInOut: startRatio = sio; break;
            case eAmortissement.SmoothOut: startRatio = st; break;
        }


        // A start value equal to the end value gives ratio 1 and a zero duration, so the first
        // running Process call goes straight to the end branch.
        mDuration = mDuration * (1-startRatio);

        Debug.Log(mDuration + "    val=" + startRatio + "     startV=" + mStartValue);
    }

    public override void Process()
    {
        switch (mState)
        {
            case eState.Nothing:

                break;

            case eState.Runing:
                if (mElapsedTime < mDuration)
                {
                    // t stays below 1 in this branch because elapsed time is still under the
                    // duration.
                    float t = mElapsedTime / mDuration;
                    float linear = t;

                    float st = Mathf.Sin(t * Mathf.PI * 0.5f);
                    float si = 1.0f + Mathf.Cos(t * Mathf.PI * 0.5f + Mathf.PI);
                    float sio = (1.0f + Mathf.Cos(t * Mathf.PI + Mathf.PI)) * 0.5f;


                    // The same curves as in Init, applied to this frame's progress; an easing
                    // value with no case leaves linear equal to t.
                    switch (mAmortssement)
                    {
                        case eAmortissement.Linear: linear = t; break;
                        case eAmortissement.SmoothIn: linear = si; break;
                        case eAmortissement.SmoothInOut: linear = sio; break;
                        case eAmortissement.SmoothOut: linear = st; break;
                    }

                    if (mQuickCallback != null)
                        mQuickCallback(mData, Mathf.Lerp(mStartValue, mFieldEndValue, linear));

                    // Last frame's progress, passed on by Terminate.
                    mPreviousProgress = t;
                }
                else
                {
                    // Switching to Terminated makes the end callback fire only once; the per-frame
                    // callback is not called with t = 1, so the last value it receives is the one
                    // before the end.
                    mState = eState.Terminated;
                    if (mQuickEndCallback != null)
                    {
                        mQuickEndCallback(mData);
                    }
                }



                break;

            case eState.Terminated:

                break;

            case eState.Error:

                break;
        }

        // Runs after the switch in every state.
        base.Process();
    }

    /// <summary>
    /// Stops without calling mQuickEndCallback; only the base mCallback, if set and if
    /// sendEndCallback is true, receives a final End frame with progress 1.
    /// </summary>
    public override void Terminate(bool sendEndCallback = true)
    {
        mState = eState.Terminated;
        
        if (mCallback != null)
        if (sendEndCallback)
        {
            mCallback(1.0f, mElapsedTime, mPreviousProgress, eFrameType.End);
        }
    }
}


public class EffectsPro : MonoBehaviour {

    /// <summary>
    /// Effects started through this instance; Update processes them and prunes finished ones.
    /// </summary>
    List<EffectBase> mList = new List<EffectBase>();
    /// <summary>
    /// Holder object that carries the component which updates the static quick-effect pool.
    /// </summary>
    public static GameObject mObj = null;

    
    /// <summary>
    /// Unity's null comparison treats a destroyed object as null, so a destroyed holder is
    /// recreated on the next quick-effect start.
    /// </summary>
    public static void InitIfNecessary()
    {
        if (mObj == null)
        {
            mObj = new GameObject("EffectsProStatic");
            mObj.AddComponent<EffectsPro>();
        }
    }


    public EffectBase StartEffect(eEffectType type, float duration, EffectBase.eAmortissement amortissement,Func<float, float, float, EffectBase.eFrameType, bool> callback)
    {
        return StartEffect(type, 0.0f, duration, amortissement, callback);
    }

    /// <summary>
    /// Each type maps to one effect class built on this component's GameObject; FadeIn and FadeOut,
    /// and CrossFadeAB and CrossFadeBA, differ only in the eType passed. A type with no case adds
    /// nothing, so the previously last effect is returned, and with an empty list the index throws.
    /// </summary>
    public EffectBase StartEffect(eEffectType type, float waitDuration, float duration, EffectBase.eAmortissement amortissement, Func<float, float, float, EffectBase.eFrameType, bool> callback)
    {
        switch (type)
        {
            case eEffectType.JustProcess:
                mList.Add(new Effect_JustProcess(this.gameObject, Effect_JustProcess.eType.In, waitDuration, duration, amortissement, callback));
                break;

            case eEffectType.JustCount:
                mList.Add(new Effect_JustCount(this.gameObject, Effect_JustCount.eType.In, waitDuration, duration, amortissement, callback));
                break;

            case eEffectType.FadeIn:
                mList.Add(new Effect_ImageUIFade(this.gameObject, Effect_ImageUIFade.eType.In, waitDuration, duration, amortissement, callback));
                break;

            case eEffectType.FadeOut:

                mList.Add(new Effect_ImageUIFade(this.gameObject, Effect_ImageUIFade.eType.Out, waitDuration, duration, amortissement, callback));
                break;

            case eEffectType.CrossFadeAB:
                mList.Add(new Effect_CrossFade(this.gameObject, Effect_CrossFade.eType.In, waitDuration, duration, amortissement, callback));
                break;

            case eEffectType.CrossFadeBA:
                mList.Add(new Effect_CrossFade(this.gameObject, Effect_CrossFade.eType.Out, waitDuration, duration, amortissement, callback));
                break;
        }

        return mList[mList.Count - 1];
    }


    #region EffectTaskManagement

    public void CreateTaskEffect(string mainTaskName)
    {
        AsynchronousTaskManager.CreateMainTask(mainTaskName, false);
    }
    /// <summary>
    /// The subtask callback starts the effect and returns StopCallbackButNotTerminate, so the
    /// subtask stays open until the effect's own callback sees the End frame and asks for it to
    /// terminate. The user callback runs first, and its return value is ignored in favour of true.
    /// </summary>
    public void AddEffectOnTask(string mainTaskName, string subTaskName,  eEffectType type, float waitDuration, float duration, EffectBase.eAmortissement amortissement, Func<float, float, float, EffectBase.eFrameType, bool> callback)
    {
        AsynchronousTaskManager.AddSubTask(mainTaskName, subTaskName, (AsynchronousTaskManager.cSubItem subTask, int frameCount, float elapsedTime, object datas) => 
        {
            StartEffect(type, waitDuration, duration, amortissement, (float progress, float value, float previousProgress, EffectBase.eFrameType _type) =>
            {
                if (callback != null)
                    callback(progress, value, previousProgress, _type);
                if (_type == EffectBase.eFrameType.End)
                {
                    AsynchronousTaskManager.AskToTerminateSubTask(mainTaskName, subTask.id);
                }

                return true;
            });

            return AsynchronousTaskManager.eSubTaskReturn.StopCallbackButNotTerminate;
        }, null);
    }

    public void StartTaskEffect(string mainTaskName, Action cbEnd)
    {
        // Adapts the task manager's id-taking completion callback to the caller's parameterless
        // cbEnd.
        AsynchronousTaskManager.StartMainTask(mainTaskName, (string id) =>
        {
            if (cbEnd != null)
                cbEnd();
        });
    }

    public void KillTaskEffect(string mainTaskName)
    {
        AsynchronousTaskManager.KillMainTask(mainTaskName, false);
    }
    #endregion


    #region QuicEffects
    /// <summary>
    /// Quick effects indexed by id for replacement and killing; mQuickEffectsList holds the same
    /// effects in processing order.
    /// </summary>
    public static Dictionary<string, EffectBase> mQuickEffectsDic = new Dictionary<string, EffectBase>();
    public static List<EffectBase> mQuickEffectsList = new List<EffectBase>();




    /// <summary>
    /// Restarting an id drops the old effect from both collections without calling its end
    /// callback. This also keeps Dictionary.Add from throwing on the duplicate key.
    /// </summary>
    public static EffectBase QuickStartEffect(string id, float waitDuration, float fieldDuration, EffectBase.eAmortissement amortissement,
                                              float startFieldValue, float endFieldValue, UnityEngine.Object data, Action<UnityEngine.Object, float> callback, Action<UnityEngine.Object> endCallback)
    {
        InitIfNecessary();

        if (mQuickEffectsDic.ContainsKey(id))
        {
            RemoveQuickEffect(id);
        }

        QuickEffect qe = new QuickEffect(id, waitDuration, fieldDuration, amortissement, startFieldValue, endFieldValue, data, callback, endCallback);
        mQuickEffectsList.Add(qe);
        mQuickEffectsDic.Add(id, qe);

        return qe;
    }

    /// <summary>
    /// Same replacement rule as the overload above; startValue sets where the easing begins.
    /// </summary>
    public static EffectBase QuickStartEffect(string id, float waitDuration, float fieldDuration, EffectBase.eAmortissement amortissement,
                                              float startFieldValue, float endFieldValue, float startValue, UnityEngine.Object data, Action<UnityEngine.Object, float> callback, Action<UnityEngine.Object> endCallback)
    {
        InitIfNecessary();

        if (mQuickEffectsDic.ContainsKey(id))
        {
            RemoveQuickEffect(id);
        }

        QuickEffect qe = new QuickEffect(id, waitDuration, fieldDuration, amortissement, startFieldValue, endFieldValue, startValue, data, callback, endCallback);
        mQuickEffectsList.Add(qe);
        mQuickEffectsDic.Add(id, qe);

        return qe;
    }

    /// <summary>
    /// Removes the effect from both collections immediately, with no Terminate call and no
    /// callbacks.
    /// </summary>
    public static void RemoveQuickEffect(string id)
    {
        if (!mQuickEffectsDic.ContainsKey(id))
            return;

        mQuickEffectsList.Remove(mQuickEffectsDic[id]);
        mQuickEffectsDic.Remove(id);
    }

    #endregion

    /// <summary>
    /// Only marks the effect; Update then skips processing it and removes it in the same pass,
    /// without calling Terminate.
    /// </summary>
    public void KillEffect(EffectBase eff) {
        eff.mState = EffectBase.eState.AskRemoved;
    }

    /// <summary>
    /// The marked effect still gets one more Process call in Update before it leaves both
    /// collections.
    /// </summary>
    public void KillQuickEffect(string id) {
        if (mQuickEffectsDic.ContainsKey(id))
            mQuickEffectsDic[id].mState = EffectBase.eState.AskRemoved;
    }

	void Start () {
	
	}
	
	void Update () {

        // Instance effects are processed forward first; the backward pass below then removes
        // killed or terminated ones, so the indices of entries not yet visited do not shift.
        for (int i = 0; i < mList.Count;i++)
		{
            if (mList[i].mState != EffectBase.eState.AskRemoved)
                mList[i].Process();
		}

        for (int i = mList.Count - 1; i >= 0; i--)
        {
            if (mList[i].mState == EffectBase.eState.AskRemoved || mList[i].mState == EffectBase.eState.Terminated)
                mList.RemoveAt(i);
        }


        // Quick effects are processed backwards and each one is held in a local, so a callback
        // that removes or restarts entries does not make the loop read a shifted index.
        for (int i = mQuickEffectsList.Count - 1; i >= 0; i--)
        {
            // A callback run on an earlier iteration may have removed several entries, leaving
            // this index past the end.
            if (i >= mQuickEffectsList.Count)
                continue;
            EffectBase eff = mQuickEffectsList[i];
            eff.Process();
            // Remove returns false if a callback already took the effect out, which skips the
            // dictionary cleanup. The dictionary entry is removed only while it still points at
            // this instance, so a newer effect started under the same id survives. Terminated
            // quick effects are not removed here; they stay registered, and keep getting Process
            // calls, until their id is replaced or removed.
            if (eff.mState == EffectBase.eState.AskRemoved && mQuickEffectsList.Remove(eff))
            {
                Debug.Log("Automatic EFFECT Remove: " + eff.mId);
                if (mQuickEffectsDic.ContainsKey(eff.mId) && mQuickEffectsDic[eff.mId] == eff)
                    mQuickEffectsDic.Remove(eff.mId);
            }
        }
	}







}
