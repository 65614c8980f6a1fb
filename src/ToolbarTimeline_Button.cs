/*
 * A toolbar button tagged with one timeline tool. It forwards clicks to ToolbarTimeline.OnClicTool
 * and shows its selection state by swapping between two sprites.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.UI.Extensions;

public class ToolbarTimeline_Button : MonoBehaviour {

    public ToolbarTimeline.eTool tool;
    public Sprite stateSelectedSprite;
    public Sprite stateNotSelectedSprite;

    // ----------------------------
    // ----------------------------

    void Start ()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            ToolbarTimeline.OnClicTool(this);
        });

        GetComponent<Button>().transition = Selectable.Transition.SpriteSwap;
        SpriteState state = GetComponent<Button>().spriteState;
        state.pressedSprite = stateSelectedSprite;
        GetComponent<Button>().targetGraphic = GetComponent<Image>();

        // Every button starts unselected. ToolbarTimeline applies the first highlight a frame
        // later.
        Select(false);
    }
	

    // ----------------------------
    // ----------------------------

    void Update ()
    {
		
	}

    /// <summary>
    /// Selection is purely visual: it swaps the Image sprite and does not change the current tool.
    /// </summary>
    public void Select(bool sel)
    {
        GetComponent<Image>().sprite = sel == false ? stateNotSelectedSprite : stateSelectedSprite;
    }
}
