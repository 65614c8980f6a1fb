/*
 * A single-instance window that starts video playback from the beginning when it opens, and fades
 * a large play button in and out. Start registers the instance and calls Init, which finds the
 * play button and hides it. Open stores a close callback, opens the window, and once opening
 * completes runs the caller's callback and then starts playback. Close runs the stored callback
 * before closing the window. The big play button only restarts playback while the player is
 * waiting to play.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using WindowsSystem;
using DaldeVio;
using System;


/// <summary>
/// WindowVisuSequence
/// </summary>
public class WindowVisuSequence : Window
{
    
    private static Window mBase;

    private static float mPercentSize = 0.95f;
    // Use this for initialization


    private void Start()
    {
        if (mBase != null) { Debug.LogError("Il ne peut y avoir plusieurs instantiations d'un meme menu ! This windows will be ignored"); return; }
        base.Start();
        mBase = this;
        Init();
    }

    // Update is called once per frame
    private void Update()
    {
        base.Update();
    }

    private static GameObject mContentLayout;

    private static Action mEndCallback;



    /// <summary>
    /// Init has no guard here, so each call adds another empty listener to the play button.
    /// </summary>
    public static void Init()
    {

        mButtonBigPlay = mBase.mRoot.transform.Find("Image/Button_Play").gameObject;
        mButtonBigPlay.GetComponent<Button>().onClick.AddListener(delegate
        {
            
        });
        mButtonBigPlay.SetActive(false);
        
    }

    public static void Reset()
    {

    }






    public static void Open(Action cbClose = null, Action cbEndAnim = null)
    {
        mEndCallback = cbClose;

        List<ContentSystem.ContentDesc> l = AldaRix.ContentsManager.GetContentList();

        // Playback starts only in the completion callback, after the caller's cbEndAnim.
        mBase.Open(delegate ()
        {
            if(cbEndAnim!=null)
                cbEndAnim();

            AldaRix.LecteurVideoManager.PlayFromStart();

        }, 0.3f);
    }

    /// <summary>
    /// The stored close callback is not cleared, so it runs again on every Close until Open
    /// replaces it.
    /// </summary>
    public static void Close(Action cb = null)
    {
        if (mEndCallback != null)
        {
            mEndCallback();
        }
        mBase.Close(cb, 0.3f);
    }

    public static void Show(bool show)
    {
        mBase.Show(show);
    }



    private static GameObject mButtonBigPlay;

    /// <summary>
    /// Ignores the click unless the player is in WaitingPlay; in that case it fades the button out
    /// and restarts playback.
    /// </summary>
    public static void OnUserClicBigPlay()
    {
        if (AldaRix.LecteurVideoManager.GetState() != AldaRix.LecteurVideoManager.eState.WaitingPlay)
            return;
        CloseBigPlay();
        AldaRix.LecteurVideoManager.PlayFromStart();
    }


    public static bool IsOpenBigPlay()
    {
        return mButtonBigPlay.activeSelf;
    }

    /// <summary>
    /// Fades the button from alpha 0 to 1 over 0.2, driven by the effect's progress; the End frame
    /// forces alpha to exactly 1.
    /// </summary>
    public static void OpenBigPlay()
    {
        mButtonBigPlay.SetActive(true);
        mButtonBigPlay.GetComponent<CanvasGroup>().alpha = 0;

        mButtonBigPlay.GetComponent<EffectsPro>().StartEffect(eEffectType.JustCount, 0.2f, EffectBase.eAmortissement.SmoothOut, delegate (float progress, float value, float previousProgress, EffectBase.eFrameType type)
        {
            mButtonBigPlay.GetComponent<CanvasGroup>().alpha = progress;

            if (type == EffectBase.eFrameType.End)
            {
                mButtonBigPlay.GetComponent<CanvasGroup>().alpha = 1;
            }

            return true;
        });
    }

    /// <summary>
    /// Fades alpha from 1 to 0 and deactivates the button only on the End frame, so IsOpenBigPlay
    /// stays true until the fade finishes.
    /// </summary>
    public static void CloseBigPlay()
    {
        mButtonBigPlay.SetActive(true);
        mButtonBigPlay.GetComponent<CanvasGroup>().alpha = 1;

        mButtonBigPlay.GetComponent<EffectsPro>().StartEffect(eEffectType.JustCount, 0.2f, EffectBase.eAmortissement.SmoothOut, delegate (float progress, float value, float previousProgress, EffectBase.eFrameType type)
        {
            mButtonBigPlay.GetComponent<CanvasGroup>().alpha = 1-progress;

            if (type == EffectBase.eFrameType.End)
            {
                mButtonBigPlay.SetActive(false);
            }

            return true;
        });
    }

}
