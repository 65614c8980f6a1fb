/*
 * Fades a renderer's shared material by driving its _Power float between 0 and 1, continuing from
 * whatever _Power holds when the effect is built. Each running frame computes progress, applies
 * the easing curve, inverts it for Out, writes _Power and reports to the callback. The callback
 * gets one First frame, at most one Middle frame and Normal frames after that. Once time runs out,
 * _Power snaps to its end value and End is sent.
 */
using System;
using System.Linq;
using UnityEngine;

public class Effect_CrossFade : EffectBase
{
    public enum eType
    {
        In,
        Out,
    };

    eType		mType;
	Material	mMat;
	bool		mFirstFrameSent;
	bool		mMidFrameSent;

	float mStartValue;

	public Effect_CrossFade(GameObject go, eType type, float waitDuration, float duration, eAmortissement am, Func<float, float, float, eFrameType, bool> callback) : base(go, waitDuration, duration, am, callback)
    {
        mType   = type;
        // sharedMaterial is the material asset shared by every renderer that uses it, so the
        // change shows on all of them.
        mMat    = mGo.GetComponent< Renderer >().sharedMaterial;
        if (mMat == null)
            mState = eState.Error;
		else
		{
			// The fade continues from the material's current _Power; for Out, progress starts at
			// 1-_Power, so the inverted value starts at _Power.
			float powerValueAtStart = mMat.GetFloat("_Power");
			if(type == eType.In)
			{
				// Only the remaining part of the fade is timed: duration 2 with _Power 0.25 gives
				// 1.5 seconds for In and 0.5 seconds for Out.
				mDuration = duration*(1.0f-powerValueAtStart);
				mStartValue = powerValueAtStart;
			}
			else
			{
				mDuration = duration*powerValueAtStart;
				mStartValue = 1.0f-powerValueAtStart;
			}

		}
    }

    public override void Process()
    {
        switch (mState)
        {
            case eState.Nothing:
                break;
            case eState.Runing:
                if (mMat == null)
                {
                    mState = eState.Error;
                    return;
                }


                // If _Power already sits at the end value, mDuration is 0, so this test fails on
                // the first running frame and the effect ends without dividing by zero.
                if (mElapsedTime < mDuration)
                {
					// Progress runs from the start value to 1 over the shortened duration, e.g. a start
					// of 0.4 with elapsed 1 of duration 2 gives 0.7.
					float progress = mElapsedTime/mDuration*(1.0f-mStartValue) + mStartValue;
					// Easing curves on progress p: sIn = sin(p·π/2) rises fast then flattens, sOut
					// = 1 − cos(p·π/2) starts slow, and sInOut = (1 − cos(p·π))/2 is slow at both
					// ends; at p = 0.5 they give about 0.707, 0.293 and 0.5.
					float sIn = Mathf.Sin(progress *Mathf.PI/2f);
					float sOut = 1+Mathf.Cos( progress*Mathf.PI/2f + Mathf.PI);
					float sInOut = ((1+ Mathf.Cos( progress*Mathf.PI + Mathf.PI) )/2f);
					float a = progress;
					// SmoothIn selects the slow-start curve and SmoothOut the fast-start one; any
					// other value keeps the linear progress.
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
					
					mMat.SetFloat("_Power", a);
					
					if(mCallback!=null)
					{
						bool cont;
						if(!mFirstFrameSent)
						{
							// The first running frame is always First, even if it already lies
							// past the halfway point.
							cont = mCallback(progress, a, mPreviousProgress , eFrameType.First);
							mFirstFrameSent = true;	
						}
						else
							if(!mMidFrameSent && (mElapsedTime>=mDuration/2.0f))
						{
							// Middle goes to the first later frame whose elapsed time reaches half
							// of mDuration.
							cont = mCallback(progress, a, mPreviousProgress , eFrameType.Middle);
							mMidFrameSent = true;
						}
						else
						{
							cont = mCallback(progress, a , mPreviousProgress , eFrameType.Normal);
						}
						
						// A false return ends the effect through Terminate, which sends an End
						// frame.
						if(!cont)
							Terminate(true);
					}
					
					mPreviousProgress = progress;
                }
                else
                {
					// If IN, set _Power to 1
					if (mType == eType.In)
						mMat.SetFloat("_Power", 1.0f);
					
					// If OUT, set _Power to 0
					if (mType == eType.Out)
						mMat.SetFloat("_Power", 0.0f);
					
					// The state is set before the End callback; a false return there still calls
					// Terminate, which sends End again.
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

        // Runs after this frame's work, so the first running frame sees elapsed time 0 and
        // progress equal to the start value.
        base.Process();
    }
}
