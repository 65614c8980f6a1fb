// A plain stand-in for the Unity engine: the uGUI components, holding their values and raising their events, drawing nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        Material mMaterial;
        /// <summary>A graphic with no material of its own draws with the default one, as in Unity.</summary>
        public virtual Material material { get => mMaterial ??= new Material((Shader)null); set => mMaterial = value; }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
        /// <summary>
        /// Both dirty calls do nothing here; in Unity they queue the graphic for a mesh or full
        /// rebuild.
        /// </summary>
        public virtual void SetVerticesDirty() { }
        public virtual void SetAllDirty() { }
    }
    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string mText = "";
        public string text { get => mText; set => mText = value ?? ""; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public Font font { get; set; }
        public TextAnchor alignment { get; set; }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
        public bool preserveAspect { get; set; }
        public Type type { get; set; }
        public bool fillCenter { get; set; } = true;
    }

    public class RawImage : MaskableGraphic { public Texture texture { get; set; } }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        /// <summary>
        /// Unity's default block tints highlighted and pressed slightly below white and disabled as
        /// a half-transparent grey; here highlighted and pressed stay white and disabled is opaque
        /// gray.
        /// </summary>
        public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white, disabledColor = Color.gray, colorMultiplier = 1, fadeDuration = 0.1f };
    }
    public struct SpriteState { public Sprite highlightedSprite, pressedSprite, disabledSprite; }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public bool interactable { get; set; } = true;
        public SpriteState spriteState { get; set; }
        public Transition transition { get; set; } = Transition.ColorTint;
        public Graphic targetGraphic { get; set; }
        internal bool Usable => interactable && isActiveAndEnabled;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public void OnPointerClick(PointerEventData e) { if (e.button == PointerEventData.InputButton.Left && Usable) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        bool mIsOn;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public bool isOn { get => mIsOn; set { if (mIsOn == value) return; mIsOn = value; onValueChanged.Invoke(value); } }
        public void OnPointerClick(PointerEventData e) { if (e.button == PointerEventData.InputButton.Left && Usable) isOn = !isOn; }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }
        string mText = "";
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public bool readOnly { get; set; }
        public bool isFocused => EventSystem.current.currentSelectedGameObject == gameObject;
        public string text { get => mText; set { value ??= ""; if (mText == value) return; mText = value; if (gameObject.mPlaceholder) transform.Find("Text").GetComponent<Text>().text = value; onValueChanged.Invoke(value); } }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text; public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
        }
        public class DropdownEvent : UnityEvent<int> { }
        int mValue;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public int value
        {
            get => mValue;
            set { if (options.Count > 0) value = Mathf.Clamp(value, 0, options.Count - 1); if (mValue == value) return; mValue = value; onValueChanged.Invoke(value); }
        }
        public void ClearOptions() => options.Clear();   // the value stays, as in the Unity 2017 that the code was written for
        public void AddOptions(List<string> o) => options.AddRange(o.Select(s => new OptionData(s)));
        public void AddOptions(List<OptionData> o) => options.AddRange(o);
        public void AddOptions(List<Sprite> o) => options.AddRange(o.Select(s => new OptionData(s)));
        /// <summary>
        /// Does nothing here; in Unity it redraws the caption text and image from the selected
        /// option.
        /// </summary>
        public void RefreshShownValue() { }
    }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
    }

    public class ScrollRect : UIBehaviour { public RectTransform content { get; set; } }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }

    public class GraphicRaycaster : UIBehaviour { }
}
