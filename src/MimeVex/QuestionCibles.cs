/*
 * Runs a drag-and-drop question: instances of each Cible are dragged onto polygon zones, and every
 * instance is one entry in mReponsesState. Init finds the child roots and wires the buttons.
 * BuildResponsesByInteraction then clears and rebuilds zones, Cibles (which register their
 * instances as responses) and titles. When the check button fires OnUserFinishQuestion,
 * ComputeSuccesOfAllResponsesState counts the dropped instances in each zone and grades every
 * instance. Each flying item is then tinted red or green and locked, and the continue button
 * appears after a short wait. Init must run before any build, because the builders write into the
 * roots it looks up.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CiblesOnVideo;
using AldaRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MimeVex
{
	public class QuestionCibles : QuestionBase
	{
		/// <summary>
		/// Tally for one zone during grading: ComputeSuccesOfAllResponsesState rebuilds this list
		/// on every call and counts how many dropped instances land inside the zone polygon.
		/// </summary>
		[Serializable]
		public class cZoneState
		{
			public global::CiblesOnVideo.Zone zone;

			public int ciblesOnMeCount;

			public cZoneState(global::CiblesOnVideo.Zone _zone)
			{
				zone = _zone;
				ciblesOnMeCount = 0;
			}
		}

		/// <summary>
		/// Response for one instance of a Cible; AddReponse keys it as "#" + id + "_" +
		/// instanceIndex.
		/// </summary>
		[Serializable]
		public class cResponseState : QuestionBase.cResponseStateBase
		{
			public global::CiblesOnVideo.Cible cible;

			/// <summary>
			/// Index into cible.flyingCibles and into the GetFlyingCible* queries used during
			/// grading.
			/// </summary>
			public int instanceIndex;

			public string label;

			public cResponseState(string id, string _label, global::CiblesOnVideo.Cible _cible, int _instanceIndex)
				: base(id)
			{
				label = _label;
				cible = _cible;
				instanceIndex = _instanceIndex;
			}

			public override void Reset()
			{
				base.Reset();
			}
		}

		private GameObject mTitre;

		private GameObject mRootReponses;

		private EffectsPro mEffectRootReponses;

		private GameObject mButtonContinuer;

		private GameObject mButtonCheck;

		private GameObject mRootCibles;

		private GameObject mRootZones;

		private GameObject mRootTitres;

		/// <summary>
		/// Palette for the two-argument BuildResponsesByInteraction, assigned to Cibles in list
		/// order; a ninth Cible or any later one falls back to white in AddAllCiblesOfInteraction.
		/// </summary>
		public Color[] mColorsStaticForCibles = new Color[8]
		{
			Color.red,
			Color.green,
			Color.blue,
			Color.cyan,
			Color.magenta,
			Color.yellow,
			new Color(1f, 0.5f, 0f),
			new Color(0f, 0.5f, 0f)
		};

		private List<global::CiblesOnVideo.Cible> mCiblesList = new List<global::CiblesOnVideo.Cible>();

		private List<global::CiblesOnVideo.Zone> mZonesList = new List<global::CiblesOnVideo.Zone>();

		private List<global::CiblesOnVideo.Titre> mTitresList = new List<global::CiblesOnVideo.Titre>();

		private List<cZoneState> mZonesStateList = new List<cZoneState>();

		private Interaction_Cibles mInteraction;

		/// <summary>
		/// Mirrors the last AnimOpenTexte or AnimCloseTexte call so the toggle button and drag
		/// handling know which way to switch.
		/// </summary>
		private bool mTextIsOpen;

		/// <summary>
		/// Captured when a drag begins, so that the end of the drag reopens the texts only if they
		/// were open before.
		/// </summary>
		private bool mTextWasOpenAtDragStart;

		/// <summary>
		/// Transform.Find returns null for a missing path, so each .gameObject access below throws
		/// if the prefab lacks that child.
		/// </summary>
		public override void Init(GameObject uiDisplayScreen, Action<bool> _callbackResponse, Action<bool> _callbackBtContinuer, Action _callbackBtQuitter, bool noInteractivity)
		{
			mInteractionType = eInteractionType.Cibles;
			mCallbackResponse = _callbackResponse;
			mCallbackBtContinuer = _callbackBtContinuer;
			mCallbackBtQuitter = _callbackBtQuitter;
			mTitre = transform.Find("Titre").gameObject;
			mButtonContinuer = transform.Find("Button_Continuer").gameObject;
			mButtonCheck = transform.Find("Button_Check").gameObject;
			mRootReponses = transform.Find("Reponses/Scroll View/Viewport/Content/Layout").gameObject;
			mRootCibles = transform.Find("Cibles").gameObject;
			mRootZones = transform.Find("Zones").gameObject;
			mRootTitres = transform.Find("Titres").gameObject;
			mNoInteractivity = noInteractivity;
			Init(uiDisplayScreen);
			// Reuses an EffectsPro already on the object or adds one; Wait needs it to run its
			// timer.
			mEffectRootReponses = GetComponent<EffectsPro>();
			if (mEffectRootReponses == null)
			{
				mEffectRootReponses = gameObject.AddComponent<EffectsPro>();
			}
			transform.Find("Cibles/Button").GetComponent<Button>().onClick.AddListener(delegate
			{
				if (mTextIsOpen)
				{
					AnimCloseTexte();
				}
				else
				{
					AnimOpenTexte();
				}
			});
			transform.Find("Close").GetComponent<Button>().onClick.AddListener(delegate
			{
				mCallbackBtQuitter();
			});
			// Regrades, then counts the question as Success only when no entry is Wrong, so an
			// empty response set passes. The result is recorded for the current user before it is
			// reported to the caller.
			mButtonContinuer.GetComponent<Button>().onClick.AddListener(delegate
			{
				ComputeSuccesOfAllResponsesState();
				mIsSucces = eSuccessState.Success;
				foreach (KeyValuePair<string, cResponseStateBase> reponse in mReponsesState)
				{
					if (reponse.Value.reponseState == eSuccessState.Wrong)
					{
						mIsSucces = eSuccessState.Wrong;
					}
				}
				UsersResponsesManager.AddResponseForCurrentUserAndCurrentContent(this, false);
				mCallbackBtContinuer(mIsSucces == eSuccessState.Success);
			});
			// Responses are cleared after wiring, so a later build starts from an empty set.
			AddButtonCheck();
			mReponses.Clear();
			mReponsesState.Clear();
			// Strips the listeners that were just added, except the text toggle inside Cibles.
			if (mNoInteractivity)
			{
				RemoveAllInteractivity();
			}
		}

		/// <summary>
		/// Drops all response state and removes every listener from Close, Continue and Check, then
		/// disables interaction on each built Cible; the Cibles/Button toggle keeps its listener.
		/// </summary>
		public void RemoveAllInteractivity()
		{
			foreach (KeyValuePair<string, cResponseStateBase> reponse in mReponsesState)
			{
				((cResponseState)reponse.Value).Reset();
			}
			mReponses.Clear();
			mReponsesState.Clear();
			transform.Find("Close").GetComponent<Button>().onClick.RemoveAllListeners();
			mButtonContinuer.GetComponent<Button>().onClick.RemoveAllListeners();
			mButtonCheck.GetComponent<Button>().onClick.RemoveAllListeners();
			foreach (global::CiblesOnVideo.Cible cible in mCiblesList)
			{
				cible.RemoveAllInteractivity();
			}
		}

		/// <summary>
		/// Returns to the unanswered layout: only the check button shows, the response list scrolls
		/// back to the origin, states reset and the texts open without animation.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			mButtonContinuer.SetActive(false);
			mButtonCheck.SetActive(true);
			ReplaceLesReponses();
			foreach (KeyValuePair<string, cResponseStateBase> reponse in mReponsesState)
			{
				((cResponseState)reponse.Value).Reset();
			}
			AnimOpenTexte(true);
		}

		/// <summary>
		/// Zero offsets stretch the panel over its parent. Both buttons share one spot, 40 * factor
		/// above the bottom centre (60 units at factor 1.5), and the code shows only one of them at
		/// a time.
		/// </summary>
		public override void ApplyUIScaleFactor(float factor)
		{
			mUiScaleFactor = factor;
			GetComponent<RectTransform>().offsetMin = Vector2.zero;
			GetComponent<RectTransform>().offsetMax = Vector2.zero;
			UITools.SetAnchorPreset(mButtonContinuer, eAnchorPresets.BottomCenter);
			UITools.SetPivotPosition(mButtonContinuer, eAnchorPivotPosition.BottomCenter);
			UITools.SetPosition(mButtonContinuer, new Vector2(0f, 40f * factor), eScreenOrigin.DownLeft);
			UITools.SetScale(mButtonContinuer, factor);
			UITools.SetAnchorPreset(mButtonCheck, eAnchorPresets.BottomCenter);
			UITools.SetPivotPosition(mButtonCheck, eAnchorPivotPosition.BottomCenter);
			UITools.SetPosition(mButtonCheck, new Vector2(0f, 40f * factor), eScreenOrigin.DownLeft);
			UITools.SetScale(mButtonCheck, factor);
			UITools.SetAnchorPreset(mRootCibles, eAnchorPresets.MiddleLeft);
			UITools.SetPivotPosition(mRootCibles, eAnchorPivotPosition.MiddleLeft);
			UITools.SetPosition(mRootCibles, new Vector2(30f * factor, 0f));
			UITools.SetScale(mRootCibles, factor);
			UITools.SetAnchorPreset(mTitre, eAnchorPresets.TopStretch);
			UITools.SetPivotPosition(mTitre, eAnchorPivotPosition.TopCenter);
			UITools.SetPosition(mTitre, new Vector2(0f, 40f * factor), eScreenOrigin.TopLeft);
			UITools.SetScale(mTitre, factor);
		}

		/// <summary>
		/// Zones and titles are redrawn after scaling so they match the new size.
		/// </summary>
		public override void UpdateOnUIScale(float factor)
		{
			ApplyUIScaleFactor(factor);
			foreach (global::CiblesOnVideo.Zone zone in mZonesList)
			{
				zone.Redraw();
			}
			foreach (global::CiblesOnVideo.Titre titre in mTitresList)
			{
				titre.Redraw();
			}
		}

		public void AddButtonCheck()
		{
			mButtonCheck.GetComponent<Button>().onClick.AddListener(delegate
			{
				OnUserFinishQuestion();
			});
		}

		/// <summary>
		/// Order matters: the check button is hidden first so it cannot fire twice, and the texts
		/// close before the flying item texts are shown and grading runs.
		/// </summary>
		public void OnUserFinishQuestion()
		{
			mButtonCheck.SetActive(false);
			if (mTextIsOpen)
			{
				AnimCloseTexte();
			}
			ShowAllFlyingCibleText(show: true);
			ComputeSuccesOfAllResponsesState();
			mIsSucces = eSuccessState.Success;
			foreach (KeyValuePair<string, cResponseStateBase> reponse in mReponsesState)
			{
				if (reponse.Value.reponseState == eSuccessState.Wrong)
				{
					mIsSucces = eSuccessState.Wrong;
				}
			}
			foreach (KeyValuePair<string, cResponseStateBase> reponse in mReponsesState)
			{
				cResponseState state = (cResponseState)reponse.Value;
				// Only instances that have a flying item are tinted; with Count 3, indices 0 to 2
				// qualify.
				if (state.cible.flyingCibles.Count - 1 >= state.instanceIndex)
				{
					state.cible.flyingCibles[state.instanceIndex].GetComponent<FlyingItemUI>().ShowBackground(show: true);
					state.cible.flyingCibles[state.instanceIndex].GetComponent<FlyingItemUI>().SetBackgroundColor((state.reponseState == eSuccessState.Wrong) ? new Color(1f, 0f, 0f, 1f) : new Color(0f, 1f, 0f, 1f));
					state.cible.flyingCibles[state.instanceIndex].GetComponent<FlyingItemUI>().SetTextBackgroundColor((state.reponseState == eSuccessState.Wrong) ? new Color(1f, 0f, 0f, 1f) : new Color(0f, 1f, 0f, 1f));
					// Locks the item so the graded position can no longer change.
					state.cible.flyingCibles[state.instanceIndex].GetComponent<FlyingItemUI>().mCanBeMoved = false;
				}
			}
			// The continue button appears 0.1 s later through Wait, while mCallbackResponse is
			// told the result at once.
			Wait(0.1f, delegate
			{
				ShowButtonContinuer(show: true);
			});
			mCallbackResponse(mIsSucces == eSuccessState.Success);
		}

		/// <summary>
		/// Two passes are needed: the first counts every dropped instance per zone, so the second
		/// sees complete counts when it requires exactly one instance in a zone.
		/// </summary>
		public override void ComputeSuccesOfAllResponsesState()
		{
			mZonesStateList.Clear();
			foreach (global::CiblesOnVideo.Zone zone in mZonesList)
			{
				mZonesStateList.Add(new cZoneState(zone));
			}
			foreach (KeyValuePair<string, cResponseStateBase> reponse in mReponsesState)
			{
				Debug.Log("Cible");
				cResponseState state = (cResponseState)reponse.Value;
				if (state.cible.GetFlyingCibleHasBeenDropped(state.instanceIndex))
				{
					Vector2 droppedPosition = state.cible.GetFlyingCibleDroppedHomPosition(state.instanceIndex);
					foreach (cZoneState zoneState in mZonesStateList)
					{
						bool inZone = zoneState.zone.PointInPolygon(droppedPosition);
						if (inZone)
						{
							zoneState.ciblesOnMeCount++;
						}
					}
				}
			}
			foreach (KeyValuePair<string, cResponseStateBase> reponse in mReponsesState)
			{
				cResponseState state = (cResponseState)reponse.Value;
				// Every entry starts as Wrong; instances that were never dropped stay Wrong.
				state.reponseState = eSuccessState.Wrong;
				if (state.cible.GetFlyingCibleHasBeenDropped(state.instanceIndex))
				{
					Vector2 droppedPosition = state.cible.GetFlyingCibleDroppedHomPosition(state.instanceIndex);
					foreach (cZoneState zoneState in mZonesStateList)
					{
						bool inZone = zoneState.zone.PointInPolygon(droppedPosition);
						if (inZone)
						{
							Debug.Log("La cible est dans la zone. Count on me: " + zoneState.ciblesOnMeCount);
							Color cibleColor = state.cible.GetColor();
							Color zoneColor = zoneState.zone.GetColor();
							// Alpha is forced to 1 on both local copies, so only RGB decides the
							// match.
							cibleColor.a = (zoneColor.a = 1f);
							Debug.Log(string.Empty + cibleColor + "      " + zoneColor);
							// Success needs a zone of the same color holding exactly one instance;
							// for example, two red instances in one red zone give a count of 2,
							// and both stay Wrong. With overlapping zones, any matching zone is
							// enough.
							if (cibleColor == zoneColor && zoneState.ciblesOnMeCount == 1)
							{
								Debug.Log("   et de la bonen couleur");
								state.reponseState = eSuccessState.Success;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Opens or closes the texts of all Cibles together and records the new state in
		/// mTextIsOpen.
		/// </summary>
		public void AnimOpenTexte(bool immediatly = false)
		{
			foreach (global::CiblesOnVideo.Cible cible in mCiblesList)
			{
				cible.AnimOpenTexte(immediatly);
			}
			mTextIsOpen = true;
		}

		public void AnimCloseTexte(bool immediatly = false)
		{
			foreach (global::CiblesOnVideo.Cible cible in mCiblesList)
			{
				cible.AnimCloseTexte(immediatly);
			}
			mTextIsOpen = false;
		}

		public void ShowAllFlyingCibleText(bool show)
		{
			foreach (global::CiblesOnVideo.Cible cible in mCiblesList)
			{
				cible.ShowAllFlyingCibleText(show);
			}
		}

		/// <summary>
		/// For id "#7" and instance 2 the key is "#7_2". Dictionary.Add throws if two Cibles share
		/// an id and instance index.
		/// </summary>
		public void AddReponse(string id, global::CiblesOnVideo.Cible cible, int instanceIndex)
		{
			string label = cible.mInteractionCible.label + "_" + instanceIndex;
			string key = id + "_" + instanceIndex;
			mReponsesState.Add(key, new cResponseState(key, label, cible, instanceIndex));
		}

		/// <summary>
		/// Uses a JustCount effect as a timer; cb runs only on the End frame, and returning true on
		/// every frame keeps the effect running.
		/// </summary>
		public void Wait(float duration, Action cb)
		{
			mEffectRootReponses.StartEffect(eEffectType.JustCount, duration, EffectBase.eAmortissement.SmoothOut, delegate(float progress, float value, float previousProgress, EffectBase.eFrameType type)
			{
				if (type == EffectBase.eFrameType.End)
				{
					cb();
				}
				return true;
			});
		}

		/// <summary>
		/// Passing false does nothing; Reset is what hides the button.
		/// </summary>
		public void ShowButtonContinuer(bool show)
		{
			if (show)
			{
				mButtonContinuer.SetActive(value: true);
			}
		}

		public override void SetTitre(string titre)
		{
			mTitre.transform.Find("text").GetComponent<Text>().text = titre;
		}

		public void ReplaceLesReponses()
		{
			UITools.SetPosition(mRootReponses, 0f, 0f);
		}

		/// <summary>
		/// Same rebuild with optional parts and a caller palette, but zones are not recolored.
		/// Zones are built before Cibles because AddCible passes mZonesList; with buildZones false
		/// that list is empty after RemoveAllZones.
		/// </summary>
		public void BuildResponsesByInteraction(Interaction it, List<Color> listOfColorToUse, bool buildCibles, bool buildZones, bool buildTitres)
		{
			mId = ((Interaction_Cibles)it).mID;
			mTitreText = ((Interaction_Cibles)it).mQuestionString;
			mCategorie = ((Interaction_Cibles)it).mCategorie;
			mInteraction = (Interaction_Cibles)it;
			SetTitre(mTitreText);
			foreach (GameObject reponse in mReponses)
			{
				UnityEngine.Object.Destroy(reponse);
			}
			mReponses.Clear();
			mReponsesState.Clear();
			RemoveAllCibles();
			RemoveAllZones();
			RemoveAllTitres();
			if (buildZones)
			{
				AddAllZonesOfInteraction();
			}
			if (buildCibles)
			{
				AddAllCiblesOfInteraction(listOfColorToUse);
			}
			if (buildTitres)
			{
				AddAllTitresOfInteraction();
			}
		}

		/// <summary>
		/// Rebuilds everything with a copy of the static palette, then colors the zones so that
		/// grading can match them to Cibles.
		/// </summary>
		public override void BuildResponsesByInteraction(Interaction it, object obj)
		{
			mId = ((Interaction_Cibles)it).mID;
			mTitreText = ((Interaction_Cibles)it).mQuestionString;
			mCategorie = ((Interaction_Cibles)it).mCategorie;
			mInteraction = (Interaction_Cibles)it;
			SetTitre(mTitreText);
			foreach (GameObject reponse in mReponses)
			{
				UnityEngine.Object.Destroy(reponse);
			}
			mReponses.Clear();
			mReponsesState.Clear();
			RemoveAllCibles();
			RemoveAllZones();
			RemoveAllTitres();
			List<Color> colors = new List<Color>();
			foreach (Color color in mColorsStaticForCibles)
			{
				colors.Add(color);
			}
			AddAllZonesOfInteraction();
			AddAllCiblesOfInteraction(colors);
			AddAllTitresOfInteraction();
			ColorizeZoneAffectedToCibles();
		}

		/// <summary>
		/// Gives each zone listed in a Cible's mAssociatedZonesList that Cible's color; if several
		/// Cibles list one zone, the last one in mCiblesList wins.
		/// </summary>
		public void ColorizeZoneAffectedToCibles()
		{
			foreach (global::CiblesOnVideo.Cible cible in mCiblesList)
			{
				Color color = cible.GetColor();
				foreach (global::CiblesOnVideo.Zone zone in mZonesList)
				{
					if (cible.mInteractionCible.mAssociatedZonesList.Contains(zone.mInteractionZone))
					{
						zone.AffectColor(color);
						zone.SetColor(color);
					}
				}
			}
		}

		public override void BuildResponsesByStatement(string Id, string question, string statements, string categorie)
		{
			Debug.LogError("Plus utilisé");
		}

		/// <summary>
		/// DestroyImmediate removes the child at once, so childCount drops and the loop ends; a
		/// deferred Destroy would leave the count unchanged within this frame.
		/// </summary>
		public void RemoveAllZones()
		{
			while (mRootZones.transform.childCount > 0)
			{
				UnityEngine.Object.DestroyImmediate(mRootZones.transform.GetChild(0).gameObject);
			}
			mZonesList.Clear();
		}

		public void AddAllZonesOfInteraction()
		{
			foreach (Interaction_Cibles.cZone intZone in mInteraction.mZonesList)
			{
				AddZone(intZone);
			}
		}

		public void AddZone(Interaction_Cibles.cZone intZone)
		{
			// Anchor points are visible in editor mode or when the setting forces them.
			bool diplayAnchorPoint = MainLogicBase.GetMode() == MainLogicBase.eMode.Editor || Settings.ForceVisibleZoneOfCibleTag;
			global::CiblesOnVideo.Zone zone = new global::CiblesOnVideo.Zone(mRootZones, intZone, null, delegate
			{
			}, delegate
			{
			}, null, null, diplayAnchorPoint, false);
			mZonesList.Add(zone);
		}

		public void RemoveAllCibles()
		{
			// Child 0 of the Cibles root is kept, and only the later children are destroyed.
			while (mRootCibles.transform.childCount > 1)
			{
				UnityEngine.Object.DestroyImmediate(mRootCibles.transform.GetChild(1).gameObject);
			}
			foreach (global::CiblesOnVideo.Cible cible in mCiblesList)
			{
				cible.Destroy();
			}
			mCiblesList.Clear();
		}

		/// <summary>
		/// Colors are given by position; a null or short list leaves the rest white.
		/// </summary>
		public void AddAllCiblesOfInteraction(List<Color> listOfColorToUse)
		{
			int index = 0;
			foreach (Interaction_Cibles.cCible intCible in mInteraction.mCiblesList)
			{
				Color color = Color.white;
				if (listOfColorToUse != null && listOfColorToUse.Count > index)
				{
					color = listOfColorToUse[index];
				}
				AddCible(intCible, color);
				index++;
			}
		}

		/// <summary>
		/// The first non-empty callback records whether the texts were open, closes them and shows
		/// this instance's text. A later callback reopens the texts if they had been open and hides
		/// the instance text again.
		/// </summary>
		public void AddCible(Interaction_Cibles.cCible intCible, Color col)
		{
			global::CiblesOnVideo.Cible cible = new global::CiblesOnVideo.Cible(mRootCibles, intCible, null, MainLogicBase.GetInterfaceLecteurVideo().GetBackgroundGoodResolution(), col, zoneAffectationMode: false, mZonesList, uiLecteur: true, useFlyingCibleForZoneOption: false, null, delegate(global::CiblesOnVideo.Cible c, int cibleIndex)
			{
				mTextWasOpenAtDragStart = mTextIsOpen;
				if (mTextIsOpen)
				{
					AnimCloseTexte();
				}
				c.ShowFlyingCibleText(cibleIndex, show: true);
			}, delegate
			{
			}, delegate(global::CiblesOnVideo.Cible c, int cibleIndex)
			{
				if (mTextWasOpenAtDragStart)
				{
					AnimOpenTexte();
				}
				c.ShowFlyingCibleText(cibleIndex, show: false);
			}, delegate
			{
			}, delegate
			{
			}, delegate
			{
			});
			mCiblesList.Add(cible);
			// Registers one response per instance; a non-interactive question registers none, so
			// grading sees an empty set.
			if (!mNoInteractivity)
			{
				for (int i = 0; i < cible.mInteractionCible.mInstanceCount; i++)
				{
					AddReponse("#" + intCible.id, cible, i);
				}
			}
			if (mNoInteractivity)
			{
				cible.RemoveAllInteractivity();
			}
		}

		public void RemoveAllTitres()
		{
			while (mRootTitres.transform.childCount > 0)
			{
				UnityEngine.Object.DestroyImmediate(mRootTitres.transform.GetChild(0).gameObject);
			}
			mTitresList.Clear();
		}

		public void AddAllTitresOfInteraction()
		{
			foreach (Interaction_Cibles.cTitre intTitre in mInteraction.mTitresList)
			{
				AddTitre(intTitre);
			}
		}

		public void AddTitre(Interaction_Cibles.cTitre intTitre)
		{
			// Titles are built visible and non-editable and sized against the video player
			// interface.
			global::CiblesOnVideo.Titre titre = new global::CiblesOnVideo.Titre(mRootTitres, intTitre, null, null, null, null, null, visible: true, editable: false, MainLogicBase.GetInterfaceLecteurVideo());
			mTitresList.Add(titre);
		}
	}
}
