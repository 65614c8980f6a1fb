/*
 * Abstract Unity component that displays one question. It tracks response objects, per-response
 * state keyed by id, and an overall success state, and leaves building and scoring the responses
 * to subclasses. Open reuses the display screen stored by an earlier Init call, resets position,
 * shows the object and fades its CanvasGroup in; Close fades out and then resets and hides it. The
 * UI scale is recomputed from the display rect in Init, and again in Update whenever that rect's
 * size changes.
 */
using JsonFx.Json;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace MimeVex
{
    public abstract class QuestionBase : MonoBehaviour
    {
        public enum eSuccessState
        {
            Unknow,
            Success,
            Wrong
        }

        /// <summary>
        /// Per-response record; Reset returns the state to Unknow but leaves hasBeenSelected as it
        /// was.
        /// </summary>
        public class cResponseStateBase
        {
            public string id;
            public eSuccessState reponseState;
            public bool hasBeenSelected;

            public cResponseStateBase(string _id)
            {
                id = _id;
                reponseState = eSuccessState.Unknow;
            }

            public virtual void Reset()
            {
                reponseState = eSuccessState.Unknow;
            }
        }


        // needed callbacks
        protected Action<bool> mCallbackResponse = null;
        protected Action mCallbackBtQuitter = null;
        protected Action<bool> mCallbackBtContinuer = null; // noInteract

        private EffectsPro mEffect;
        protected List<GameObject> mReponses = new List<GameObject>();
        /// <summary>
        /// Keyed by response id; CountElementsSelectiones reads the hasBeenSelected flag of each
        /// entry.
        /// </summary>
        public Dictionary<string, cResponseStateBase> mReponsesState = new Dictionary<string, cResponseStateBase>();
        protected eSuccessState mIsSucces = eSuccessState.Unknow;
        protected bool mNoInteractivity;

        public string mId;
        public string mTitreText;
        public string mCategorie;
        public string mStatements;
        public float mTempsDeReponse;
        public float mTempsImparti;

        public eInteractionType mInteractionType;

        public float mUiScaleFactor; // ui scale that have to apply on it; allow small screen where size of the ui is not too much deformed


        /// <summary>
        /// Subclass entry point that receives the answer, continue and quit callbacks; the
        /// one-argument Init below only handles the screen, the effect component and the scale.
        /// </summary>
        public abstract void Init(GameObject uiDisplayScreen, Action<bool> _callbackResponse, Action<bool> _callbackBtContinuer, Action _callbackBtQuitter, bool noInteractivity);
        public abstract void BuildResponsesByStatement(string Id, string question, string statements, string categorie);
        public abstract void ComputeSuccesOfAllResponsesState();
        public abstract void BuildResponsesByInteraction( Interaction it, object obj );

        // Use this for initialization
        public virtual void Start()
        {
        }

        private GameObject mUiDisplayScreen = null;
        /// <summary>
        /// Starts at zero and is not set by Init, so the first Update after Init sees a size change
        /// and rescales through UpdateOnUIScale.
        /// </summary>
        private Vector2 mUiDisplayScreen_UsedResolution = Vector2.zero;



        public void Init(GameObject uiDisplayScreen)
        {
            mUiDisplayScreen = uiDisplayScreen;

            mEffect = GetComponent<EffectsPro>();
            if (mEffect == null)
                mEffect = gameObject.AddComponent<EffectsPro>();

            mIsSucces = eSuccessState.Unknow;

            float scale = ComputeScaleFactor();
            ApplyUIScaleFactor(scale);
        }

        void Update()
        {
            // resize as needed
            Vector2 screenSize = UITools.GetSizeRect(mUiDisplayScreen);
            // Any change in either dimension triggers a rescale, even though the factor depends
            // only on height.
            if ((mUiDisplayScreen_UsedResolution.x != screenSize.x) || (mUiDisplayScreen_UsedResolution.y != screenSize.y))
            {
                // nouvelle résolution
                float scale = ComputeScaleFactor();
                UpdateOnUIScale(scale);
                mUiDisplayScreen_UsedResolution = screenSize;
            }
        }

        public float ComputeScaleFactor()
        {
            Vector2 currentMaster = UITools.GetCanvasMasterResolution(mUiDisplayScreen.gameObject);
            Vector2 currentScreen = UITools.GetSizeRect(mUiDisplayScreen);

            // The factor comes from height alone, e.g. a display rect 540 high on a 1080-high
            // master canvas gives 0.5.
            float factor = currentScreen.y / currentMaster.y;
            return factor;
        }

        public virtual void Reset()
        {
            UITools.SetPosition(gameObject, 0f, 0f);
            mIsSucces = eSuccessState.Unknow;
        }

        public virtual void ApplyUIScaleFactor(float factor)
        {
            mUiScaleFactor = factor;
            // Uniform scale on all three axes, so the question keeps its proportions at any
            // factor.
            GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1) * factor; // redimensionnement de la question affichée
        }

        public virtual void UpdateOnUIScale(float factor)
        {
            ApplyUIScaleFactor(factor);
        }

        /// <summary>
        /// Destroys the spawned response objects and empties the list; entries in mReponsesState
        /// are left in place.
        /// </summary>
        public void ResetResponsesState()
        {
            foreach (GameObject rep in mReponses)
                Destroy(rep);
            mReponses.Clear();
        }

        public bool IsSucces()
        {
            return mIsSucces == eSuccessState.Success;
        }


        public void Show(bool show)
        {
            gameObject.SetActive(show);
        }

        public bool IsShow()
        {
            return gameObject.activeSelf;
        }

        public void Open()
        {
            Debug.Log("Open Question " + mTitreText + " [" + mId + "]");

            // Relies on mUiDisplayScreen having been set by an earlier Init call, since the stored
            // value is passed back in.
            Init(mUiDisplayScreen);
            Reset(); // place elt at 0.0
            Show(true);

            // Alpha is zeroed before the effect starts, so the question does not appear at full
            // opacity before the first progress callback.
            GetComponent<CanvasGroup>().alpha = 0;
            // Progress runs from 0 to 1 and drives alpha by lerp; the completion callback sets
            // alpha to exactly 1.
            EffectsPro.QuickStartEffect("QuestionOpenClose",
                0.0f, Settings.AnimDurationOnQuestion, EffectBase.eAmortissement.SmoothIn, 0, 1,
                null,
                (obj, progress) => { GetComponent<CanvasGroup>().alpha = Mathf.Lerp(0, 1, progress); },
                (obj) => { GetComponent<CanvasGroup>().alpha = 1; }
                );
        }

        public void Close(bool immediatly = false)
        {
            if (immediatly)
            {
                Reset();
                Show(false);
            }
            else
            {
                // The object stays active during the fade; Reset and Show(false) only run in the
                // completion callback.
                EffectsPro.QuickStartEffect("QuestionOpenClose",
                    0.0f, Settings.AnimDurationOnQuestion, EffectBase.eAmortissement.SmoothIn, 0, 1,
                    null,
                    (obj, progress) => { GetComponent<CanvasGroup>().alpha = Mathf.Lerp(1, 0, progress); },
                    (obj) => { GetComponent<CanvasGroup>().alpha = 0; Reset(); Show(false); }
                    );
            }
        }

        public virtual void SetTitre(string titre) { }

        public int CountElementsSelectiones()
        {
            int offset = 0;
            foreach( KeyValuePair<string, cResponseStateBase> rs in mReponsesState )
            {
                if (rs.Value.hasBeenSelected)
                    offset++;
            }
            return offset;
        }

        /// <summary>
        /// Each response is moved to a random sibling index in 0..Count-1, because the int overload
        /// of Random.Range excludes its maximum.
        /// </summary>
        public void MelangeReponses()
        {
            for (int iRep = 0; iRep < mReponses.Count; iRep++)
            {
                int sort = UnityEngine.Random.Range(0, mReponses.Count);
                mReponses[iRep].transform.SetSiblingIndex(sort);
            }

            // mReponses keeps its list order, so each index here follows creation order, not the
            // new display order.
            for (int iRep = 0; iRep < mReponses.Count; iRep++)
            {
                mReponses[iRep].GetComponent<ReponseBaseBehavior>().SetReponseIndex(iRep);
            }
        }

        /// <summary>
        /// Compares by reference, so a null except passes every response to cb.
        /// </summary>
        public void ProcessAllResponseExeptMe( GameObject except, Action<GameObject> cb )
        {
            foreach ( GameObject obj in mReponses)
            {
                if (obj != except)
                    cb.Invoke(obj);
            }
        }

        public void ProcessAllResponse(Action<GameObject> cb)
        {
            foreach (GameObject obj in mReponses)
                cb.Invoke(obj);
        }
    }

}
