/*
 * Runs a single-choice quiz screen. Init must run before BuildResponsesByStatement: it caches the
 * title, the answer layout and the Continue button. BuildResponsesByStatement turns each line of
 * the statement into an answer button, and the first line is the correct one. A click on any
 * answer locks every button, records that pick in its cResponseState and reports at once whether
 * it was right; two seconds later the answers slide away and Continue appears. Continue derives
 * the overall result from the recorded states, saves the response and passes the result on.
 */
using AldaRix;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MimeVex
{
    /// <summary>
    /// Gère les questions à choix simple.
    /// </summary>
    public class QuestionChoixSimple : QuestionBase
    {
        private GameObject mTitre;
        private GameObject mRootReponses;
        /// <summary>
        /// One effect runner serves as the timer and drives every slide animation.
        /// </summary>
        private EffectsPro mEffectRootReponses;
        private GameObject mButtonContinuer;

        public override void Init(GameObject uiDisplayScreen, Action<bool> _callbackResponse, Action<bool> _callbackBtContinuer, Action _callbackBtQuitter, bool noInteractivity)
        {
            mInteractionType = eInteractionType.Quizz;
            Init(uiDisplayScreen);
            mCallbackResponse = _callbackResponse;
            mCallbackBtContinuer = _callbackBtContinuer;
            mCallbackBtQuitter = _callbackBtQuitter;
            mTitre = transform.Find("Titre").gameObject;
            mRootReponses = transform.Find("Reponses/Scroll View/Viewport/Content/Layout").gameObject;
            mButtonContinuer = transform.Find("Reponses/Button_Continuer").gameObject;
            mEffectRootReponses = GetComponent<EffectsPro>();
            if (mEffectRootReponses == null)
                mEffectRootReponses = gameObject.AddComponent<EffectsPro>();
            transform.Find("Close").GetComponent<Button>().onClick.AddListener(() =>
            {
                mCallbackBtQuitter();
            });
            mButtonContinuer.GetComponent<Button>().onClick.AddListener(() =>
            {
                // The result is derived only when Continue is pressed: the question passes unless
                // a state is Wrong, so a wrong pick fails it.
                ComputeSuccesOfAllResponsesState();
                mIsSucces = eSuccessState.Success;
                foreach (var rs in mReponsesState)
                    if (rs.Value.reponseState == eSuccessState.Wrong)
                    {
                        mIsSucces = eSuccessState.Wrong;
                        break;
                    }
                UsersResponsesManager.AddResponseForCurrentUserAndCurrentContent(this, false);
                mCallbackBtContinuer(mIsSucces == eSuccessState.Success);
            });
            // DestroyImmediate lets childCount drop inside the loop; with the deferred Destroy the
            // loop would not end.
            while (mRootReponses.transform.childCount > 0)
                GameObject.DestroyImmediate(mRootReponses.transform.GetChild(0).gameObject);
            // Unlike the multiple-choice screen, no check zone is added; the answer click itself
            // ends the question.
            mReponses.Clear();
            mReponsesState.Clear();
            UpdateLocalisationsInUI();
        }

        /// <summary>
        /// Met à jour la localisation des textes dans l'UI.
        /// </summary>
        public void UpdateLocalisationsInUI()
        {
            transform.Find("Reponses/Button_Continuer/Text").GetComponent<Text>().text = Localisation.GetString("Editeur_QuestionChoixSimple_ButtonContinuer", false);
        }

        /// <summary>
        /// Réinitialise la question.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            mButtonContinuer.SetActive(false);
            ReplaceLesReponses();
            foreach (var reponseState in mReponsesState)
                ((cResponseState)reponseState.Value).Reset();
        }

        /// <summary>
        /// Left empty because the only state that changes is the one set by the answer click.
        /// </summary>
        public override void ComputeSuccesOfAllResponsesState()
        {
        }

        /// <summary>
        /// Ajoute une réponse
        /// </summary>
        public void AddReponse(string label, bool isCorrect)
        {
            // Rows are appended in order, since there is no check zone to keep below them.
            var r = Instantiate(Resources.Load<GameObject>("Prefabs/ReponseSimple"));
            r.transform.Find("Text").GetComponent<Text>().text = label;
            r.transform.SetParent(mRootReponses.transform);
            UITools.ResetScale(r, true);
            r.GetComponent<ReponseQuizzBehavior>().Reset();
            r.GetComponent<ReponseQuizzBehavior>().isCorrect = isCorrect;
            r.GetComponent<Button>().onClick.AddListener(() =>
            {
                // After any click, every answer is locked so only one choice can be made. Only the
                // correct answer gets the valid colour.
                ProcessAllResponse((g) =>
                {
                    var b = g.GetComponent<Button>();
                    b.interactable = false;
                    var rq = g.GetComponent<ReponseQuizzBehavior>();
                    if (rq.isCorrect)
                        rq.SetValidColorState();
                });
                ((cResponseState)mReponsesState[label]).UserSelectThisResponse();

                // Uses the effect runner as a timer: after 2 seconds the answers slide away and
                // Continue appears.
                Wait(2.0f, () =>
                {
                    AnimMonteLesReponses();
                    ShowButtonContinuer(true);
                });

                // Fires at once with the clicked answer's own flag, before the delay ends.
                mCallbackResponse(isCorrect);
            });
            mReponses.Add(r);
            // Keyed by label: duplicate lines share one state entry, the one added last.
            if (mReponsesState.ContainsKey(label))
                mReponsesState[label] = new cResponseState(isCorrect);
            else mReponsesState.Add(label, new cResponseState(isCorrect));
        }

        public void Wait(float duration, Action cb)
        {
            // JustCount drives no visual here; cb runs once, on the End frame.
            mEffectRootReponses.StartEffect(eEffectType.JustCount, duration, EffectBase.eAmortissement.SmoothOut, (progress, v, p, type) =>
            {
                if (type == EffectBase.eFrameType.End)
                    cb();
                return true;
            });
        }

        public void AnimMonteLesReponses()
        {
            mEffectRootReponses.StartEffect(eEffectType.JustCount, Settings.AnimDurationOnQuestion, EffectBase.eAmortissement.SmoothIn, (progress, v, p, type) =>
            {
                // Moves the layout's first coordinate from 0 to -700; for example, at progress 0.5
                // it sits at -350.
                UITools.SetPosition(mRootReponses, Mathf.Lerp(0, -700.0f, progress), 0);
                return true;
            });
        }

        public void ShowButtonContinuer(bool show)
        {
            // When showing, the button is activated before the slide; when hiding, it is
            // deactivated only on the End frame.
            if (show)
                mButtonContinuer.SetActive(true);

            if (show)
                UITools.SetPosition(mButtonContinuer, 0, -200);
            else UITools.SetPosition(mButtonContinuer, 0, 0);
            mEffectRootReponses.StartEffect(eEffectType.JustCount, Settings.AnimDurationOnQuestion, EffectBase.eAmortissement.SmoothInOut, (progress, v, p, type) =>
            {
                if (show)
                    UITools.SetPosition(mButtonContinuer, 0, Mathf.Lerp(-200, 0, progress));
                else UITools.SetPosition(mButtonContinuer, 0, Mathf.Lerp(0, -200, progress));
                if (type == EffectBase.eFrameType.End)
                {
                    if (show == false)
                        mButtonContinuer.SetActive(false);
                    // Sets the final position exactly, 0 when shown and -200 when hidden.
                    UITools.SetPosition(mButtonContinuer, 0, show ? 0 : -200);
                }
                return true;
            });
        }

        public void ReplaceLesReponses()
        {
            // Undoes the slide made by AnimMonteLesReponses.
            UITools.SetPosition(mRootReponses, 0, 0);
        }

        public override void BuildResponsesByInteraction(Interaction it, object obj)
        {
        }

        public override void BuildResponsesByStatement(string Id, string question, string statements, string categorie)
        {
            mId = Id;
            mTitreText = question;
            mStatements = statements;
            mCategorie = categorie;

            foreach (var rep in mReponses)
                Destroy(rep);
            mReponses.Clear();
            // States are cleared as well, so only the new lines can affect the result.
            mReponsesState.Clear();

            mTitre.GetComponent<Text>().text = question;
            // For example, the lines "Paris", "Lyon" and "Nice" make Paris the correct answer.
            // Every line becomes an answer, empty ones included, so a trailing newline adds an
            // empty row.
            var s = statements.Split('\n');
            for (int i = 0; i  < s.Length; ++i)
            {
                AddReponse(s[i], i == 0);
            }
            // Runs after the correct answer has been added first.
            MelangeReponses();
        }

        public class cResponseState : cResponseStateBase
        {
            public bool needToBeSelected;

            public cResponseState(bool _needToBeSelected) : base(string.Empty)
            {
                needToBeSelected = _needToBeSelected;
                // hasBeenSelected starts false and becomes true only in UserSelectThisResponse.
                hasBeenSelected = false;
            }

            /// <summary>
            /// Réinitialise l'état de la réponse
            /// </summary>
            public override void Reset()
            {
                base.Reset();
            }

            /// <summary>
            /// Marque cette réponse comme choisie par le joueur.
            /// </summary>
            public void UserSelectThisResponse()
            {
                hasBeenSelected = true;
                // Picking the correct answer gives Success; picking any other gives Wrong.
                reponseState = needToBeSelected == true ? eSuccessState.Success : eSuccessState.Wrong;
            }
        }
    }
}
