/*
 * Makes a UI element movable and resizable with the mouse by adding a child frame stretched over
 * it, drawn as a dashed border, with a 20x20 handle centred on each corner. Dragging the frame
 * moves the element, left-dragging a handle resizes it around its pivot, and right-dragging a
 * handle moves it. After each change, position and size are cached in the parent's homogeneous
 * coordinates through UITools. Events report each live change, and at drag end they report the
 * value captured when the drag began. Init must run before any of this exists, and the element
 * needs a parent because every conversion goes through transform.parent.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class UIResizable : MonoBehaviour {
	/// <summary>
	/// Concrete subclasses of the generic UnityEvent; the Vector2 start values passed to Invoke
	/// convert implicitly to Vector3 with z = 0.
	/// </summary>
	public class EndPositionChange : UnityEvent<Vector3> { }
	public class EndSizeChange : UnityEvent<Vector3> { }

	private GameObject mCadre = null;
	private GameObject mHandUpLeft = null;
	private GameObject mHandDownLeft = null;
	private GameObject mHandUpRight = null;
	private GameObject mHandDownRight = null;
	/// <summary>
	/// Drag state written at BeginDrag and read during Drag and EndDrag; frame and handles share
	/// it, so only one drag at a time is expected.
	/// </summary>
	private Vector2 mMousePosAtDragStart = Vector2.zero;
	private Vector2 mObjPosAtDragStart = Vector2.zero;
	private Vector2 mObjSizeAtDragStart = Vector2.zero;
	private Vector2 mPosHomAtStart = Vector2.zero;
	private Vector2 mSizeHomAtStart = Vector2.zero;

	public UnityEvent OnPositionChange = new UnityEvent();
	public EndPositionChange OnEndPositionChange = new EndPositionChange();
	public UnityEvent OnSizeChange = new UnityEvent();
	public EndSizeChange OnEndSizeChange = new EndSizeChange();
	public UnityEvent OnClic = new UnityEvent();

	public Texture2D textureCadre = null;
	/// <summary>
	/// Shared by all instances, so the dashed texture and sprite are built once, on the first Init.
	/// </summary>
	private static Texture2D mTexCadre = null;
	private static Sprite mSpriteCadre = null;

	private Vector2 mSizeHom = Vector2.zero;
	private Vector2 mPosHom = Vector2.zero;
	/// <summary>
	/// Width/height used when Shift is held during a resize; e.g. a 200x100 sprite texture gives 2.
	/// </summary>
	private float mOriginalRatio = 1f;

	// Use this for initialization
	void Start () {
		// Init can also be called directly, so Start only runs it if the frame does not exist yet.
		if( mCadre == null ) {
			Init();
		}
	}

	/// <summary>
	/// IMGUI debug dump; GUILayout calls are only valid inside OnGUI, and each nesting level adds
	/// three spaces of indent.
	/// </summary>
	public void DoGUI(string prevTab, bool onlyImportant) {
		string tab = prevTab + "   ";
		GUILayout.Label(tab+"UI RESIZABLE");
		GUILayout.Label(tab+"GetSizeHom: "+GetSizeHom());
		GUILayout.Label(tab+"GetPositionHom: "+GetPositionHom());
		GUILayout.Label(tab+"GetScreenRectHom: "+GetScreenRectHom());
		GUILayout.Label(tab+"GetDownLeftPositionHom: "+GetDownLeftPositionHom());
		if( onlyImportant == false ) {
			
		}
		GUI.color = Color.white;
	}

	public Rect GetScreenRectHom() {
		Vector2 downLeft = GetDownLeftPositionHom(); 
		Rect rect = new Rect(downLeft, mSizeHom);
		return rect;
	}

	/// <summary>
	/// Trace: mPosHom (0, 0) and mSizeHom (0.4, 0.2) give (-0.2, -0.1) + (0.5, 0.5) = (0.3, 0.4).
	/// </summary>
	public Vector2 GetDownLeftPositionHom() {
		Vector2 pos = mPosHom - new Vector2(mSizeHom.x/2f,mSizeHom.y/2f);
		pos += new Vector2(0.5f, 0.5f);
		return pos;
	}

	public event EventHandler onRightClic;

	public void  Init() {
		// Guard against building a second frame and second handles.
		if( mCadre != null ) {
			return;
		}
		// ------------------- CREATION CADRE ---------------
		mCadre = new GameObject("Cadre");
		RectTransform rTransformCadre = mCadre.AddComponent<RectTransform>();
		mCadre.transform.SetParent(this.transform);
		UITools.ResetScale(mCadre, true);
		// Stretch anchors with zero offsets make the frame cover the element exactly and follow
		// its size.
		UITools.SetAnchorPreset(mCadre, eAnchorPresets.StretchStretch, true);
		rTransformCadre.offsetMin = Vector2.zero;
		rTransformCadre.offsetMax = Vector2.zero;

		mCadre.AddComponent<Image>();
		GenericEventsController genEvCtrl = mCadre.AddComponent<GenericEventsController>();
		// Events on the frame itself (not the handles) move the whole element.
		genEvCtrl.AddEventCallback(OnEventsCallback_Plane);

		// ------------------- CREATION HAND UP LEFT ---------------
		mHandUpLeft = new GameObject("HandUpLeft");
		RectTransform rTransformHand = mHandUpLeft.AddComponent<RectTransform>();
		mHandUpLeft.transform.SetParent(mCadre.transform);
		UITools.ResetScale(mHandUpLeft, true);
		// Corner anchor, zero position and centred pivot place the handle's centre on that corner
		// of the frame.
		UITools.SetAnchorPreset(mHandUpLeft, eAnchorPresets.TopLeft, true);
		UITools.SetPosition(mHandUpLeft, 0f, 0f);
		UITools.SetSize(mHandUpLeft, 20, 20);
		UITools.SetPivotPosition(mHandUpLeft, eAnchorPivotPosition.MiddleCenter);

		Image imgHand = mHandUpLeft.AddComponent<Image>();
		imgHand.color = Color.blue;

		// ------------------- CREATION HAND DOWN LEFT ---------------
		mHandDownLeft = new GameObject("HandDownLeft");
		rTransformHand = mHandDownLeft.AddComponent<RectTransform>();
		mHandDownLeft.transform.SetParent(mCadre.transform);
		UITools.ResetScale(mHandDownLeft, true);
		UITools.SetAnchorPreset(mHandDownLeft, eAnchorPresets.BottomLeft, true);
		UITools.SetPosition(mHandDownLeft, 0f, 0f);
		UITools.SetSize(mHandDownLeft, 20, 20);
		UITools.SetPivotPosition(mHandDownLeft, eAnchorPivotPosition.MiddleCenter);

		imgHand = mHandDownLeft.AddComponent<Image>();
		imgHand.color = Color.blue;

		// ------------------- CREATION HAND UP RIGHT ---------------
		mHandUpRight = new GameObject("HandUpRight");
		rTransformHand = mHandUpRight.AddComponent<RectTransform>();
		mHandUpRight.transform.SetParent(mCadre.transform);
		UITools.ResetScale(mHandUpRight, true);
		UITools.SetAnchorPreset(mHandUpRight, eAnchorPresets.TopRight, true);
		UITools.SetPosition(mHandUpRight, 0f, 0f);
		UITools.SetSize(mHandUpRight, 20, 20);
		UITools.SetPivotPosition(mHandUpRight, eAnchorPivotPosition.MiddleCenter);

		imgHand = mHandUpRight.AddComponent<Image>();
		imgHand.color = Color.blue;

		// ------------------- CREATION HAND DOWN RIGHT ---------------
		mHandDownRight = new GameObject("HandDownRight");
		rTransformHand = mHandDownRight.AddComponent<RectTransform>();
		mHandDownRight.transform.SetParent(mCadre.transform);
		UITools.ResetScale(mHandDownRight, true);
		UITools.SetAnchorPreset(mHandDownRight, eAnchorPresets.BottomRight, true);
		UITools.SetPosition(mHandDownRight, 0f, 0f);
		UITools.SetSize(mHandDownRight, 20, 20);
		UITools.SetPivotPosition(mHandDownRight, eAnchorPivotPosition.MiddleCenter);

		imgHand = mHandDownRight.AddComponent<Image>();
		imgHand.color = Color.blue;

		// ------------------ GENERIC EVENTS HANDLERS ---------------
		mHandUpLeft.AddComponent<GenericEventsController>().AddEventCallback(
		(eType, eventData)=>{ OnEventsCallback_Hand(mHandUpLeft, eType, eventData); });
		mHandDownLeft.AddComponent<GenericEventsController>().AddEventCallback(
		(eType, eventData)=>{ OnEventsCallback_Hand(mHandDownLeft, eType, eventData); });
		mHandUpRight.AddComponent<GenericEventsController>().AddEventCallback(
		(eType, eventData)=>{ OnEventsCallback_Hand(mHandUpRight, eType, eventData); });
		mHandDownRight.AddComponent<GenericEventsController>().AddEventCallback(
		(eType, eventData)=>{ OnEventsCallback_Hand(mHandDownRight, eType, eventData); });


		if( mTexCadre == null ) {
			mTexCadre = BuildTextureCadre();
			// A 3-pixel border on every side, with Tiled type and fillCenter off, draws only the
			// dashed border and leaves the element visible.
			mSpriteCadre = Sprite.Create( mTexCadre, new Rect(0, 0, mTexCadre.width, mTexCadre.height), new Vector2(0.5f, 0.5f), 100.0f, 1, SpriteMeshType.FullRect, new Vector4(3,3,3,3));
		}
		imgHand = mCadre.GetComponent<Image>();
		imgHand.sprite = mSpriteCadre;
		imgHand.type = Image.Type.Tiled;
		imgHand.fillCenter = false;

		// With a sprite, the aspect ratio for Shift-resize comes from its texture; without one,
		// the fallback is 1 and later resizes update it.
		if( GetComponent<Image>().sprite != null ) {
			Texture2D tex = GetComponent<Image>().sprite.texture;
			Vector2 texSize = new Vector2(tex.width, tex.height);
			mOriginalRatio = texSize.x/texSize.y;
		} else {
			mOriginalRatio = 1f;
		}

		// Caches the starting size and position so the getters are valid before any drag.
		ComputeSizeHom();
		ComputePositionHom();
		textureCadre = mTexCadre;
	}

	// Update is called once per frame
	void Update () {
	}

	Texture2D BuildTextureCadre() {
		// Pixels start white; the two loops below paint black dashes into the outer bands.
		Texture2D texture = new Texture2D(100, 100);
		Color[] cols = texture.GetPixels();
		for( int i = 0;i < cols.Length;i++ ) {
			cols[i] = new Color(1, 1, 1, 1);
		}

		int indice = 0;
		// indice walks row by row, matching the layout GetPixels returns, so it equals j*width +
		// i.
		for( int j = 0;j < texture.height;j++ ) {
			for( int i = 0;i < texture.width;i++ ) {
				bool color = false;
				// Left band is columns 0-9 and right band is columns 91-99; a pixel there is black
				// when floor(j/10) is even, so j 0-9 is black and 10-19 is white.
				if( i < 10 || i > texture.width - 10 ) {
					int yy = Mathf.FloorToInt((float) j / 10f);
					if( yy % 2 == 0 ) {
						color = true;
					}
				}
				// Same rule for the bottom and top rows, using the column block, so horizontal
				// edges get 10-pixel dashes too.
				if( j < 10 || j > texture.height - 10 ) {
					int xx = Mathf.FloorToInt((float) i / 10f);
					if( xx % 2 == 0 ) {
						color = true;
					}
				}
				if( color ) {
					cols[indice] = new Color(0, 0, 0, 1);
				}
				indice++;
			}
		}
		texture.SetPixels(cols);
		texture.Apply();
		return texture;
	}

	// ----------------------------- POSITION HOM ------------------------------ //

	public Vector2 GetPositionHom() {
		return mPosHom;
	}

	/// <summary>
	/// Reads the UI position and stores it in the parent's homogeneous space.
	/// </summary>
	public void ComputePositionHom() {
		Vector2 posUI = UITools.GetPosition(this.gameObject);
		
		Vector2 res = UITools.Ui_to_HomogeneCoord(this.gameObject.transform.parent.gameObject, posUI);
		mPosHom = res;
	}

	public void SetPositionHom(Vector2 pHom) {
		// Converts back to UI units, then recomputes so mPosHom holds what was actually applied.
		Vector2 posUI = UITools.HomogeneCoord_to_ui(this.gameObject.transform.parent.gameObject, pHom);
		UITools.SetPosition(this.gameObject, posUI);
		ComputePositionHom();
	}


	// ----------------------------- SIZE HOM ------------------------------ //

	public Vector2 GetSizeHom() {
		return mSizeHom;
	}

	public void ComputeSizeHom() {
		Vector2 sizeUI = UITools.GetSize(this.gameObject);
		Vector2 res = UITools.Ui_to_HomogeneCoord(this.gameObject.transform.parent.gameObject, sizeUI);
		mSizeHom = res;
	}

	public void SetSizeHom(Vector2 pHom) {
		Vector2 sizeUI = UITools.HomogeneCoord_to_ui(this.gameObject.transform.parent.gameObject, pHom);
		UITools.SetSize(this.gameObject, sizeUI);
		ComputeSizeHom();
	}

	// ----------------------------- MANAGE BORDERS TO SHOW ------------------------------ //

	public void ShowBorders(bool show) {
		// If Init has not run on this instance, an existing child named "Cadre" is reused;
		// otherwise the call only warns and changes nothing.
		if( mCadre == null ) {
			Transform childCadre = this.transform.Find("Cadre");
			if( childCadre != null ) {
				mCadre = childCadre.gameObject;
			} else {
				Debug.LogWarning("Attention ShowBorders ne trouve pas le Cadre..(pas encore crée) ?");
				return;
			}
		}
		mCadre.SetActive(show);
	}

	// ----------------------------- GENERIC EVENTS CALLBACK ------------------------------ //

	// sue le cadre : Tout bouger
	private void OnEventsCallback_Plane(GenericEventsController.eEventType type, BaseEventData eventData) {
		switch( type ) {
			case GenericEventsController.eEventType.BeginDrag:
				// The mouse is converted into the parent's UI space, the same space as
				// GetPosition, so the two can be combined below.
				mMousePosAtDragStart = UITools.ScreenPosition_to_UiInRectangle(this.gameObject.transform.parent.gameObject, Input.mousePosition);
				mObjPosAtDragStart = UITools.GetPosition(this.gameObject);
				mObjSizeAtDragStart = UITools.GetSizeRect(this.gameObject);
				ComputePositionHom();
				mPosHomAtStart = mPosHom;
				break;
			case GenericEventsController.eEventType.Down:
				// The cast assumes a pointer event; the right button raises the plain C# event and
				// any other button raises OnClic.
				if( ((PointerEventData)eventData).button == PointerEventData.InputButton.Right) {
					if( onRightClic != null ) {
						onRightClic(this, EventArgs.Empty);
					}
				} else {
					if( OnClic != null ) {
						OnClic.Invoke();
					}
				}
				break;
			case GenericEventsController.eEventType.Up:
				break;
			case GenericEventsController.eEventType.Drag:
				Vector2 mousePos = UITools.ScreenPosition_to_UiInRectangle(this.gameObject.transform.parent.gameObject, Input.mousePosition);
				// The offset is measured from the drag start, not the previous frame, so the
				// position is always start + total offset and does not drift.
				Vector2 delta = mousePos - mMousePosAtDragStart;

				// While the constraint key is held, only the larger axis is kept; e.g. delta (12,
				// -4) becomes (12, 0).
				if( Input.GetKey(MimeVex.Settings.EditeurKeyCodeForDragAxisContrainst) ) {
					if( Mathf.Abs(delta.x) > Mathf.Abs(delta.y) ){
						delta.y = 0;
					} else {
						delta.x = 0;
					}
				}

				UITools.SetPosition(this.gameObject, mObjPosAtDragStart + delta);
				ComputePositionHom();
				if( OnPositionChange != null ) {
					OnPositionChange.Invoke();
				}
				break;
			case GenericEventsController.eEventType.EndDrag:
				if( OnEndPositionChange != null ) {
					// Passes the position from BeginDrag, not the final one, which is available
					// from GetPositionHom.
					OnEndPositionChange.Invoke(mPosHomAtStart);
				}
				break;
			case GenericEventsController.eEventType.Enter:
				break;
			case GenericEventsController.eEventType.Exit:
				break;
		}
	}

	// sur les mains: redimensionenr
	private void OnEventsCallback_Hand(GameObject obj, GenericEventsController.eEventType type, BaseEventData eventData) {
		switch( type ) {
			case GenericEventsController.eEventType.BeginDrag:
				// Both buttons capture position, size and their homogeneous copies, because the
				// button decides later whether this is a move or a resize.
				mMousePosAtDragStart = UITools.ScreenPosition_to_UiInRectangle(this.gameObject.transform.parent.gameObject, Input.mousePosition);
				mObjPosAtDragStart = UITools.GetPosition(this.gameObject);
				mObjSizeAtDragStart = UITools.GetSizeRect(this.gameObject);
				ComputePositionHom();
				ComputeSizeHom();
				mPosHomAtStart = mPosHom;
				mSizeHomAtStart = mSizeHom;
				break;
			case GenericEventsController.eEventType.Drag:
				Vector2 mousePos = UITools.ScreenPosition_to_UiInRectangle(this.gameObject.transform.parent.gameObject, Input.mousePosition);
				Vector2 delta = mousePos - mMousePosAtDragStart;

				// A right-drag on a handle moves the element the same way a frame drag does.
				if( ((PointerEventData)eventData).button == PointerEventData.InputButton.Right) {
					UITools.SetPosition(this.gameObject, mObjPosAtDragStart + delta);
					ComputePositionHom();
					ComputeSizeHom();
					if( OnPositionChange != null ) {
						OnPositionChange.Invoke();
					}
				}
				if( ((PointerEventData)eventData).button == PointerEventData.InputButton.Left) {
					RectTransform rT = this.GetComponent<RectTransform>();
					Vector2 pivot = rT.pivot;
					// A pivot on the dragged corner cannot resize from it, so the handler returns.
					// A pivot on the same edge blocks that axis. Moving left or down away from the
					// element must grow it, so x is flipped on left handles and y on bottom
					// handles.
					if( obj == mHandUpLeft ) {
						if( pivot.x == 0f && pivot.y == 1f ) { return; }
						if( pivot.y == 1f ) { delta.y = 0; }
						if( pivot.x == 0f ) { delta.x = 0; }
						delta.x *= -1;
					}
					if( obj == mHandDownLeft ) {
						if( pivot.x == 0f && pivot.y == 0f ) { return; }
						if( pivot.y == 0f ) { delta.y = 0; }
						if( pivot.x == 0f ) { delta.x = 0; }
						delta.x *= -1;
						delta.y *= -1;
					}
					if( obj == mHandUpRight ) {
						if( pivot.x == 1f && pivot.y == 1f ) { return; }
						if( pivot.y == 1f ) { delta.y = 0; }
						if( pivot.x == 1f ) { delta.x = 0; }
					}
					if( obj == mHandDownRight ) {
						if( pivot.x == 1f && pivot.y == 0f ) { return; }
						if( pivot.y == 0f ) { delta.y = 0; }
						if( pivot.x == 1f ) { delta.x = 0; }
						delta.y *= -1;
					}
					// With a centred pivot both sides move, so the size change is double the mouse
					// offset. Trace: pivot (0.5, 0.5), bottom-right handle dragged by (15, -5)
					// gives (15, 5), then (30, 10), so 100x50 becomes 130x60. Only exact 0, 0.5
					// and 1 pivots are handled here.
					if( pivot.x == 0.5f ) { delta.x *= 2f; }
					if( pivot.y == 0.5f ) { delta.y *= 2f; }

					Vector2 newSize = mObjSizeAtDragStart + delta;
					// Width and height are clamped to at least 10 before the aspect lock is
					// applied.
					if( newSize.x < 10f ) { newSize.x = 10f; }
					if( newSize.y < 10f ) { newSize.y = 10f; }
					if(Input.GetKey(KeyCode.LeftShift)) {
						// Shift keeps the aspect ratio by deriving height from width; e.g. width
						// 130 with ratio 2 gives height 65.
						newSize.y = newSize.x/mOriginalRatio;
					}

					UITools.SetSizeRect(this.gameObject, newSize);

					ComputePositionHom();
					ComputeSizeHom();
					if( OnSizeChange != null ) {
						OnSizeChange.Invoke();
					}
					// Without a sprite, the ratio follows the latest free resize, so a later
					// Shift-drag keeps the current shape.
					if( GetComponent<Image>().sprite == null ) {
						mOriginalRatio = newSize.x/newSize.y;
					}
				}
				break;
			case GenericEventsController.eEventType.EndDrag:
				// End events depend on the button, matching the move or resize done during Drag,
				// and pass the values captured at BeginDrag.
				if( ((PointerEventData)eventData).button == PointerEventData.InputButton.Right) {
					if( OnEndPositionChange != null ) {
						OnEndPositionChange.Invoke(mPosHomAtStart);
					}
				}
				if( ((PointerEventData)eventData).button == PointerEventData.InputButton.Left) {
					if( OnEndSizeChange != null ) {
						OnEndSizeChange.Invoke(mSizeHomAtStart);
					}
				}
				break;
		}
	}
}
