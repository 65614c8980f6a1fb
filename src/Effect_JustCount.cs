/*
 * Runs the same timed progress and easing as the fade effects but changes nothing in the scene. It
 * only reports each frame's progress and eased value to the callback, which the caller can use to
 * drive its own animation. The base class stores the GameObject passed in, but this effect does
 * not touch it.
 */
using System;
using System.Linq;
using UnityEngine;

public class Effect_JustCount : EffectBase
{
    public enum eType
    {
        In,
        Out,
    };

    eType mType;
	bool mFirstFrameSent;
	bool mMidFrameSent;

	/// <summary>
	/// No component is looked up, so this effect never enters Error on its own.
	/// </summary>
	public Effect_JustCount(GameObject go, eType type, float waitDuration, float duration, eAmortissement am, Func<float, float, float, eFrameType, bool> callback) : base(go, waitDuration, duration, am, callback)
    {
        mType   = type;
    }

    public override void Process()
    {
        switch (mState)
        {
            case eState.Nothing:
                break;
            case eState.Runing:
                // A duration of 0 or less skips straight to the End frame on the first running
                // call.
                if (mElapsedTime < mDuration)
                {
					// One second into a duration of 4 gives 0.25, which SmoothOut turns into about
					// 0.383.
					float progress = mElapsedTime/mDuration;
					float sIn = Mathf.Sin(progress *Mathf.PI/2f);
					float sOut = 1+Mathf.Cos( progress*Mathf.PI/2f + Mathf.PI);
					float sInOut = ((1+ Mathf.Cos( progress*Mathf.PI + Mathf.PI) )/2f);
					float a = progress;
					switch(mAmortssement)
					{
					case eAmortissement.Linear:
						a = progress;
						break;
					case eAmortissement.SmoothIn:
						a = sOut;
						break;
					case eAmortissement.SmoothInOut:
						a = sInOut;
						break;
					case eAmortissement.SmoothOut:
						a = sIn;
						break;
					}
					
					// If 'Out', revert the value of 'a'
					if (mType == eType.Out)
						a = 1.0f - a;

					// For Out, the values passed to the callback fall from 1 toward 0, since a was
					// inverted above.
					if(mCallback!=null)
					{
						bool cont;
						if(!mFirstFrameSent)
						{
							cont = mCallback(progress, a, mPreviousProgress , eFrameType.First);
							mFirstFrameSent = true;	
						}
						else
							if(!mMidFrameSent && (mElapsedTime>=mDuration/2.0f))
						{
							cont = mCallback(progress, a, mPreviousProgress , eFrameType.Middle);
							mMidFrameSent = true;
						}
						else
						{
							cont = mCallback(progress, a , mPreviousProgress , eFrameType.Normal);
						}
						
						if(!cont)
							Terminate(true);
					}
					
					// Stored so the next callback receives this frame's progress as its previous
					// progress.
					mPreviousProgress = progress;
                }
                else
				{
					// The End value is the exact endpoint, 1 for In or 0 for Out, not the last
					// eased value.
					mState = eState.Terminated;

					if(mCallback!=null)
						if(!mCallback(1.0f, mType==eType.In?1.0f:0.0f, mPreviousProgress, eFrameType.End))
							Terminate(true);
				}
                break;
            case eState.Terminated:
                break;
            case eState.Error:
                break;
            default:
                break;
        }

        base.Process();
    }
}
