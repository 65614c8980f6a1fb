/*
 * Base component for a UI window whose content sits under a child named Root, shown and hidden
 * with a linear alpha fade on that child's CanvasGroup. Start locates Root, makes sure it has a
 * CanvasGroup and an EffectsPro, and hides it. Open and Close drive a JustCount effect whose
 * per-frame callback sets alpha from progress. On the end frame they settle visibility and input,
 * run the caller's callback, raise the matching event and set mState. ShowFade runs the same fades
 * without touching mState or events, and Show switches instantly.
 */
using UnityEngine;
using System;

namespace WindowsSystem
{
    public class Window : MonoBehaviour
    {
        public delegate void cbOnOpen();
        [HideInInspector]
        public event cbOnOpen eventOnOpen;

        public delegate void cbOnClose();
        [HideInInspector]
        public event cbOnClose eventOnClose;

        /// <summary>
        /// mState tracks fades. IsOpen instead reads whether Root is active, which turns true at
        /// the start of Open and false only at the end of Close.
        /// </summary>
        [HideInInspector]
        public eState mState = eState.Closed;
        public enum eState : int
        {
            NotInitialized,
            Open,
            Closed,
            Opening,
            Closing
        };

        [HideInInspector]
        public GameObject mRoot = null;

        /// <summary>
        /// Root must be found first, because Open, Close, Show, SetAlpha, ShowFade and IsOpen all
        /// reach through mRoot. A window without that child throws here.
        /// </summary>
        protected void Start()
        {
            mRoot = transform.Find("Root").gameObject;

            mState = eState.Closed;

            if (mRoot.GetComponent<CanvasGroup>() == null)
            {
                mRoot.AddComponent<CanvasGroup>();
            }

            if (mRoot.GetComponent<EffectsPro>() == null)
            {
                mRoot.AddComponent<EffectsPro>();
            }

            Show(false);
        }

        protected void Update()
        {
            if (!IsInitialized())
            {
                return;
            }
        }

        public bool IsInitialized()
        {
            // Only NotInitialized counts as uninitialized; Closed, the field's starting value,
            // already passes.
            return !(mState == eState.NotInitialized);
        }

        public bool IsOpen()
        {
            return mRoot.activeInHierarchy;
        }

        public bool IsClosing()
        {
            return (mState == eState.Closing);
        }

        public void RegisterEventOpen(cbOnOpen cb)
        {
            if (!IsInitialized())
            {
                return;
            }

            if (cb != null)
            {
                eventOnOpen += cb;
            }
        }

        public void RegisterEventClose(cbOnClose cb)
        {
            if (!IsInitialized())
            {
                return;
            }

            if (cb != null)
            {
                eventOnClose += cb;
            }
        }

        /// <summary>
        /// Replaces every subscriber with a single no-op handler rather than null, so the event
        /// stays non-null and later raises call nothing else.
        /// </summary>
        public void RemoveAllEventOpen()
        {
            eventOnOpen = new cbOnOpen(DumyDoNothing);
        }

        public void RemoveAllEventClose()
        {
            eventOnClose = new cbOnClose(DumyDoNothing);
        }

        public void DumyDoNothing()
        {
            return;
        }

        public void Open(Action cb = null, float duration = 0.3f)
        {
            if (!IsInitialized())
            {
                return;
            }

            // Returns without effect when Root is already active, so a second Open during or after
            // a fade-in starts no new fade and its cb never runs.
            if (mRoot.activeInHierarchy)
            {
                return;
            }

            mState = eState.Opening;

            Show(true);

            // Starts fully transparent. Show just set alpha to 1, so this line must follow it.
            // Example: at progress 0.5 the alpha is 0.5, and the end frame pins it to exactly 1.
            mRoot.GetComponent<CanvasGroup>().alpha = 0.0f;
            mRoot.GetComponent<EffectsPro>().StartEffect(eEffectType.JustCount, duration, EffectBase.eAmortissement.Linear,
                (progress, value, previousProgress, type) =>
                {
                    if (type == EffectBase.eFrameType.Normal)
                    {
                        mRoot.GetComponent<CanvasGroup>().alpha = progress;
                    }

                    if (type == EffectBase.eFrameType.End)
                    {
                        mRoot.GetComponent<CanvasGroup>().alpha = 1.0f;
                        mRoot.GetComponent<CanvasGroup>().blocksRaycasts = true;

                        if (cb != null)
                        {
                            cb();
                        }

                        // The caller's cb runs before subscribers, and both run while mState is
                        // still Opening; it becomes Open only afterwards.
                        if (eventOnOpen != null)
                        {
                            eventOnOpen();
                        }

                        mState = eState.Open;
                    }

                    return true;
                }
            );

        }

        public void Close(Action cb = null, float duration = 0.3f)
        {
            if (!IsInitialized())
            {
                return;
            }

            if (!mRoot.activeInHierarchy)
            {
                return;
            }

            mState = eState.Closing;

            // Input is blocked at once, so the fading window takes no clicks.
            mRoot.GetComponent<CanvasGroup>().blocksRaycasts = false;
            mRoot.GetComponent<EffectsPro>().StartEffect(eEffectType.JustCount, duration, EffectBase.eAmortissement.Linear,
                (progress, value, previousProgress, type) =>
                {
                    if (type == EffectBase.eFrameType.Normal)
                    {
                        mRoot.GetComponent<CanvasGroup>().alpha = 1.0f - progress;
                    }

                    if (type == EffectBase.eFrameType.End)
                    {
                        mRoot.GetComponent<CanvasGroup>().alpha = 0.0f;

                        // Show(false) deactivates Root but also restores alpha 1 and turns
                        // raycasts back on, so the next Show(true) starts visible and clickable.
                        Show(false);

                        if (cb != null)
                        {
                            cb();
                        }

                        if (eventOnClose != null)
                        {
                            eventOnClose();
                        }

                        mState = eState.Closed;

                    }

                    return true;
                }
            );
        }

        /// <summary>
        /// Switches instantly, with no state change or events. Alpha and raycast blocking are reset
        /// to their open values either way.
        /// </summary>
        public void Show(bool show)
        {
            mRoot.SetActive(show);
            mRoot.GetComponent<CanvasGroup>().alpha = 1.0f;
            mRoot.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }

        public void SetAlpha(float alpha)
        {
            mRoot.GetComponent<CanvasGroup>().alpha = alpha;
        }

        /// <summary>
        /// Fades Root in or out over a fixed 0.3, skipping the mState changes, events and
        /// active-state checks that Open and Close perform. Fading out leaves raycast blocking as
        /// it was until the final Show(false) resets it.
        /// </summary>
        public void ShowFade(bool show)
        {
            if (!IsInitialized())
            {
                return;
            }

            if (show)
            {
                Show(true);
                mRoot.GetComponent<CanvasGroup>().alpha = 0.0f;
                mRoot.GetComponent<EffectsPro>().StartEffect(eEffectType.JustCount, 0.3f, EffectBase.eAmortissement.Linear,
                    (progress, value, previousProgress, type) =>
                    {
                        if (type == EffectBase.eFrameType.Normal)
                        {
                            mRoot.GetComponent<CanvasGroup>().alpha = progress;
                        }

                        if (type == EffectBase.eFrameType.End)
                        {
                            mRoot.GetComponent<CanvasGroup>().alpha = 1.0f;
                        }

                        return true;
                    }
                );
            }
            else
            {
                mRoot.GetComponent<EffectsPro>().StartEffect(eEffectType.JustCount, 0.3f, EffectBase.eAmortissement.Linear,
                    (progress, value, previousProgress, type) =>
                    {
                        if (type == EffectBase.eFrameType.Normal)
                        {
                            mRoot.GetComponent<CanvasGroup>().alpha = 1.0f - progress;
                        }

                        if (type == EffectBase.eFrameType.End)
                        {
                            mRoot.GetComponent<CanvasGroup>().alpha = 0.0f;
                            Show(false);
                        }

                        return true;
                    }
                );
            }
        }
    }

}
