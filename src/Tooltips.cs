/*
 * Reports pointer enter and exit on its UI element to TooltipsManager, passing itself so the
 * manager can read the tooltip key, text, display mode and fixed-position anchor and offset.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Tooltips : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public TooltipsManager.eTooltip tooltip;
    public string tooltipStr = "";

    public TooltipsManager.eTooltipMode mode;
    public eAnchorPresets anchorForFixedPosMode = eAnchorPresets.TopCenter;
    public Vector2 positionForFixedPosMode;

    // Use this for initialization
    void Start()
    {
        // An empty text falls back to the enum member's name.
        if (tooltipStr == string.Empty)
        {
            tooltipStr = string.Empty + tooltip;
        }
        
    }

    // Update is called once per frame
    void Update()
    {

    }

	public void OnPointerEnter(PointerEventData eventData)
	{
        TooltipsManager.OnEnterTooltip(this);
	}

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipsManager.OnExitTooltip(this);
    }
}
