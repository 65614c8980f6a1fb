/*
 * Provides a pause step with no answers to pick. BuildResponsesByInteraction makes a single
 * "Passed" entry, grading marks every entry Success, and Init already sets mIsSucces to Success.
 * OnPassed indexes "Passed" directly, so it throws a KeyNotFoundException unless a build has run
 * since the last clear.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using AldaRix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MimeVex
{
	public class QuestionPause : QuestionBase
	{
		/// <summary>
		/// Entry with an empty id that starts unselected; only one exists, under the key "Passed".
		/// </summary>
		public class cResponseState : QuestionBase.cResponseStateBase
		{
			public cResponseState()
				: base(string.Empty)
			{
				hasBeenSelected = false;
			}
		}

		private Interaction_Pause mInteraction;

		public void OnPassed()
		{
			mReponsesState["Passed"].reponseState = eSuccessState.Success;
		}

		public override void Init(GameObject uiDisplayScreen, Action<bool> _callbackResponse, Action<bool> _callbackBtContinuer, Action _callbackBtQuitter, bool noInteractivity)
		{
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
			foreach (KeyValuePair<string, cResponseStateBase> reponse in mReponsesState)
			{
				((cResponseState)(object)reponse.Value).Reset();
			}
		}

		public override void ComputeSuccesOfAllResponsesState()
		{
			foreach (KeyValuePair<string, cResponseStateBase> reponse in mReponsesState)
			{
				cResponseState state = (cResponseState)(object)reponse.Value;
				state.reponseState = eSuccessState.Success;
			}
		}

		public override void BuildResponsesByInteraction(Interaction it, object obj)
		{
			mInteraction = (Interaction_Pause)it;
			mId = it.mID;
			mTitreText = it.GetQuestionString();
			foreach (GameObject reponse in mReponses)
			{
				UnityEngine.Object.Destroy(reponse);
			}
			mReponses.Clear();
			mReponsesState.Clear();
			// Builds no UI; the one fixed entry is what OnPassed and grading act on.
			mReponsesState.Add("Passed", new cResponseState());
		}

		public override void BuildResponsesByStatement(string Id, string question, string statements, string categorie)
		{
		}
	}
}
