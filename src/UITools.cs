using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Placing UI objects. "UiInRectangle" coordinates are canvas units measured from the rectangle's
/// bottom-left corner; homogeneous coordinates are the same divided by the rectangle's size, so
/// 0..1 spans the rectangle.
/// </summary>
public static class UITools
{
	static RectTransform RT(GameObject go)
	{
		return go.GetComponent<RectTransform>();
	}

	// ----------------------------- POSITION, SIZE, SCALE ------------------------------ //

	public static void SetPosition(this GameObject go, float x, float y)
	{
		RT(go).anchoredPosition = new Vector2(x, y);
	}

	public static void SetPosition(GameObject go, Vector2 pos)
	{
		RT(go).anchoredPosition = pos;
	}

	/// <summary>Measured from the given corner: from a top corner y goes down, from a right corner x goes left.</summary>
	public static void SetPosition(GameObject go, Vector2 pos, eScreenOrigin origin)
	{
		bool top = origin == eScreenOrigin.TopLeft || origin == eScreenOrigin.TopRight;
		bool right = origin == eScreenOrigin.TopRight || origin == eScreenOrigin.DownRight;
		RT(go).anchoredPosition = new Vector2(right ? -pos.x : pos.x, top ? -pos.y : pos.y);
	}

	public static Vector2 GetPosition(GameObject go)
	{
		return RT(go).anchoredPosition;
	}

	public static void SetSize(this GameObject go, float w, float h)
	{
		RT(go).sizeDelta = new Vector2(w, h);
	}

	public static void SetSize(GameObject go, Vector2 size)
	{
		RT(go).sizeDelta = size;
	}

	public static Vector2 GetSize(GameObject go)
	{
		return RT(go).sizeDelta;
	}

	public static Vector2 GetSizeRect(GameObject go)
	{
		return RT(go).rect.size;
	}

	/// <summary>Gives the rect this actual size, whatever its anchors.</summary>
	public static void SetSizeRect(GameObject go, Vector2 size)
	{
		RectTransform rt = RT(go);
		rt.sizeDelta += size - rt.rect.size;
	}

	public static void SetScale(GameObject go, float f)
	{
		go.transform.localScale = new Vector3(f, f, f);
	}

	/// <summary>
	/// Unit scale after a SetParent; with resetPosZ the local z, which a SetParent that keeps the
	/// world position can leave off the canvas plane, goes back to 0 too.
	/// </summary>
	public static void ResetScale(GameObject go, bool resetPosZ = false)
	{
		go.transform.localScale = Vector3.one;
		if (resetPosZ)
		{
			Vector3 p = go.transform.localPosition;
			go.transform.localPosition = new Vector3(p.x, p.y, 0);
		}
	}

	public static void UITools_ResetScale(this GameObject go, bool resetPosZ = false)
	{
		ResetScale(go, resetPosZ);
	}

	public static void ResetRectTransform(this GameObject go)
	{
		RectTransform rt = RT(go);
		rt.localScale = Vector3.one;
		rt.localRotation = Quaternion.identity;
		rt.anchoredPosition = Vector2.zero;
		rt.offsetMin = Vector2.zero;
		rt.offsetMax = Vector2.zero;
		rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y, 0);
	}

	// ----------------------------- ANCHORS AND PIVOT ------------------------------ //

	/// <summary>anchorMin and anchorMax of a preset; the stretch axes span 0..1.</summary>
	static void PresetAnchors(eAnchorPresets p, out Vector2 min, out Vector2 max)
	{
		string n = p.ToString();
		string row = n.StartsWith("Top") ? "Top" : n.StartsWith("Middle") ? "Middle" : n.StartsWith("Bottom") ? "Bottom" : "Stretch";
		string col = n.Substring(row.Length);
		float y0 = row == "Top" ? 1 : row == "Middle" ? 0.5f : 0, y1 = row == "Stretch" ? 1 : y0;
		float x0 = col == "Right" ? 1 : col == "Center" ? 0.5f : 0, x1 = col == "Stretch" ? 1 : x0;
		min = new Vector2(x0, y0);
		max = new Vector2(x1, y1);
	}

	/// <summary>With keepPosition, the rect stays where it is on screen.</summary>
	public static void SetAnchorPreset(this GameObject go, eAnchorPresets preset, bool keepPosition = false)
	{
		RectTransform rt = RT(go);
		Vector3 pos = rt.localPosition;
		Vector2 size = rt.rect.size;
		Vector2 min, max;
		PresetAnchors(preset, out min, out max);
		rt.anchorMin = min;
		rt.anchorMax = max;
		if (keepPosition)
		{
			rt.sizeDelta += size - rt.rect.size;
			rt.localPosition = pos;
		}
	}

	/// <summary>With keepPosition, the rect stays where it is on screen.</summary>
	public static void SetPivotPosition(GameObject go, eAnchorPivotPosition p, bool keepPosition = false)
	{
		RectTransform rt = RT(go);
		string n = p.ToString();
		Vector2 pivot = new Vector2(n.EndsWith("Left") ? 0 : n.EndsWith("Right") ? 1 : 0.5f, n.StartsWith("Top") ? 1 : n.StartsWith("Bottom") ? 0 : 0.5f);
		Vector2 shift = Vector2.Scale(pivot - rt.pivot, rt.rect.size);
		Vector3 pos = rt.localPosition;
		rt.pivot = pivot;
		if (keepPosition)
			rt.localPosition = pos + new Vector3(shift.x * rt.localScale.x, shift.y * rt.localScale.y, 0);
	}

	public static void SetOffset(GameObject go, float minX, float minY, float maxX, float maxY)
	{
		RectTransform rt = RT(go);
		rt.offsetMin = new Vector2(minX, minY);
		rt.offsetMax = new Vector2(maxX, maxY);
	}

	// ----------------------------- CONVERSIONS ------------------------------ //

	/// <summary>Homogeneous values to canvas units of the parent's rect; with clamp they are kept in 0..1 first.</summary>
	public static Vector2 HomogeneCoord_to_ui(GameObject parent, Vector2 hom, bool clamp = true)
	{
		if (clamp)
			hom = new Vector2(Mathf.Clamp01(hom.x), Mathf.Clamp01(hom.y));
		return Vector2.Scale(hom, GetSizeRect(parent));
	}

	public static Vector2 Ui_to_HomogeneCoord(GameObject parent, Vector2 ui)
	{
		Vector2 size = GetSizeRect(parent);
		return new Vector2(size.x == 0 ? 0 : ui.x / size.x, size.y == 0 ? 0 : ui.y / size.y);
	}

	public static Vector2 ScreenPosition_to_UiInRectangle(GameObject go, Vector2 screenPos)
	{
		RectTransform rt = RT(go);
		Vector2 local;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, screenPos, null, out local);
		return local - rt.rect.min;
	}

	public static Vector2 ScreenPosition_to_HomogeneCoordInRectangle(GameObject go, Vector2 screenPos)
	{
		return Ui_to_HomogeneCoord(go, ScreenPosition_to_UiInRectangle(go, screenPos));
	}

	public static bool ScreenPointIsInRect(GameObject go, Vector2 screenPos)
	{
		Vector2 h = ScreenPosition_to_HomogeneCoordInRectangle(go, screenPos);
		return h.x >= 0 && h.x <= 1 && h.y >= 0 && h.y <= 1;
	}

	/// <summary>A point given from one of the object's anchor corners, to the screen.</summary>
	public static Vector2 UiInRectangle_to_ScreenPosition(GameObject go, Vector2 pos, eAnchorPresets corner)
	{
		RectTransform rt = RT(go);
		Vector2 min, max;
		PresetAnchors(corner, out min, out max);
		Rect r = rt.rect;
		Vector2 local = r.min + Vector2.Scale((min + max) / 2, r.size) + pos;
		return rt.TransformPoint(local);
	}

	public static Vector2 UiInRectangle_to_CanvasResolution(GameObject go, Vector2 pos, eAnchorPresets corner)
	{
		return ScreenPosition_to_CanvasResolution(go, UiInRectangle_to_ScreenPosition(go, pos, corner));
	}

	public static Vector2 UiInRectangle_to_UiInRectangle(GameObject src, Vector2 pos, eAnchorPresets corner, GameObject dst)
	{
		return ScreenPosition_to_UiInRectangle(dst, UiInRectangle_to_ScreenPosition(src, pos, corner));
	}

	public static Vector2 GetPositionInCanvasResolution(GameObject go, eAnchorPresets corner)
	{
		return UiInRectangle_to_CanvasResolution(go, Vector2.zero, corner);
	}

	static Canvas RootCanvas(GameObject go)
	{
		return go.transform.root.GetComponent<Canvas>();
	}

	public static Vector2 ScreenPosition_to_CanvasResolution(GameObject go, Vector2 screenPos)
	{
		Canvas c = RootCanvas(go);
		return c == null ? screenPos : screenPos / c.scaleFactor;
	}

	public static Vector2 GetCanvasResolution(GameObject go)
	{
		return GetSizeRect(go.transform.root.gameObject);
	}

	public static Vector2 GetCanvasMasterResolution(GameObject go)
	{
		CanvasScaler s = go.transform.root.GetComponent<CanvasScaler>();
		return s == null ? GetCanvasResolution(go) : s.referenceResolution;
	}

	// ----------------------------- FOCUS AND FADING ------------------------------ //

	public static void SetFocusOnField(InputField field)
	{
		EventSystem.current.SetSelectedGameObject(field.gameObject);
	}

	/// <summary>Fades the object's CanvasGroup in or out over the time, sets it active or not, then calls back.</summary>
	public static void ShowFadingAnimated(GameObject go, bool show, float seconds, Action cb = null)
	{
		CanvasGroup cg = go.GetComponent<CanvasGroup>() ?? go.AddComponent<CanvasGroup>();
		go.SetActive(true);
		float from = show ? 0 : 1, to = show ? 1 : 0;
		cg.alpha = from;
		string taskId = "ShowFadingAnimated_" + Guid.NewGuid().ToString();
		AsynchronousTaskManager.CreateMainTask(taskId);
		AsynchronousTaskManager.AddSubTask(taskId, "Fade",
			(AsynchronousTaskManager.cSubItem subTask, int frameCount, float elapsedTime, System.Object data) =>
			{
				float t = seconds <= 0 ? 1 : Mathf.Clamp01(elapsedTime / seconds);
				cg.alpha = Mathf.Lerp(from, to, t);
				return t >= 1 ? AsynchronousTaskManager.eSubTaskReturn.Terminate : AsynchronousTaskManager.eSubTaskReturn.ContinuToExecute;
			});
		AsynchronousTaskManager.StartMainTask(taskId, (string id) =>
		{
			cg.alpha = to;
			go.SetActive(show);
			if (cb != null) cb();
		});
	}
}
