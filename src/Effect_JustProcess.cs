/*
 * Calls the callback on every running frame with no end time: progress and previous progress are
 * always 0, and the elapsed seconds go in the value slot.
 */
using System;
using System.Linq;
using UnityEngine;

public class Effect_JustProcess : EffectBase
{
    public enum eType
    {
        In,
        Out,
    };

    eType mType;
	bool mFirstFrameSent;
	bool mMidFrameSent;

	public Effect_JustProcess(GameObject go, eType type, float waitDuration, float duration, eAmortissement am, Func<float, float, float, eFrameType, bool> callback) : base(go, waitDuration, duration, am, callback)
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
				// A false return from a Normal frame calls Terminate with its default, which sends
				// End with progress 1 and the elapsed time.
				if(mCallback!=null)
				{
					if(!mFirstFrameSent)
					{
						// This return value is ignored, so the first running frame cannot stop the
						// effect.
						mCallback(0.0f, mElapsedTime, 0.0f , eFrameType.First);
						mFirstFrameSent = true;	
					}
					else
						if(!mCallback(0.0f, mElapsedTime , 0.0f, eFrameType.Normal))
							Terminate();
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
