/*
 * Shows and hides a UI window rooted at one GameObject, with optional fades. The constructor makes
 * sure the root has a CanvasGroup, whose alpha is faded, and an EffectsPro, which runs the timed
 * effect. Open and Close start a JustCount effect whose per-frame callback sets the alpha. On the
 * last frame they activate or deactivate the root, run the caller's callback and raise eventOnOpen
 * or eventOnClose. mState tracks the transition, while IsOpen reads whether the root is active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class WindowBase
{
    public GameObject       mRoot;
    /// <summary>
    /// Opening and Closing last until the effect's End frame. The state changes after the callbacks
    /// have run, so inside them it still reads Opening or Closing.
    /// </summary>
    public eState           mState = eState.Closed;

    /// <summary>
    /// root must not be null, because it is used at once to look up components.
    /// </summary>
    public WindowBase(GameObject root)
    {
      mState  = eState.Closed;
      mRoot   = root;

      if (mRoot.GetComponent<CanvasGroup>()==null)
      {
        mRoot.AddComponent<CanvasGroup>();
      }

      if (mRoot.GetComponent<EffectsPro>()==null)
      {
        mRoot.AddComponent<EffectsPro>();
      }
    }

    public enum eState
    {
        Open,
        Closed,
        Opening,
        Closing
    }

    //////////////////////////////////////////////////
    // EVENT SYSTEM
    public delegate void cbOnOpen();
    public event cbOnOpen eventOnOpen;
    public delegate void cbOnClose();
    public event cbOnClose eventOnClose;

    /// <summary>
    /// Goes by the root's active flag, not mState, so a window that is opening or still closing
    /// counts as open.
    /// </summary>
    public bool IsOpen()
    {
      return mRoot.activeInHierarchy;
    }

    public bool IsClosing()
    {
      return mState == eState.Closing;
    }

    /// <summary>
    /// Null handlers are ignored; the same handler registered twice runs twice.
    /// </summary>
    public void RegisterEventOpen(cbOnOpen cb)
    {
      if(cb !=null)
        eventOnOpen += cb;
    }

    public void RegisterEventClose(cbOnClose cb)
    {
      if(cb !=null)
        eventOnClose += cb;
    }

    /// <summary>
    /// Replaces every handler with DumyDoNothing rather than null, which leaves the event non-null.
    /// </summary>
    public void RemoveAllEventOpen()
    {
      eventOnOpen = DumyDoNothing;
    }
    public void RemoveAllEventClose()
    {
      eventOnClose = DumyDoNothing;
    }

    public void DumyDoNothing()
    {
      // A hook can be associate onOpen event or onClose event, but if none, I don't need to check null pointer...
    }

    public void Open(Action cb = null, float duration = 0.3f)
    {
      // Opening an active window does nothing, and that includes one that is still closing, since
      // Close deactivates the root only at its End frame.
      if(mRoot.activeInHierarchy) return;

      mState = eState.Opening;

      Show(true);
      // Show sets alpha to 1, so it is put back to 0 to start the fade from transparent.
      mRoot.GetComponent<CanvasGroup>().alpha = 0;
      mRoot.GetComponent<EffectsPro>().StartEffect(eEffectType.JustCount, duration, EffectBase.eAmortissement.Linear,
      delegate(float progress, float value, float previousProgress, EffectBase.eFrameType type)
      {
        if(type == EffectBase.eFrameType.Normal)
        {
          mRoot.GetComponent<CanvasGroup>().alpha = progress;
        }
        if(type == EffectBase.eFrameType.End)
        {
          // Forced to 1 on the End frame, so the window ends fully opaque whatever the last
          // progress value was.
          mRoot.GetComponent<CanvasGroup>().alpha = 1;

          if(cb !=null)
            cb();

          if (eventOnOpen != null) eventOnOpen();

          mState = eState.Open;
        }
        return true;
      });
    }

    // -----------------------------------------------
    public void Close(Action cb = null, float duration = 0.3f)
    {
      if(!mRoot.activeInHierarchy) return;

      mState = eState.Closing;
    
      mRoot.GetComponent<EffectsPro>().StartEffect(eEffectType.JustCount, duration, EffectBase.eAmortissement.Linear,
      delegate(float progress, float value, float previousProgress, EffectBase.eFrameType type)
      {
        if(type == EffectBase.eFrameType.Normal)
        {
          mRoot.GetComponent<CanvasGroup>().alpha = (1.0f - progress);
        }
        if(type == EffectBase.eFrameType.End)
        {
          mRoot.GetComponent<CanvasGroup>().alpha = 0;
          // Show(false) deactivates the root and restores alpha to 1, so a later Show(true)
          // displays the window at once.
          Show(false);

          if(cb !=null)
            cb();

          if (eventOnClose != null) eventOnClose();

          mState = eState.Closed;
        }
        return true;
      });
    }

    // -----------------------------------------------
    public void Show(bool show)
    {
      mRoot.SetActive(show);
      mRoot.GetComponent<CanvasGroup>().alpha = 1;
    
    }

    public void SetAlpha(float alpha)
    {
      mRoot.GetComponent<CanvasGroup>().alpha = alpha;
    }

    // -----------------------------------------------
    public void ShowFade(bool show)
    {
      // Same fades as Open and Close, but with a fixed 0.3 duration. mState, callbacks and events
      // are left alone, and nothing checks whether the root is already active.
      if(show)
      {
        Show(true);
        mRoot.GetComponent<CanvasGroup>().alpha = 0;
        mRoot.GetComponent<EffectsPro>().StartEffect(eEffectType.JustCount, 0.3f, EffectBase.eAmortissement.Linear,
        delegate(float progress, float value, float previousProgress, EffectBase.eFrameType type)
        {
          if(type == EffectBase.eFrameType.Normal)
          {
            mRoot.GetComponent<CanvasGroup>().alpha = progress;
          }
          if(type == EffectBase.eFrameType.End)
          {
            mRoot.GetComponent<CanvasGroup>().alpha = 1;
          }
          return true;
        });
      }
      else{
        mRoot.GetComponent<EffectsPro>().StartEffect(eEffectType.JustCount, 0.3f, EffectBase.eAmortissement.Linear,
        delegate(float progress, float value, float previousProgress, EffectBase.eFrameType type)
        {
          if(type == EffectBase.eFrameType.Normal)
          {
            mRoot.GetComponent<CanvasGroup>().alpha = (1.0f-progress);
          }
          if(type == EffectBase.eFrameType.End)
          {
            mRoot.GetComponent<CanvasGroup>().alpha = 0;
            Show(false);
          }
          return true;
        });
      }
    }
}
