// A small working stand-in for the modified UIPolygon component of the Unity UI Extensions asset,
// written from its callers in src/. It is a Graphic over a list of points in homogeneous 0..1
// coordinates of its rect. When editable it has one draggable handle per point; moving a handle moves
// the point and calls the change callback. It draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// No mesh override here, so the graphic keeps Graphic's default quad over the whole rect,
    /// whatever the points; the asset's UIPolygon builds a polygon mesh instead.
    /// </summary>
    public class UIPolygon : MaskableGraphic
    {
        public bool editable;
        public float handSize = 10;

        List<Vector2> mPoints = new List<Vector2>();
        readonly List<GameObject> mHands = new List<GameObject>();
        float mHandAlpha = 1;
        Action<GenericEventsController.eEventType, PointerEventData> mOnEvent;
        Action<UIPolygon> mOnChange;

        public void SetColor(Color c) { color = c; }
        public Color GetColor() { return color; }

        public void SetHandAlpha(float a)
        {
            mHandAlpha = a;
            foreach (GameObject h in mHands)
            {
                Image img = h.GetComponent<Image>();
                Color c = img.color;
                c.a = a;
                img.color = c;
            }
        }

        /// <summary>A square inset in the rect.</summary>
        public void SetDefaultPoints()
        {
            SetPointsList(new List<Vector2> { new Vector2(0.25f, 0.25f), new Vector2(0.25f, 0.75f), new Vector2(0.75f, 0.75f), new Vector2(0.75f, 0.25f) });
        }

        public List<Vector2> GetPointsList() { return new List<Vector2>(mPoints); }

        public void SetPointsList(List<Vector2> points)
        {
            mPoints = new List<Vector2>(points);
            RebuildHands();
            SetVerticesDirty();
        }

        /// <summary>Whether a point in homogeneous coordinates lies inside the polygon (even-odd rule).</summary>
        public bool PointInPolygon(Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = mPoints.Count - 1; i < mPoints.Count; j = i++)
            {
                Vector2 a = mPoints[i], b = mPoints[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                    inside = !inside;
            }
            return inside;
        }

        public void SetCallbackOnEvent(Action<GenericEventsController.eEventType, PointerEventData> cb)
        {
            mOnEvent = cb;
            GenericEventsController gec = GetComponent<GenericEventsController>() ?? gameObject.AddComponent<GenericEventsController>();
            gec.RemoveAllEventCallback();
            gec.AddEventCallback((GenericEventsController.eEventType t, BaseEventData d) =>
            {
                // Events outside the polygon's outline don't belong to it.
                PointerEventData pd = d as PointerEventData;
                if (pd != null && (t == GenericEventsController.eEventType.Down || t == GenericEventsController.eEventType.Up)
                    && !PointInPolygon(UITools.ScreenPosition_to_HomogeneCoordInRectangle(gameObject, pd.position))) return;
                if (mOnEvent != null) mOnEvent(t, pd);
            });
        }

        public void SetCallbackOnSomethingChange(Action<UIPolygon> cb) { mOnChange = cb; }

        void RebuildHands()
        {
            foreach (GameObject h in mHands) Destroy(h);
            mHands.Clear();
            if (!editable) return;
            for (int i = 0; i < mPoints.Count; i++)
            {
                int index = i;
                GameObject hand = new GameObject("Hand" + i);
                hand.transform.SetParent(transform, false);
                RectTransform rt = hand.GetComponent<RectTransform>();
                rt.anchorMin = rt.anchorMax = Vector2.zero;
                rt.sizeDelta = new Vector2(handSize, handSize);
                rt.anchoredPosition = Vector2.Scale(mPoints[i], rectTransform.rect.size);
                Image img = hand.AddComponent<Image>();
                img.color = new Color(1, 1, 1, mHandAlpha);
                hand.AddComponent<GenericEventsController>().AddEventCallback((GenericEventsController.eEventType t, BaseEventData d) =>
                {
                    if (t != GenericEventsController.eEventType.Drag) return;
                    Vector2 hom = UITools.ScreenPosition_to_HomogeneCoordInRectangle(gameObject, ((PointerEventData)d).position);
                    mPoints[index] = new Vector2(Mathf.Clamp01(hom.x), Mathf.Clamp01(hom.y));
                    rt.anchoredPosition = Vector2.Scale(mPoints[index], rectTransform.rect.size);
                    SetVerticesDirty();
                    if (mOnChange != null) mOnChange(this);
                });
                mHands.Add(hand);
            }
        }
    }
}
