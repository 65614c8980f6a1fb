/*
 * Records a labelled tag as a question that always passes. Its id, title, statements and category
 * arrive through BuildResponsesByStatement, while BuildResponsesByInteraction does nothing. It
 * keeps one state under "Passed", Init and ComputeSuccesOfAllResponsesState both leave the result
 * at Success, and no answer objects are built.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace MimeVex
{
    public class QuestionTagUniversel : QuestionBase
    {
        public class cResponseState : cResponseStateBase
        {
            public cResponseState() : base(String.Empty)
            {
                hasBeenSelected = false;
            }
        }

	    public QuestionTagUniversel()
	    {
	    }

        /// <summary>
        /// Needs the "Passed" entry, which only BuildResponsesByStatement adds.
        /// </summary>
        public void												OnPassed()
        {
            mReponsesState["Passed"].reponseState = eSuccessState.Success;
        }

        public override void Init(GameObject uiDisplayScreen, Action<bool> _callbackResponse, Action<bool> _callbackBtContinuer, Action _callbackBtQuitter, bool noInteractivity)
        {
            // A label tag is sent as a pause: one "Passed" answer.
            mInteractionType = eInteractionType.Pause;
            Init(uiDisplayScreen);

            mCallbackResponse = _callbackResponse;
            mCallbackBtContinuer = _callbackBtContinuer;
            mCallbackBtQuitter = _callbackBtQuitter;

            mReponses.Clear();
            mReponsesState.Clear();

            mIsSucces = eSuccessState.Success;
        }

        public override void Reset()
        {
            base.Reset();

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
                resp.reponseState = eSuccessState.Success;
            }
        }

        public override void BuildResponsesByInteraction(Interaction it, object obj)
        {
        }

        /// <summary>
        /// Clearing before the add keeps exactly one "Passed" state when this is called again.
        /// </summary>
        public override void BuildResponsesByStatement(string Id, string question, string statements, string categorie)
        {
            mId = Id;
            mTitreText = question;
            mStatements = statements;
            mCategorie = categorie;

            foreach (var go in mReponses)
                Destroy(go);

            mReponses.Clear();
            mReponsesState.Clear();

            mReponsesState.Add("Passed", new cResponseState());
        }

    }
}
