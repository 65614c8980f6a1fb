/*
 * Makes a toolbar button that picks a tool when clicked and, when dragged, creates a new item of
 * that tool's kind. Start sends clicks to ToolbarTop.OnClicTool and sets up sprite-swap visuals,
 * and Select lets ToolbarTop change the resting sprite. Unity's event system calls the three drag
 * callbacks in begin, drag, end order. Each maps the tool either to a DragManager file drag, using
 * a new text, shape or button item from FileExplorer, or to an interaction drag, so the same cases
 * must stay in step across all three switches.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;//PointDownEvent




using MimeVex;
using DaldeVio.nsFileExplorer;
//--------------------------------------------------------

namespace DaldeVio
{
    public class ToolbarTop_Button : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Set in the inspector; it decides both what OnClicTool does and which drag branch runs.
        /// </summary>
        public ToolbarTop.eTool tool;

        /// <summary>
        /// Used as the pressed sprite in Start and as the resting sprite while selected;
        /// stateNotSelectedSprite is the resting sprite otherwise.
        /// </summary>
        public Sprite stateSelectedSprite;
        public Sprite stateNotSelectedSprite;

        // Mono
        void Start()
        {
            // The button passes itself, so ToolbarTop reads its tool field to choose the action.
            GetComponent<Button>().onClick.AddListener(delegate { ToolbarTop.OnClicTool(this); });
            GetComponent<Button>().transition = Selectable.Transition.SpriteSwap;
            // spriteState is a struct, so it is copied, edited and assigned back; editing the copy
            // alone would leave the Button unchanged.
            var state = GetComponent<Button>().spriteState;
            state.pressedSprite = stateSelectedSprite;
            GetComponent<Button>().spriteState = state;
            // The swapped sprites appear on this object's own Image, the same one Select writes
            // to.
            GetComponent<Button>().targetGraphic = GetComponent<Image>();

            // Starts unselected, so the resting sprite is the not-selected one before any click.
            Select(false);
        }

        void Update()
        {

        }

        // Methods
        public void Select(bool sel)
        {
            // Only the Image sprite changes; the Button's interactable state and listeners are
            // untouched.
            GetComponent<Image>().sprite = sel ? stateSelectedSprite : stateNotSelectedSprite;
        }

        //DRAG BEHAVIOUR
        public void OnBeginDrag(PointerEventData eventData)
        {
            // Text, Shape and Button drag a template item from FileExplorer, and the interaction
            // tools drag an interaction type instead; Saut maps to eInteractionType.Jump. Tools
            // with no case, such as the Chutier ones, only log a warning here.
            switch (tool)
            {
                case ToolbarTop.eTool.Text:
                    DragManager.OnBeginDragOfTextZoneFile(FileExplorer.GetItemNewText());
                    break;
                case ToolbarTop.eTool.Shape:
                    DragManager.OnBeginDragOfShapeFile(FileExplorer.GetItemNewShape());
                    break;
                case ToolbarTop.eTool.Button:
                    DragManager.OnBeginDragOfButtonFile(FileExplorer.GetItemNewButton());
                    break;
                //Interactions
                case ToolbarTop.eTool.Pause:
                    DragManager.OnBeginDragInteraction(eInteractionType.Pause);
                    break;
                case ToolbarTop.eTool.Quizz:
                    DragManager.OnBeginDragInteraction(eInteractionType.Quizz);
                    break;
                case ToolbarTop.eTool.Sondage:
                    DragManager.OnBeginDragInteraction(eInteractionType.Sondage);
                    break;
                case ToolbarTop.eTool.Cibles:
                    DragManager.OnBeginDragInteraction(eInteractionType.Cibles);
                    break;
                case ToolbarTop.eTool.Saut:
                    DragManager.OnBeginDragInteraction(eInteractionType.Jump);
                    break;

                default:
                    Debug.LogWarning("DRAG BUTTON " + tool.ToString() + "    not take in count");
                    break;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Called on each pointer move during the drag, with the same mapping as OnBeginDrag so
            // DragManager gets updates for the same kind of item; unmapped tools are ignored
            // silently.
            switch (tool)
            {
                case ToolbarTop.eTool.Text:
                    DragManager.OnDragOfTextZoneFile(FileExplorer.GetItemNewText());
                    break;
                case ToolbarTop.eTool.Shape:
                    DragManager.OnDragOfShapeFile(FileExplorer.GetItemNewShape());
                    break;
                case ToolbarTop.eTool.Button:
                    DragManager.OnDragOfButtonFile(FileExplorer.GetItemNewButton());
                    break;
                //Interactions
                case ToolbarTop.eTool.Pause:
                    DragManager.OnDragInteraction(eInteractionType.Pause);
                    break;
                case ToolbarTop.eTool.Quizz:
                    DragManager.OnDragInteraction(eInteractionType.Quizz);
                    break;
                case ToolbarTop.eTool.Sondage:
                    DragManager.OnDragInteraction(eInteractionType.Sondage);
                    break;
                case ToolbarTop.eTool.Cibles:
                    DragManager.OnDragInteraction(eInteractionType.Cibles);
                    break;
                case ToolbarTop.eTool.Saut:
                    DragManager.OnDragInteraction(eInteractionType.Jump);
                    break;
                default:
                    break;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Only the end callbacks pass eventData on to DragManager, along with the same item
            // kind or interaction type as the earlier callbacks.
            switch (tool)
            {
                case ToolbarTop.eTool.Text:
                    DragManager.OnEndDragOfTextZoneFile(FileExplorer.GetItemNewText(), eventData);
                    break;
                case ToolbarTop.eTool.Shape:
                    DragManager.OnEndDragOfShapeFile(FileExplorer.GetItemNewShape(), eventData);
                    break;
                case ToolbarTop.eTool.Button:
                    DragManager.OnEndDragOfButtonFile(FileExplorer.GetItemNewButton(), eventData);
                    break;

                //Interactions
                case ToolbarTop.eTool.Pause:
                    DragManager.OnEndDragInteraction(eInteractionType.Pause, eventData);
                    break;
                case ToolbarTop.eTool.Quizz:
                    DragManager.OnEndDragInteraction(eInteractionType.Quizz, eventData);
                    break;
                case ToolbarTop.eTool.Sondage:
                    DragManager.OnEndDragInteraction(eInteractionType.Sondage, eventData);
                    break;
                case ToolbarTop.eTool.Cibles:
                    DragManager.OnEndDragInteraction(eInteractionType.Cibles, eventData);
                    break;
                case ToolbarTop.eTool.Saut:
                    DragManager.OnEndDragInteraction(eInteractionType.Jump, eventData);
                    break;
                default:
                    break;
            }
        }//---fct
    }//---class






}//---namespace
