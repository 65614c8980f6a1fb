/*
 * Presents a survey question whose answers have no right or wrong. Init wires Close and Valider
 * under this transform. BuildResponsesByInteraction builds ReponseSondage prefabs from an
 * Interaction_Sondage and shuffles them, and clicks toggle selections within the interaction's
 * minimum and maximum counts. Once the minimum is met, Valider sets the result to Success, calls
 * mCallbackResponse, records the response and calls mCallbackBtContinuer, in that order. There is
 * no separate Continuer step.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace MimeVex
{
    public class QuestionSondage : QuestionBase
    {
	    GameObject 												mTitre = null;
	    GameObject 												mRootReponses = null;
        private EffectsPro                                      mEffectRootReponses = null;

        GameObject                                              mButtonValider = null;

        /// <summary>
        /// Per-answer state stored by id. It holds no expected value, so nothing grades it.
        /// </summary>
        public class cResponseState : cResponseStateBase
        {
            public string										label;
            public GameObject                                   go;


            public cResponseState(string _id, string _label, GameObject _go) : base(_id)
            {
                go = _go;
                label = _label;
            }

            public override void Reset()
            {
                base.Reset();
            }

            public void Destroy()
            {
                if (go != null)
                    GameObject.Destroy(go);
                go = null;
            }
        }

	    public QuestionSondage()
	    {
	    }

        /// <summary>
        /// Set by BuildResponsesByInteraction and read by the Valider handler, the answer click
        /// handlers and UpdateBtValiderAlpha for the minimum and maximum counts.
        /// </summary>
        Interaction_Sondage                                     mInteraction;

        public override void Init(GameObject uiDisplayScreen, Action<bool> _callbackResponse, Action<bool> _callbackBtContinuer, Action _callbackBtQuitter, bool noInteractivity)
        {
            mInteractionType = eInteractionType.Sondage;
            Init(uiDisplayScreen);

			mCallbackResponse = _callbackResponse;
			mCallbackBtContinuer = _callbackBtContinuer;
            mCallbackBtQuitter = _callbackBtQuitter;

            mTitre = transform.Find("Titre").gameObject;
            mRootReponses = transform.Find("Reponses/Scroll View/Viewport/Content/Layout").gameObject;

            mButtonValider = transform.Find("Reponses/Button_Valider").gameObject;

            mEffectRootReponses = GetComponent<EffectsPro>();
            if (mEffectRootReponses == null)
                mEffectRootReponses = gameObject.AddComponent<EffectsPro>();

            transform.Find("Close").GetComponent<Button>().onClick.AddListener(() =>
            {
                mCallbackBtQuitter();
            });
            mButtonValider.GetComponent<Button>().onClick.RemoveAllListeners();
            mButtonValider.GetComponent<Button>().onClick.AddListener(() =>
            {
							// Below mMinimalResponsesCount the button shakes and the handler
							// returns before anything is recorded.
							int cpt = CountElementsSelectiones();
						if (cpt < mInteraction.mMinimalResponsesCount)
						{
								mButtonValider.GetComponent<ShakeEffect>().Shake();
								return;
						}

                        // OnUserFinishQuestion sets mIsSucces, so it must run before the response
                        // is recorded and before mCallbackBtContinuer reads that flag.
                        OnUserFinishQuestion();
						AldaRix.UsersResponsesManager.AddResponseForCurrentUserAndCurrentContent(this, false);
                        mCallbackBtContinuer(mIsSucces == eSuccessState.Success);
            });

            // DestroyImmediate is needed for the loop to end, because childCount must drop on each
            // pass.
            while (mRootReponses.transform.childCount > 0)
                DestroyImmediate(mRootReponses.transform.GetChild(0).gameObject);

            mReponses.Clear();
            mReponsesState.Clear();
        }

        public override void Reset()
        {
            base.Reset();
            mButtonValider.SetActive(true);

            foreach (var resp in mReponsesState)
            {
                (resp.Value as cResponseState).Reset();
            }
        }

        /// <summary>
        /// Survey answers are never graded, so there is nothing to compute.
        /// </summary>
        public override void ComputeSuccesOfAllResponsesState()
        {

        }

        /// <summary>
        /// A survey is a success whatever was chosen, including nothing when the minimum is zero.
        /// </summary>
        public void OnUserFinishQuestion()
        {
            mIsSucces = eSuccessState.Success;

			mCallbackResponse(mIsSucces == eSuccessState.Success);
        }

	    /// <summary>
	    /// Same placement as the quiz answers, as first child of the layout, but no correctness is
	    /// stored.
	    /// </summary>
	    public void AddReponse(string id, string label)
	    {
		    var go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/ReponseSondage")) as GameObject;
		    go.transform.Find("Content/Text").GetComponent<Text>().text = label;
		    go.transform.SetParent(mRootReponses.transform);
		    go.transform.SetAsFirstSibling();
            UITools.ResetScale(go);
				go.GetComponent<ReponseSondageBehavior>().Reset();

			mReponses.Add(go);
			mReponsesState.Add(id, new cResponseState(id, label, go));

			// Toggles the selection on click. A new selection is refused with a shake once the
			// count reaches mMaximalResponsesCount.
			go.GetComponent<Button>().onClick.AddListener(() =>
			{
                if (mReponsesState[id].hasBeenSelected == true) //Deselectionne
                {
                    go.GetComponent<ReponseSondageBehavior>().SetNormalColorState();
                    mReponsesState[id].hasBeenSelected = false;
                }
                else //Selectionne
                {
                    if (CountElementsSelectiones() >= mInteraction.mMaximalResponsesCount)
                    {
                        go.transform.Find("Content").GetComponent<ShakeEffect>().Shake();
                    }
                    else
                    {
                        go.GetComponent<ReponseSondageBehavior>().SetSelectedColorState();
                        mReponsesState[id].hasBeenSelected = true;
                    }
                }
                UpdateBtValiderAlpha();
			});
	    }

			/// <summary>
			/// Half opacity until the minimum selection count is reached; the Valider handler
			/// enforces the minimum.
			/// </summary>
			public void UpdateBtValiderAlpha()
			{
				transform.Find("Reponses/Button_Valider").GetComponent<CanvasGroup>().alpha =
							(CountElementsSelectiones() >= mInteraction.mMinimalResponsesCount) ? 1.0f : 0.5f;
			}

		public void Wait(float duration, Action cb)
		{
			mEffectRootReponses.StartEffect(eEffectType.JustCount, duration, EffectBase.eAmortissement.SmoothOut, (float progress, float value, float previousProgress, EffectBase.eFrameType type) =>
					{
						if (type == EffectBase.eFrameType.End)
							cb();
						return true;
					});
		}

        /// <summary>
        /// mInteraction is assigned before AddReponse attaches handlers that read it. Ids run "#0",
        /// "#1" and so on in list order.
        /// </summary>
        public override void BuildResponsesByInteraction(Interaction it, object obj)
        {
            mId = (it as Interaction_Sondage).mID;
            mTitreText = (it as Interaction_Sondage).mQuestionString;
            mCategorie = (it as Interaction_Sondage).mCategorie;

            mInteraction = it as Interaction_Sondage;

						foreach (var go in mReponses)
					Destroy(go);

					mReponses.Clear();
					mReponsesState.Clear();
					SetTitre(it.GetQuestionString());

            int cpt = 0;
            foreach (Interaction_Sondage.cReponse rep in mInteraction.mReponsesList)
            {
							AddReponse("#" + cpt, rep.label);
							++cpt;
            }
            MelangeReponses();

						transform.Find("Close").gameObject.SetActive(mInteraction.mAutorizeUserAbord);

						UpdateBtValiderAlpha();
        }

        public override void BuildResponsesByStatement(string Id, string question, string statements, string categorie)
        {

        }

	    public override void SetTitre(string titre)
	    {
			mTitre.transform.Find("text").GetComponent<Text>().text = titre;
	    }
    }
}
