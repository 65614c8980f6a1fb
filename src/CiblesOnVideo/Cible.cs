/*
 * Builds and runs one on-screen target from a cCible record. It creates a reader or editor prefab,
 * takes child references from its CibleBehavior, and wires the text field, the counter buttons and
 * pointer events so they update the record and call back to the owner. Dragging the widget spawns
 * flying copies through BuildFlyingCible. Each copy reports its drags with its index. The instance
 * count lives in mInteractionCible.mInstanceCount and is shown on the puce and counter labels.
 * Zones belong to the target when their color matches, ignoring alpha.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using MimeVex;
using static MimeVex.Interaction_Cibles;

namespace CiblesOnVideo {
	public class Cible {

		/// <summary>
		/// Prefab instance built by the constructor; the GameObject fields below are copied from
		/// its CibleBehavior.
		/// </summary>
		public GameObject cible;
		public GameObject puce;
		public GameObject counter;
		public GameObject inputField;
		public GameObject imageCible;
		public GameObject text;
		public GameObject right;
		/// <summary>
		/// Copy being dragged. A refused begin-drag sets it to null, which turns the following Drag
		/// and EndDrag into no-ops.
		/// </summary>
		public GameObject currentflyingCible;
		public GameObject mUiLifeSpace;

		/// <summary>
		/// Set by the Enter and Exit pointer events; Process needs it true before the scroll wheel
		/// can change the count.
		/// </summary>
		public bool curseurIsOverMe;

		public bool mZoneAffectationMode;

		/// <summary>
		/// Zone list received by reference from the owner, searched by color and made visible on
		/// Ctrl+middle click.
		/// </summary>
		private List<Zone> mZonesList;
		public System.Action<Cible> mCbDeletedFunction = null;

		public Action<Cible, bool> mOnChangeCounter;
		public Action<Cible> mOnEndEditText;
		public Action<Cible> mOnEditingText;

		public Action<Cible, int> mOnBeginDrag;
		public Action<Cible, int> mOnDrag;
		public Action<Cible, int> mOnEndDrag;

		/// <summary>
		/// Copies built so far; a copy's position here matches the index in its name and in its
		/// drag callbacks.
		/// </summary>
		public List<GameObject> flyingCibles = new List<GameObject>();

		public cCible mInteractionCible;

		public bool mUiLecteur;

		public Cible(GameObject parent, cCible ic, GameObject parentForFlyingCibles, GameObject uiLifeSpace, Color col, bool zoneAffectationMode, List<Zone> zoneList, bool uiLecteur, bool useFlyingCibleForZoneOption, System.Action<Cible> cbOnDelete, Action<Cible, int> cbOnBeginDrag, Action<Cible, int> cbOnDrag, Action<Cible, int> cbOnEndDrag, Action<Cible, bool> onChangeCounter, Action<Cible> onEndEditText, Action<Cible> onEditingText) {

			mUiLecteur = uiLecteur;

			mInteractionCible = ic;

			mCbDeletedFunction = cbOnDelete;
			mZonesList = zoneList;

			// A new target gets a fresh id; a loaded one keeps its own.
			if (string.IsNullOrEmpty(mInteractionCible.id)) mInteractionCible.id = Guid.NewGuid().ToString();

			mUiLifeSpace = uiLifeSpace;

			mZoneAffectationMode = zoneAffectationMode;

			// The reader variant shows its label in a Text, and the editor variant uses an
			// InputField; GetText and SetText branch on mUiLecteur the same way.
			cible = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/NewUI2017/ZoneOptions/" +(mUiLecteur?"CibleOnLecteur":"CibleOnEditor")));
			cible.name = "Cible_" + mInteractionCible.id;
			mOnChangeCounter = onChangeCounter;
            mOnEndEditText = onEndEditText;
			mOnEditingText = onEditingText;

			mOnBeginDrag = cbOnBeginDrag;
			mOnDrag = cbOnDrag;
			mOnEndDrag = cbOnEndDrag;

			// The prefab must carry a CibleBehavior, or these lookups fail.
			puce = cible.GetComponent<CibleBehavior>().puce;
			counter = cible.GetComponent<CibleBehavior>().counter;
			inputField = cible.GetComponent<CibleBehavior>().inputField;
			imageCible = cible.GetComponent<CibleBehavior>().imageCible;
			text = cible.GetComponent<CibleBehavior>().text;
			right = cible.GetComponent<CibleBehavior>().right;

			cible.transform.SetParent(parent.transform);
			cible.SetActive(true);
			UITools.ResetScale(cible, true);

			// The input field is optional. Each keystroke writes the label into the record before
			// mOnEditingText runs.
			if (inputField != null) {
				inputField.GetComponent<InputField>().onValueChanged.AddListener(delegate (string str) {
					mInteractionCible.label = str;

					if( mOnEditingText != null )
						mOnEditingText(this);
			});
			inputField.GetComponent<InputField>().onEndEdit.AddListener(delegate (string str) {
					if( mOnEndEditText != null )
						mOnEndEditText(this);
			});
            }

			// In the editor variant SetText assigns InputField.text, which in Unity can raise
			// onValueChanged, so the listener above may already run here.
			SetColor(col);
			SetText(mInteractionCible.label);

			var genericEventsController = cible.GetComponent<GenericEventsController>();
			// One callback handles every pointer event on the widget.
			genericEventsController.AddEventCallback(delegate (GenericEventsController.eEventType type, BaseEventData eventData) {
				switch (type) {
					case GenericEventsController.eEventType.BeginDrag:
						// In zone-affectation mode a single copy is built on the first drag and
						// reused on later drags; EndDrag hides it again.
						if (mZoneAffectationMode) {
							if (flyingCibles.Count == 0) {
								currentflyingCible = BuildFlyingCible(Color.white, parentForFlyingCibles, mUiLifeSpace, flyingCibles.Count, useFlyingCibleForZoneOption);
								flyingCibles.Add(currentflyingCible);
								currentflyingCible.GetComponent<FlyingItemUI>().SetColor(GetColor());
							}
						} else {
                            Debug.Log("mInstanceCount=" + mInteractionCible.mInstanceCount);
							// In normal mode each drag spends one instance. Example: with a count
							// of 3, the third drag builds copy 2, the puce shows 0 and the widget
							// dims to alpha 0.2; a fourth drag is refused.
							if (flyingCibles.Count >= mInteractionCible.mInstanceCount) {
								currentflyingCible = null;
								return;
							} else {
                                currentflyingCible = BuildFlyingCible(Color.white, parentForFlyingCibles, mUiLifeSpace, flyingCibles.Count, useFlyingCibleForZoneOption);
								flyingCibles.Add(currentflyingCible);
								// This shows the remaining instances without changing
								// mInstanceCount, so the label differs from GetPuceValue until
								// SetInstanceCount runs again.
								SetPuceValue(mInteractionCible.mInstanceCount - flyingCibles.Count);
								currentflyingCible.GetComponent<FlyingItemUI>().SetColor(GetColor());
								if (flyingCibles.Count == mInteractionCible.mInstanceCount) {
									Color c = GetColor();
									c.a = 0.2f;
									SetColor(c);
								}
							}
						}
						// Both branches reach this line; in zone mode currentflyingCible still
						// holds the copy from an earlier drag.
						currentflyingCible.SetActive(true);
						currentflyingCible.GetComponent<FlyingItemUI>().OnEvent(GenericEventsController.eEventType.BeginDrag, null);
						break;
					case GenericEventsController.eEventType.Drag:
						if (currentflyingCible == null) {
							return;
						}

						currentflyingCible.GetComponent<FlyingItemUI>().OnEvent(GenericEventsController.eEventType.Drag, null);
						break;
					case GenericEventsController.eEventType.EndDrag:
						if (currentflyingCible == null) {
							return;
						}

						currentflyingCible.GetComponent<FlyingItemUI>().OnEvent(GenericEventsController.eEventType.EndDrag, null);
						// In normal mode the dropped copy stays visible where it landed.
						if (mZoneAffectationMode) {
							currentflyingCible.SetActive(false);
						}
						break;
					case GenericEventsController.eEventType.Down:
						break;
					case GenericEventsController.eEventType.Up:
						// Ctrl+right-click only asks the owner to delete the target; nothing is
						// destroyed here. eventData is cast as a pointer event.
						if (Input.GetKey(KeyCode.LeftControl) && ((PointerEventData)eventData).button == PointerEventData.InputButton.Right) {
							if (mCbDeletedFunction != null)
								mCbDeletedFunction(this);
						}

						if (Input.GetKey(KeyCode.LeftControl) && ((PointerEventData)eventData).button == PointerEventData.InputButton.Middle) {
							foreach (var z in mZonesList) {
								z.SetVisible(true);
							}
						}
						break;
					case GenericEventsController.eEventType.Enter:
						curseurIsOverMe = true;
						break;
					case GenericEventsController.eEventType.Exit:
						curseurIsOverMe = false;
						break;
				}
			});

			// Mode 0 hides the puce, and the counter is shown in both cases.
			if (MainLogicBase.GetMode() != 0) {
				puce.SetActive(true);
				if (counter != null) {
					counter.SetActive(true);
				}
			} else {
				puce.SetActive(false);
				if (counter != null) {
					counter.SetActive(true);
				}
			}

			if (counter != null) {
				// Each counter button calls mOnChangeCounter with true before the change and false
				// after it, so the owner can act on both sides.
				counter.transform.Find("add").GetComponent<Button>().onClick.AddListener(() => {
					if (mOnChangeCounter != null)
						mOnChangeCounter(this, true);

					IncInstanceCount();

					if (mOnChangeCounter != null)
						mOnChangeCounter(this, false);
				});
				counter.transform.Find("sub").GetComponent<Button>().onClick.AddListener(() => {
					if (mOnChangeCounter != null)
						mOnChangeCounter(this, true);

					DecInstanceCount();

					if (mOnChangeCounter != null)
						mOnChangeCounter(this, false);
				});
			}

			// Writes back the loaded count so the puce and counter labels get their first value.
			SetInstanceCount(mInteractionCible.mInstanceCount);
		}

		/// <summary>
		/// Removes the button, text and pointer listeners and makes the field read-only. Flying
		/// copies keep their own drag callbacks.
		/// </summary>
		public void RemoveAllInteractivity () {
			if (counter != null) {
				counter.transform.Find("add").GetComponent<Button>().onClick.RemoveAllListeners();
				counter.transform.Find("sub").GetComponent<Button>().onClick.RemoveAllListeners();
			}
			if (inputField != null) {
				inputField.GetComponent<InputField>().readOnly = true;
				inputField.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
				inputField.GetComponent<InputField>().onEndEdit.RemoveAllListeners();
			}
			cible.GetComponent<GenericEventsController>().RemoveAllEventCallback();

		}

		/// <summary>
		/// Unlike the two methods below, this one has no range check; index must be below
		/// flyingCibles.Count.
		/// </summary>
		public Vector2 GetFlyingCibleDroppedHomPosition(int index) {
			return flyingCibles[index].GetComponent<FlyingItemUI>().mDropedHomPosition;
		}

		public bool GetFlyingCibleHasBeenDropped(int index) {
			// An index past the end gives false; a negative index is not caught here.
			if (index > flyingCibles.Count - 1) {
				return false;
			}
			return flyingCibles[index].GetComponent<FlyingItemUI>().mHaveBeenDroped;
		}

		public void ShowFlyingCibleText(int index, bool show) {
			if (index > flyingCibles.Count - 1) {
				return;
			}
			flyingCibles[index].GetComponent<FlyingItemUI>().ShowTextZone(show);
		}
		public void ShowAllFlyingCibleText(bool show) {
			for (int i = 0; i < flyingCibles.Count; i++) {
				ShowFlyingCibleText(i, show);
			}
		}

		/// <summary>
		/// index is captured in the three closures, so the drag callbacks report which copy moved.
		/// A null parent puts the copy under the widget itself.
		/// </summary>
		public GameObject BuildFlyingCible (Color col, GameObject parent, GameObject uiLifeSpace, int index, bool useFlyingCibleForZoneOption) {
            var flyingCible = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/FlyingCible"));
			flyingCible.name = "FlyingCible_" + index;
			var fcScript = flyingCible.GetComponent<FlyingItemUI>();
			fcScript.SetColor(col);
			fcScript.SetParent(parent != null ? parent : cible);
			fcScript.SetUILifeSpace(uiLifeSpace);
			fcScript.ShowBackground(false);
			fcScript.SetTextBackgroundColor(new Color32(27, 142, 227, 176));
			fcScript.SetCallbacks(delegate () {
				if (mOnBeginDrag != null)
					mOnBeginDrag(this, index);
			}, delegate () {
				if (mOnDrag != null)
					mOnDrag(this, index);
			}, delegate () {
				if (mOnEndDrag != null)
					mOnEndDrag(this, index);
			});
			// The reader copies the label onto the copy but keeps the copy's text hidden.
			if (mUiLecteur) {
				fcScript.SetText(text.GetComponent<Text>().text);
				fcScript.ShowTextZone(false);
			}
			UITools.ResetScale(flyingCible, true);
			// For zone options the copy is 60 by 60 with its text hidden.
			if (useFlyingCibleForZoneOption) {
				UITools.SetSize(flyingCible, 60, 60);
				fcScript.ShowTextZone(false);
			}
			return flyingCible;
		}

		/// <summary>
		/// Called by the owner each frame. Only in zone mode with the cursor over the widget,
		/// scrolling up adds 1 and down subtracts 1, clamped to 1..9; 9 plus a scroll up stays 9.
		/// </summary>
		public void Process() {

			if (mZoneAffectationMode && curseurIsOverMe) {
				if (Input.mouseScrollDelta.y != 0) {
					var newVal = GetPuceValue() + (Input.mouseScrollDelta.y > 0 ? 1 : -1);
					SetInstanceCount(Mathf.Clamp(newVal, 1, 9));
				}
			}

		}

		/// <summary>
		/// The count is clamped to 1..9: 9 stays 9.
		/// </summary>
		public void IncInstanceCount() {
			SetInstanceCount(Mathf.Clamp(mInteractionCible.mInstanceCount + 1, 1, 9));
		}
		public void DecInstanceCount() {
			// Decrementing from 1 asks the owner to delete the target instead of going to 0.
			if (mInteractionCible.mInstanceCount == 1) {
				if (mCbDeletedFunction != null)
					mCbDeletedFunction(this);
			} else {
				SetInstanceCount(Mathf.Clamp(mInteractionCible.mInstanceCount - 1, 1, 9));
			}
		}

		/// <summary>
		/// Shows the total count, which replaces any remaining-instances value shown after a drag.
		/// </summary>
		public void SetInstanceCount(int val) {
			mInteractionCible.mInstanceCount = val;
			SetPuceValue(mInteractionCible.mInstanceCount);
		}

		public void SetPuceValue(int val) {
			puce.transform.Find("Text").GetComponent<Text>().text = string.Empty + val;
			if (counter != null) {
				counter.transform.Find("base/Text").GetComponent<Text>().text = string.Empty + val;
			}
		}
		/// <summary>
		/// Returns the stored count, not the label text.
		/// </summary>
		public int GetPuceValue() {
			return mInteractionCible.mInstanceCount;
		}

		public string GetId() {
			return mInteractionCible.id;
		}

		public Color GetColor() {
			return imageCible.GetComponent<Image>().color;
		}
		public void SetColor(Color c) {
			imageCible.GetComponent<Image>().color = c;
		}

		public GameObject GetTextObject() {
			return inputField.gameObject;
		}
		public string GetText() {
			return mUiLecteur ? text.GetComponent<Text>().text : inputField.GetComponent<InputField>().text;
		}

		public void SetText(string str) {
			mInteractionCible.label = str;
			if (mUiLecteur) {
				text.GetComponent<Text>().text = str;
			} else {
				inputField.GetComponent<InputField>().text = str;
			}
		}

		public List<Zone> GetListOfZones() {
			return GetListOfZonesByColor(GetColor());
		}

		public List<int> GetListOfZonesIndex() {
			return GetListOfZonesIndexByColor(GetColor());
		}

		/// <summary>
		/// Both alphas are forced to 1, so a widget dimmed to 0.2 still matches its zones; other
		/// channels must be exactly equal.
		/// </summary>
		public List<Zone> GetListOfZonesByColor(Color c) {
			List<Zone> result = new List<Zone>();

			c.a = 1;

			foreach (var z in mZonesList) {
				var o = z.GetColor();
				o.a = 1;
				if (o == c) {
					result.Add(z);
				}
			}

			return (result);
		}

		/// <summary>
		/// Uses the same color match as above but returns positions in mZonesList.
		/// </summary>
		public List<int> GetListOfZonesIndexByColor(Color c) {
			List<int> result = new List<int>();

			c.a = 1;

			int index = 0;
			foreach (var z in mZonesList) {
				var o = z.GetColor();
				o.a = 1;
				if (o == c) {
					result.Add(index);
				}
				index++;
			}

			return (result);
		}

		/// <summary>
		/// Clearing the list makes later GetFlyingCibleHasBeenDropped calls return false.
		/// </summary>
		public void Destroy() {
			GameObject.Destroy(cible);
			foreach (var o in flyingCibles) {
				GameObject.Destroy(o);
			}
			flyingCibles.Clear();
		}

		/// <summary>
		/// Slides the right panel's x from -600 to 0 with SmoothOut easing; the immediate path and
		/// the end callback set x to 0.
		/// </summary>
		public void AnimOpenTexte(bool immediatly = false) {
			if (right == null)
				return;

			if (immediatly) {
				UITools.SetPosition(right, Mathf.Lerp(0, 0, 1), 0);
				return;
			}

			// A new Guid in the effect name keeps each call's effect name distinct.
			EffectBase ea = EffectsPro.QuickStartEffect("AnimOpenTexte_" + Guid.NewGuid().ToString(), 0, 1, EffectBase.eAmortissement.SmoothOut,
				0f,
				1f,
				null,
				delegate (UnityEngine.Object obj, float progress) {
					UITools.SetPosition(right, Mathf.Lerp(-600, 0, progress), 0);
				},
				delegate (UnityEngine.Object obj) {
					UITools.SetPosition(right, Mathf.Lerp(0, 0, 1), 0);
				});

		}

		/// <summary>
		/// Mirrors the opening: x goes from 0 to -600, and the immediate path and the end callback
		/// set -600.
		/// </summary>
		public void AnimCloseTexte(bool immediatly = false) {

			if (right == null)
				return;

			if (immediatly) {
				UITools.SetPosition(right, Mathf.Lerp(0, -600, 1), 0);
				return;
			}

			EffectBase ea = EffectsPro.QuickStartEffect("AnimOpenTexte_" + Guid.NewGuid().ToString(), 0, 1, EffectBase.eAmortissement.SmoothOut,
				0f,
				1f,
				null,
				delegate (UnityEngine.Object obj, float progress) {
					UITools.SetPosition(right, Mathf.Lerp(0, -600, progress), 0);
				},
				delegate (UnityEngine.Object obj) {
					UITools.SetPosition(right, Mathf.Lerp(0, -600, 1), 0);
				});
		}

	}
}
