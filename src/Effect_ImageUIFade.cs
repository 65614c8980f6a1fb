/*
 * Fades a UI Image by writing an eased alpha into its color, keeping the red, green and blue read
 * when the effect was built. While running, it sends First, Middle and Normal callbacks like the
 * other effects. At the end it writes a final alpha of 1 for In or 0 for Out and sends an End
 * callback.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Effect_ImageUIFade : EffectBase
{
    public enum eType
    {
        In,
        Out,
    };

    eType   mType;
    Image   mImg;
	Color   mInitialColor;
	bool	mFirstFrameSent;
	bool	mMidFrameSent;


    public Effect_ImageUIFade(GameObject go, eType type, float waitDuration, float duration, eAmortissement am, Func<float, float, float, eFrameType, bool> callback) : base(go, waitDuration, duration, am, callback)
    {
        mType   = type;
        // A missing Image puts the effect into Error, where Process only advances the clock.
        mImg    = mGo.GetComponent<Image>();
        if (mImg == null)
            mState = eState.Error;
        else
            mInitialColor = mImg.color;
    }

	public override void Process ()
	{
		switch(mState)
		{
        case eState.Nothing:
            break;
        case eState.Runing:
            if (mImg == null)
            {
                mState = eState.Error;
                return;
            }

			if (mElapsedTime < mDuration)
			{
				// Unlike the cross-fade, progress always starts at 0 and spans the full duration:
				// 0.3 seconds into 1.2 gives 0.25, which SmoothInOut turns into about 0.146.
				float progress = mElapsedTime/mDuration;
				float sIn = Mathf.Sin(progress *Mathf.PI/2f);
				float sOut = 1+Mathf.Cos( progress*Mathf.PI/2f + Mathf.PI);
				float sInOut = ((1+ Mathf.Cos( progress*Mathf.PI + Mathf.PI) )/2f);

                // Each frame starts from the initial color, so any alpha set elsewhere in the
                // meantime is overwritten.
                Color c = mInitialColor;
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

                // For Out, linear progress 0.25 gives alpha 0.75.
                c.a = a;
                mImg.color =  c;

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
						cont = mCallback(progress, a, mPreviousProgress , eFrameType.Normal);
					}

					if(!cont)
						Terminate(true);
				}

				mPreviousProgress = progress;
			}
			else
			{
                // The end color keeps the initial RGB, and the End callback receives the alpha
                // written here.
                Color c = mInitialColor;
                
				// If IN, set alpha to 1 and not initial one
                if (mType == eType.In)
                    c.a = 1.0f;

                // If OUT, set alpha to 0
                if (mType == eType.Out)
                    c.a = 0.0f;

                mImg.color = c;
                mState = eState.Terminated;
				if(mCallback!=null)
					if(!mCallback(1.0f, c.a, mPreviousProgress, eFrameType.End))
						Terminate(true);
			}
			break;
        case eState.Terminated:
            break;
        case eState.Error:
            break;
		}

		// Runs after the frame's work, so elapsed time grows from 0 starting with the second
		// running frame.
		base.Process();
	}
}
