/*
 * Turns a UI object into a splitter handle that resizes a sibling panel. In `Start` it takes the
 * parent's children at indices 0 and 2 as the two panels, moves the parent's pivot to (0,0), and
 * registers a single callback on the `GenericEventsController` component. Each drag step converts
 * the mouse position into the parent's local space, writes a clamped `minWidth` or `minHeight`
 * onto the first panel's `LayoutElement`, and calls `LayoutManager.OnUserUseHandToChangeSize`.
 * `Enter`, `Exit` and `EndDrag` swap the cursor, with `mDragging` and `mCursorIsOn` keeping the
 * resize cursor while a drag strays off the handle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// Associé à chaque poignée de resize
/// </summary>
public class LayoutHand : MonoBehaviour
{
    public enum eHandType
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// Selects the axis: `Horizontal` writes panel A's `minWidth`, and `Vertical` writes its
    /// `minHeight`.
    /// </summary>
    public eHandType handTypeLimitation;
    /// <summary>
    /// Bounds, in the parent's local UI units, that are applied through `Mathf.Clamp` on every drag
    /// step.
    /// </summary>
    public float minimumValue = 100f;
    public float maximumValue = 2000f;
    
    GameObject mObjA;       // Celui à affecter
    GameObject mObjB;       // La deuxième partie, celui-là ne bouge pas

    /// <summary>
    /// `mDragging` is true between `BeginDrag` and `EndDrag`. `mCursorIsOn` is true between `Enter`
    /// and `Exit`. Together they decide when the cursor may change.
    /// </summary>
    bool mDragging = false;
    bool mCursorIsOn = false;


    void Start()
    {
        Transform root = transform.parent;

        // Par convention, objet gauche est le A
        mObjA = root.GetChild(0).gameObject;
        // The parent needs at least three children, because `GetChild` throws for a missing index.
        mObjB = root.GetChild(2).gameObject;

        // Le pivot du proot doit être à l'origine du layout
        root.GetComponent<RectTransform>().pivot = Vector2.zero;

        GenericEventsController gec = GetComponent<GenericEventsController>();
        gec.AddEventCallback((type, eventData) =>
        {
            switch (type)
            {
                case GenericEventsController.eEventType.BeginDrag:
                    {
                        mDragging = true;
                    }
                    break;

                case GenericEventsController.eEventType.Drag:
                    {
                        // Position de le souris
                        Vector2 pos = UITools.ScreenPosition_to_UiInRectangle(root.gameObject, Input.mousePosition);

                        switch (handTypeLimitation)
                        {
                            case eHandType.Horizontal:
                                {
                                    // The local x is used directly as A's width. Example: with the
                                    // pointer at local x=350, A gets `minWidth` 350. A value of 50
                                    // is raised to the default minimum of 100.
                                    float newValueX = Mathf.Clamp(pos.x, minimumValue, maximumValue);

                                    mObjA.GetComponent<LayoutElement>().minWidth = newValueX;
                                }
                                break;
                            case eHandType.Vertical:
                                {
                                    Vector2 rectSize = UITools.GetSizeRect(root.gameObject);

                                    // Height is measured down from the top edge. Example: a parent
                                    // 800 tall with the pointer at local y=500 gives A a
                                    // `minHeight` of 300, clamped to 100..2000 by default.
                                    float newValueY = Mathf.Clamp(rectSize.y - pos.y, minimumValue, maximumValue);

                                    // La hauteur de l'élement A sera ainsi changé, et 
                                    // le layout va s'adapter
                                    mObjA.GetComponent<LayoutElement>().minHeight = newValueY;

                                }
                                break;
                        }


                        // On sauvegarde au moindre mouvement
                        LayoutManager.OnUserUseHandToChangeSize();
                    }
                    break;

                case GenericEventsController.eEventType.EndDrag:
                    {
                        // If the pointer left the handle during the drag, `Exit` did not reset the
                        // cursor because `mDragging` was true, so the reset happens here. If the
                        // pointer is still over the handle, the resize cursor stays.
                        mDragging = false;

                        // Permet de mettre un curseur par défaut
                        // Soit tout de suite, soit quand on quittera un Rectangle, voir OnEventExit
                        if (!mCursorIsOn)
                            Cursor.SetCursor(null, Vector2.zero, UnityEngine.CursorMode.Auto);
                    }
                    break;

                case GenericEventsController.eEventType.Down:
                    {
                    }
                    break;

                case GenericEventsController.eEventType.Up:
                    {

                    }
                    break;



                case GenericEventsController.eEventType.Enter:
                    {
                        mCursorIsOn = true;

                        // Skipped while dragging, so re-entering the handle mid-drag does not
                        // reload the cursor texture.
                        if (!mDragging)
                            Cursor.SetCursor(
                                Resources.Load<Texture2D>
                                    (
                                    (handTypeLimitation == eHandType.Horizontal) ?
                                    "Cursors/icon_resize_horizontal" :
                                    "Cursors/icon_resize_vertical"),
                                    Vector2.zero,
                                    CursorMode.Auto);
                    }
                    break;
                case GenericEventsController.eEventType.Exit:
                    {
                        mCursorIsOn = false;

                        if (!mDragging)
                            Cursor.SetCursor(null, Vector2.zero, UnityEngine.CursorMode.Auto);
                    }
                    break;
            }
        });
    }

    void Update()
    {

    }
}
