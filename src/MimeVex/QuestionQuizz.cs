/*
 * Presents a multiple-choice question built from an Interaction_Quizz. The user toggles answers
 * within a minimum and maximum count, then every answer is graded and the result is reported. Init
 * must run first: it finds the title, the answer layout and the buttons under this transform, and
 * wires the Close, Continuer and Valider buttons. BuildResponsesByInteraction then fills mReponses
 * and mReponsesState through AddReponse. Valider calls OnUserFinishQuestion, which grades the
 * answers, colours them and calls mCallbackResponse. Continuer then records the response and
 * passes the success flag to mCallbackBtContinuer.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace MimeVex
{
    public class QuestionQuizz : QuestionBase
    {
	    GameObject 												mTitre = null;
	    GameObject 												mRootReponses = null;
        private EffectsPro                                      mEffectRootReponses = null;
        GameObject                                              mButtonContinuer = null;
        GameObject                                              mButtonValider = null;

        /// <summary>
        /// Per-answer state stored by id in mReponsesState. needToBeSelected holds whether the
        /// answer is expected, and go is the instantiated answer object whose ReponseQuizzBehavior
        /// shows the result.
        /// </summary>
        public class cResponseState : cResponseStateBase
        {
            public bool                                         needToBeSelected;
            public string                                       label;
            public GameObject                                   go;


            public cResponseState(string _id, string _label, bool _needToBeSelected, GameObject _go) : base(_id)
            {
                go = _go;
                label = _label;
                needToBeSelected = _needToBeSelected;
            }

            public override void Reset()
            {
                base.Reset();
            }

            /// <summary>
            /// Destroys the answer object if there is one and clears the reference, so a second
            /// call does nothing.
            /// </summary>
            public void Destroy()
            {
                if (go != null)
                    GameObject.Destroy(go);
                go = null;
            }

            /// <summary>
            /// An answer is Success when its selection matches needToBeSelected and Wrong
            /// otherwise, so leaving an incorrect answer unselected also counts as Success. For
            /// example, needToBeSelected false with hasBeenSelected false gives Success.
            /// </summary>
            public void CheckIfSuccess()
            {
                if (needToBeSelected)
                {
                    if (hasBeenSelected)
                        reponseState = eSuccessState.Success;
                    else
                        reponseState = eSuccessState.Wrong;
                }
                else
                {
                    if (hasBeenSelected)
                        reponseState = eSuccessState.Wrong;
                    else
                        reponseState = eSuccessState.Success;
                }
            }
        }

	    public QuestionQuizz()
	    {
	    }

        /// <summary>
        /// Set by BuildResponsesByInteraction. The Valider handler, the answer click handlers and
        /// UpdateBtValiderAlpha read its minimum and maximum response counts, so a question must be
        /// built before any of them runs.
        /// </summary>
        Interaction_Quizz                                       mInteraction;

        /// <summary>
        /// Re-run on each Init: the Close, Continuer and Valider buttons drop their old listeners
        /// first, so a click fires one handler only.
        /// </summary>
        public override void Init(GameObject uiDisplayScreen, Action<bool> _callbackResponse, Action<bool> _callbackBtContinuer, Action _callbackBtQuitter, bool noInteractivity)
        {
            mInteractionType = eInteractionType.Quizz;
            Init(uiDisplayScreen);

			mCallbackResponse = _callbackResponse;
			mCallbackBtContinuer = _callbackBtContinuer;
            mCallbackBtQuitter = _callbackBtQuitter;

            // Child paths are relative to this object's transform and must exist in the prefab;
            // Transform.Find returns null otherwise.
            mTitre = transform.Find("Titre").gameObject;
            mRootReponses = transform.Find("Reponses/Scroll View/Viewport/Content/Layout").gameObject;

            mButtonContinuer = transform.Find("Reponses/Button_Continuer").gameObject;
            mButtonValider = transform.Find("Reponses/Button_Valider").gameObject;
            

            // Reuses an EffectsPro already on this object or adds one; Wait drives its timer.
            mEffectRootReponses = GetComponent<EffectsPro>();
            if (mEffectRootReponses == null)
                mEffectRootReponses = gameObject.AddComponent<EffectsPro>();

            transform.Find("Close").GetComponent<Button>().onClick.RemoveAllListeners();
            transform.Find("Close").GetComponent<Button>().onClick.AddListener(() =>
            {
                mCallbackBtQuitter();    
            });
            mButtonContinuer.GetComponent<Button>().onClick.RemoveAllListeners();
            mButtonContinuer.GetComponent<Button>().onClick.AddListener(() =>
            {
					// Recording happens on Continuer, which only appears after
					// OnUserFinishQuestion has set mIsSucces and each answer's reponseState.
					AldaRix.UsersResponsesManager.AddResponseForCurrentUserAndCurrentContent(this, false);
                    mCallbackBtContinuer(mIsSucces == eSuccessState.Success);
            });
            mButtonValider.GetComponent<Button>().onClick.RemoveAllListeners();
            mButtonValider.GetComponent<Button>().onClick.AddListener(() =>
            {
							// With fewer selections than mMinimalResponsesCount the button shakes
							// and nothing else happens. For example, a minimum of 2 with one
							// selection leaves the question open.
							int cpt = CountElementsSelectiones();
						if (cpt < mInteraction.mMinimalResponsesCount)
						{
								mButtonValider.GetComponent<ShakeEffect>().Shake();
								return;
						}
                        // Swapping Valider for Continuer before grading prevents a second
                        // validation in the same pass; Reset swaps them back.
                        mButtonContinuer.SetActive(true);
                        mButtonValider.SetActive(false);
                        OnUserFinishQuestion();
            });

            // DestroyImmediate removes each child at once, so childCount drops and the loop ends.
            // Destroy defers removal to the end of the frame and would leave childCount above zero
            // forever.
            while (mRootReponses.transform.childCount > 0)
                DestroyImmediate(mRootReponses.transform.GetChild(0).gameObject);

            mReponses.Clear();
            mReponsesState.Clear();
        }

        /// <summary>
        /// Returns to the pre-validation layout: Continuer hidden with its default colour, Valider
        /// shown, and each answer state reset.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            mButtonContinuer.SetActive(false);
            SetButtonContinuerStateColor(eSuccessState.Unknow);
            mButtonValider.SetActive(true);
            foreach (var resp in mReponsesState)
            {
                (resp.Value as cResponseState).Reset();
            }
        }

        public override void ComputeSuccesOfAllResponsesState()
        {
            foreach (KeyValuePair<string, cResponseStateBase> elem in mReponsesState)
            {
                cResponseState resp = elem.Value as cResponseState;
                resp.CheckIfSuccess();
            }
        }

        /// <summary>
        /// The first loop shows the Coupe marker on expected answers and disables every answer
        /// button, so selections are frozen before grading. ComputeSuccesOfAllResponsesState must
        /// run before the overall result is folded from each reponseState.
        /// </summary>
        public void OnUserFinishQuestion()
        {
            foreach (KeyValuePair<string, cResponseStateBase> elem in mReponsesState)
            {
							cResponseState resp = elem.Value as cResponseState;
							resp.go.GetComponent<ReponseQuizzBehavior>().ShowCoupe(resp.needToBeSelected);
							resp.go.GetComponent<ReponseQuizzBehavior>().ActivButton(false);
            }

            ComputeSuccesOfAllResponsesState();

            // Starts at Success and drops to Wrong if any answer is Wrong, so a question with no
            // answers counts as a success.
            mIsSucces = eSuccessState.Success;
            foreach (KeyValuePair<string, cResponseStateBase> elem in mReponsesState)
            {
                if (elem.Value.reponseState == eSuccessState.Wrong)
                    mIsSucces = eSuccessState.Wrong;
            }

            SetButtonContinuerStateColor(mIsSucces);
						// A selected expected answer takes the valid colour and a selected
						// unexpected one the invalid colour. Unselected answers go back to normal
						// even when expected, since the Coupe marker set above already shows them.
						foreach (KeyValuePair<string, cResponseStateBase> elem in mReponsesState)
            {
                cResponseState resp = elem.Value as cResponseState;
                if (resp.hasBeenSelected)
                {
                    if (resp.needToBeSelected)
                        resp.go.GetComponent<ReponseQuizzBehavior>().SetValidColorState();
                    else
                        resp.go.GetComponent<ReponseQuizzBehavior>().SetUnValidColorState();
                }
                else
                    resp.go.GetComponent<ReponseQuizzBehavior>().SetNormalColorState();
            }

			mCallbackResponse(mIsSucces == eSuccessState.Success);
        }

	    /// <summary>
	    /// The ReponseQuizz prefab is placed as the first child of the layout, so later answers sit
	    /// above earlier ones until MelangeReponses reorders them. The id is used as the key in
	    /// mReponsesState.
	    /// </summary>
	    public void AddReponse(string id, string label, bool isCorrect)
	    {
		    var go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/ReponseQuizz")) as GameObject;
		    go.transform.Find("Content/Text").GetComponent<Text>().text = label;
		    go.transform.SetParent(mRootReponses.transform);
		    go.transform.SetAsFirstSibling();
            UITools.ResetScale(go);
				go.GetComponent<ReponseQuizzBehavior>().Reset();
				go.GetComponent<ReponseQuizzBehavior>().isCorrect = isCorrect;

			mReponses.Add(go);
			mReponsesState.Add(id, new cResponseState(id, label, isCorrect, go));

			// Toggles this answer on click. Deselecting is always allowed. A new selection is
			// refused with a shake once CountElementsSelectiones reaches mMaximalResponsesCount;
			// for example, with a maximum of 1 and one answer already picked, the user must
			// deselect it first.
			go.GetComponent<Button>().onClick.AddListener(() =>
			{
                if (mReponsesState[id].hasBeenSelected == true) //Deselectionne
                {
                    go.GetComponent<ReponseQuizzBehavior>().SetNormalColorState();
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
                        go.GetComponent<ReponseQuizzBehavior>().SetSelectedColorState();
                        mReponsesState[id].hasBeenSelected = true;
                    }
                }
								UpdateBtValiderAlpha();
			});
	    }

			/// <summary>
			/// Dims Valider to half opacity until the minimum count is reached. The button stays
			/// clickable, and its own handler enforces the minimum.
			/// </summary>
			public void UpdateBtValiderAlpha()
			{
				transform.Find("Reponses/Button_Valider").GetComponent<CanvasGroup>().alpha = 
							(CountElementsSelectiones() >= mInteraction.mMinimalResponsesCount) ? 1.0f : 0.5f;
			}

		/// <summary>
		/// Calls cb when the EffectsPro timer over duration reaches its End frame; the effect's
		/// progress values are ignored.
		/// </summary>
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
        /// mInteraction must be set before AddReponse, whose click handlers read it, and before
        /// UpdateBtValiderAlpha at the end. Ids run "#0", "#1" and so on in mReponsesList order, so
        /// each stays tied to its list position after MelangeReponses reorders the objects.
        /// </summary>
        public override void BuildResponsesByInteraction(Interaction it, object obj)
        {
            mId = (it as Interaction_Quizz).mID;
            mTitreText = (it as Interaction_Quizz).mQuestionString;
            mCategorie = (it as Interaction_Quizz).mCategorie;

            mInteraction = it as Interaction_Quizz;

						foreach (var go in mReponses)
					Destroy(go);

					mReponses.Clear();
					mReponsesState.Clear();
					SetTitre(it.GetQuestionString());

            int cpt = 0;
            foreach (Interaction_Quizz.cReponse rep in mInteraction.mReponsesList)
            {
							AddReponse("#" + cpt, rep.label, rep.isTrue);
							++cpt;
            }
            MelangeReponses();

						// Close is shown only when the interaction lets the user abort.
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

        /// <summary>
        /// Unknow and any other state keep the default colour. Success and Wrong use the same
        /// values ReponseQuizzBehavior gives valid and invalid answers.
        /// </summary>
        public void SetButtonContinuerStateColor(eSuccessState st)
        {
            Color col = new Color32(0x00, 0x94, 0xda, 255);

            switch (st)
            {
                case eSuccessState.Success:
                    col = new Color32(0x10, 0xcd, 0xa7, 255);
                    break;
                case eSuccessState.Wrong:
                    col = new Color32(0xed, 0x14, 0x5b, 255);
                    break;
            }
            transform.Find("Reponses/Button_Continuer").GetComponent<Image>().color = col;
        }
    }
}
