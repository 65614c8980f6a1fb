/*
 * Builds and runs a multiple-choice quiz screen. Init must run first: it caches the title, the
 * answer layout and the Continue button, and places the check button in the layout.
 * BuildResponsesByStatement then turns each line of the statement into a toggle answer, and a
 * leading '#' marks a line as correct. Each click on an answer flips its toggle and records, under
 * the answer's label, whether that selection matches what is required. The check button derives
 * the overall result, colours the ticked answers and reports the result; after two seconds the
 * answers slide away and Continue appears, which saves the response and passes the result on.
 */
using AldaRix;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MimeVex
{
    /// <summary>
    /// Gère les questions à choix multiple.
    /// </summary>
    public class QuestionChoixMultiple : QuestionBase
    {
        private GameObject mTitre;
        /// <summary>
        /// Layout that holds the answer rows and the check zone; AnimMonteLesReponses moves it and
        /// ReplaceLesReponses puts it back.
        /// </summary>
        private GameObject mRootReponses;
        /// <summary>
        /// One effect runner serves as the timer in Wait and drives every slide animation in this
        /// class.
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
            // Reuses an EffectsPro already on the object and adds one only when none is found.
            mEffectRootReponses = GetComponent<EffectsPro>();
            if (mEffectRootReponses == null)
                mEffectRootReponses = gameObject.AddComponent<EffectsPro>();
            transform.Find("Close").GetComponent<Button>().onClick.AddListener(() =>
            {
                mCallbackBtQuitter();
            });
            mButtonContinuer.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Saves the response, then passes on the result already computed by
                // OnUserFinishQuestion.
                UsersResponsesManager.AddResponseForCurrentUserAndCurrentContent(this, false);
                mCallbackBtContinuer(mIsSucces == eSuccessState.Success);
            });
            // DestroyImmediate is needed here: Destroy would defer removal to the end of the
            // frame, so childCount would not drop and the loop would not end.
            while (mRootReponses.transform.childCount > 0)
                GameObject.DestroyImmediate(mRootReponses.transform.GetChild(0).gameObject);
            // The check zone is added after the clear and before any answer; AddReponse moves each
            // answer to the front, so the zone stays last in the layout.
            AddButtonCheck();
            mReponses.Clear();
            mReponsesState.Clear();
            UpdateLocalisationsInUI();
        }

        /// <summary>
        /// Met à jour la localisation des textes dans l'UI.
        /// </summary>
        public void UpdateLocalisationsInUI()
        {
            transform.Find("Reponses/Button_Continuer/Text").GetComponent<Text>().text = Localisation.GetString("Editeur_QuestionChoixMultiple_ButtonContinuer", false);
        }

        /// <summary>
        /// Réinitialise la question.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            mButtonContinuer.SetActive(false);
            // Undoes the slide made by AnimMonteLesReponses.
            ReplaceLesReponses();
            foreach (var reponseState in mReponsesState)
                ((cResponseState)reponseState.Value).Reset();
        }

        /// <summary>
        /// Left empty because each answer's state is already updated on every toggle click through
        /// SetSelectThisResponse.
        /// </summary>
        public override void ComputeSuccesOfAllResponsesState()
        {
        }

        /// <summary>
        /// Callback lorsque l'utilisateur a fini de répondre à la question.
        /// </summary>
        public void OnUserFinishQuestion()
        {
            ComputeSuccesOfAllResponsesState();
            // The question counts as passed unless a recorded state is Wrong; a single Wrong entry
            // fails it.
            mIsSucces = eSuccessState.Success;
            foreach (var rs in mReponsesState)
                if (rs.Value.reponseState == eSuccessState.Wrong)
                {
                    mIsSucces = eSuccessState.Wrong;
                    break;
                }

            // Only ticked answers are coloured, valid or invalid according to their isCorrect
            // flag; unticked ones keep their look.
            ProcessAllResponse((g) =>
            {
                var rq = g.GetComponent<ReponseQuizzBehavior>();
                if (g.transform.Find("Toggle").GetComponent<Toggle>().isOn)
                {
                    if (rq.isCorrect)
                        rq.SetValidColorState();
                    else rq.SetUnValidColorState();
                }
            });

            // The effect runner acts as a timer here: after 2 seconds the answers slide away and
            // Continue slides in.
            Wait(2.0f ,() =>
            {
                AnimMonteLesReponses();
                ShowButtonContinuer(true);
            });
            // Runs at once, before the wait ends, so the caller gets the result while the colours
            // are still on screen.
            mCallbackResponse(mIsSucces == eSuccessState.Success);
        }

        /// <summary>
        /// Ajout d'un bouton pour valider les réponses.
        /// </summary>
        public void AddButtonCheck()
        {
            // Each call adds another check zone to the layout; its button runs
            // OnUserFinishQuestion.
            var zone = Instantiate(Resources.Load<GameObject>("Prefabs/Zone_Button_Check"));
            zone.transform.SetParent(mRootReponses.transform);
            UITools.ResetScale(zone, true);
            zone.transform.Find("Button_Check").GetComponent<Button>().onClick.AddListener(() =>
            {
                OnUserFinishQuestion();
            });
        }

        /// <summary>
        /// Ajoute une réponse.
        /// </summary>
        public void AddReponse(string label, bool isCorrect)
        {
            var r = Instantiate(Resources.Load<GameObject>("Prefabs/ReponseCheck"));
            r.transform.Find("Text").GetComponent<Text>().text = label;
            r.transform.Find("Toggle").GetComponent<Toggle>().isOn = false;
            r.transform.SetParent(mRootReponses.transform);
            // Moving each answer to the front keeps the check zone at the bottom, so the answers
            // sit in reverse order of addition until MelangeReponses runs.
            r.transform.SetAsFirstSibling();
            UITools.ResetScale(r, true);
            r.GetComponent<ReponseQuizzBehavior>().Reset();
            r.GetComponent<ReponseQuizzBehavior>().isCorrect = isCorrect;
            // The row button drives the toggle: a click inverts it and passes the new value to the
            // answer's state, so clicking twice restores the earlier verdict.
            r.GetComponent<Button>().onClick.AddListener(() =>
            {
                var v = r.transform.Find("Toggle").GetComponent<Toggle>().isOn;
                r.transform.Find("Toggle").GetComponent<Toggle>().isOn = !v;
                ((cResponseState)mReponsesState[label]).SetSelectThisResponse(r.transform.Find("Toggle").GetComponent<Toggle>().isOn);
            });
            mReponses.Add(r);
            // The label is the key. A repeated label replaces the earlier state, and both rows
            // then update that one entry, because the lookup happens at click time.
            if (mReponsesState.ContainsKey(label))
                mReponsesState[label] = new cResponseState(isCorrect);
            else mReponsesState.Add(label, new cResponseState(isCorrect));
        }

        /// <summary>
        /// Effectue une attende.
        /// </summary>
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

        /// <summary>
        /// Anime les réponses pour les faire s'envoler.
        /// </summary>
        public void AnimMonteLesReponses()
        {
            mEffectRootReponses.StartEffect(eEffectType.JustCount, Settings.AnimDurationOnQuestion, EffectBase.eAmortissement.SmoothIn, (progress, v, p, type) =>
            {
                // Interpolates the layout's first coordinate from 0 to -600; for example, at
                // progress 0.5 it sits at -300.
                UITools.SetPosition(mRootReponses, Mathf.Lerp(0, -600.0f, progress), 0);
                return true;
            });
        }

        /// <summary>
        /// Affiche/masque le bouton continuer.
        /// </summary>
        public void ShowButtonContinuer(bool show)
        {
            // When showing, the button is activated first so the slide-in is visible; when hiding,
            // it is deactivated only on the End frame.
            if (show)
                mButtonContinuer.SetActive(true);

            // Snaps to the start of the slide: -200 when it moves in, 0 when it moves out.
            if (show)
                UITools.SetPosition(mButtonContinuer, 0, -200);
            else UITools.SetPosition(mButtonContinuer, 0, 0);
            mEffectRootReponses.StartEffect(eEffectType.JustCount, Settings.AnimDurationOnQuestion, EffectBase.eAmortissement.SmoothInOut, (progress, v, p, type) =>
            {
                // For example, when showing at progress 0.25, Lerp(-200, 0, 0.25) gives -150.
                if (show)
                    UITools.SetPosition(mButtonContinuer, 0, Mathf.Lerp(-200, 0, progress));
                else UITools.SetPosition(mButtonContinuer, 0, Mathf.Lerp(0, -200, progress));
                if (type == EffectBase.eFrameType.End)
                {
                    if (show == false)
                        mButtonContinuer.SetActive(false);
                    // Sets the final position exactly, whatever the last interpolated progress
                    // was.
                    UITools.SetPosition(mButtonContinuer, 0, show ? 0 : -200);
                }
                return true;
            });
        }

        /// <summary>
        /// Replace les réponses à leur place d'origine.
        /// </summary>
        public void ReplaceLesReponses()
        {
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
            // Destroy takes effect at the end of the frame; the check zone is not in mReponses, so
            // it survives a rebuild.
            foreach (var rep in mReponses)
                Destroy(rep);
            mReponses.Clear();

            mTitre.GetComponent<Text>().text = question;
            // For example, the lines "#Paris", "Lyon" and an empty last line give Paris as correct
            // and Lyon as wrong, and the empty line is skipped. Lines of one character or less,
            // including a lone '#', are dropped; with \r\n line endings the \r stays in the label.
            var s = statements.Split('\n');
            for (int i = 0; i < s.Length; ++i)
            {
                var t = s[i];
                if (t.Length > 1)
                {
                    if (t[0] == '#')
                        AddReponse(t.Substring(1), true);
                    else
                    {
                        AddReponse(t, false);
                    }
                }
            }
            // Called only after every answer has been added.
            MelangeReponses();
        }

        /// <summary>
        /// Per-answer state whose verdict says whether the current selection equals
        /// needToBeSelected.
        /// </summary>
        public class cResponseState : cResponseStateBase
        {
            public bool needToBeSelected;

            public cResponseState(bool _needToBeSelected) : base(string.Empty)
            {
                needToBeSelected = _needToBeSelected;
            }

            /// <summary>
            /// Réinitialise l'état de la réponse.
            /// </summary>
            public override void Reset()
            {
                base.Reset();
            }

            public void UserSelectThisResponse()
            {
                reponseState = needToBeSelected == true ? eSuccessState.Success : eSuccessState.Wrong;
            }

            public void SetSelectThisResponse(bool select)
            {
                // For example, a wrong answer (needToBeSelected false) gives Wrong when ticked and
                // Success again when unticked.
                reponseState = needToBeSelected == select ? eSuccessState.Success : eSuccessState.Wrong;
            }
        }
    }
}
