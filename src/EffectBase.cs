/*
 * Base class for time-driven effects that are stepped by one Process call per frame. An effect
 * spends mWaitDuration seconds in Waiting and then moves to Runing. Subclasses do their Runing
 * work and then call base.Process, which advances mElapsedTime by Time.deltaTime and performs the
 * switch from Waiting to Runing. The callback receives progress, a value, the previous progress
 * and a frame kind, and in the subclasses a false return stops the effect.
 */
using System;
using UnityEngine;

public class EffectBase
{
	public enum eAmortissement
	{
		Linear,
		SmoothIn,
		SmoothOut,
		SmoothInOut
	}

	public enum eFrameType
	{
		First,
		Middle,
		End,
		Normal
	}

    public enum eState
    {
        Nothing,
        Waiting,
        Runing,
        Terminated,
        Error,
        AskRemoved
    };

    public eState mState;
    protected eAmortissement mAmortssement;
    protected GameObject mGo;
    protected float mPreviousProgress;
    protected float mDuration;
    protected float mWaitDuration;
    /// <summary>
    /// Counts the wait first, then restarts from 0 when running begins.
    /// </summary>
    protected float mElapsedTime;

    protected Func<float, float, float, eFrameType, bool> mCallback;
    public string   mId;

    public EffectBase(GameObject go, float waitDuration, float duration, eAmortissement am, Func<float, float, float, eFrameType, bool> callback)
    {
        mGo         = go;
        mDuration   = duration;
        mWaitDuration   = waitDuration;
        mCallback   = callback;
		mAmortssement = am;
		mPreviousProgress = 0;

        // A wait of 0 or less starts the effect running at once.
        mState      = (mWaitDuration > 0.0f) ? eState.Waiting : eState.Runing;
    }

    public virtual void Process()
    {
        // The frame that ends the wait resets the clock without adding its deltaTime, so running
        // time starts from 0.
        if (mState == eState.Waiting && mElapsedTime >= mWaitDuration)
        {
            mState = eState.Runing;
            mElapsedTime = 0.0f;
        }
        else
            mElapsedTime += Time.deltaTime;
    }

	/// <summary>
	/// Sends the End callback with progress 1 and the elapsed time in the value slot.
	/// </summary>
	public virtual void Terminate(bool sendEndCallback=true)
    {
		mState = eState.Terminated;
		
        if (mCallback != null && sendEndCallback)
			mCallback(1.0f, mElapsedTime, mPreviousProgress, eFrameType.End);		
    }
}
