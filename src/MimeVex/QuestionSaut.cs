/*
 * Handles a jump interaction as a question that always succeeds. BuildResponsesByInteraction
 * stores the id and question text and keeps a single state under the key "Passed". Init sets
 * mIsSucces to Success up front, ComputeSuccesOfAllResponsesState marks every state Success, and
 * no answer objects are built.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace MimeVex
{
    public class QuestionSaut : QuestionBase
    {
        /// <summary>
        /// Answer state with an empty id, created unselected.
        /// </summary>
        public class cResponseState : cResponseStateBase
        {
            public cResponseState() : base(String.Empty)
            {
                hasBeenSelected = false;
            }
        }

	    public QuestionSaut()
	    {
	    }

        Interaction_Saut                                        mInteraction;

        /// <summary>
        /// Needs the "Passed" entry, which only BuildResponsesByInteraction adds.
        /// </summary>
        public void												OnPassed()
        {
            mReponsesState["Passed"].reponseState = eSuccessState.Success;
        }

        public override void Init(GameObject uiDisplayScreen, Action<bool> _callbackResponse, Action<bool> _callbackBtContinuer, Action _callbackBtQuitter, bool noInteractivity)
        {
            mInteractionType = eInteractionType.Jump;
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
            mInteraction = it as Interaction_Saut;
            mId = it.mID;
            mTitreText = it.GetQuestionString();

						// Clears earlier answers so that exactly one state, "Passed", remains
						// after each build.
						foreach (var go in mReponses)
					Destroy(go);

					mReponses.Clear();
					mReponsesState.Clear();

				mReponsesState.Add("Passed", new cResponseState());
        }

        public override void BuildResponsesByStatement(string Id, string question, string statements, string categorie)
        {

        }

    }
}
