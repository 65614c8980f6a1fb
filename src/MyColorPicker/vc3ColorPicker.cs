/*
 * Colour picker panel with a vertical slider for a primary channel, a 2D field for the other two
 * channels of the same RGB or HSV space, and an alpha slider. Pointer handlers and text inputs
 * write four normalized axis values. SetAxisFromColour maps a colour to knob positions and those
 * values, and UpdateColour maps the values back to the shown colour, the numeric fields and the
 * shader parameters. Start wires the buttons and inputs, and PickColor reopens the panel at
 * DefaultColor. OnPickEachUpdate fires on every UpdateColour, while OnPickedColour and
 * OnCancelPicker fire only from the OK and Cancel buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace MyColorPicker
{
  public class vc3ColorPicker : MonoBehaviour
  {
    /* Settings */
    [Header("Settings")]
    public Color DefaultColor;
    /// <summary>
    /// Chooses the channel on the vertical Axis1 slider, and the other two of its RGB or HSV space
    /// go on the Axis2 field. Start reads it through ToString and AxisStringToEnum.
    /// </summary>
    public Axis PrimaryAxis;
    /// <summary>
    /// Scale used by the numeric text fields both when writing them and when parsing their
    /// onEndEdit text. SwitchMode toggles it.
    /// </summary>
    public ScaleMode Mode;
    public bool StartVisible; // Hide or Show picker on start
    public bool ShowAlpha;
    public bool ShowHex;
    /// <summary>
    /// Shows the button that toggles the 0-1 and 0-255 scale. With alpha, hex and this all off, the
    /// whole extended panel is hidden.
    /// </summary>
    public bool ShowRange;

		/* References */
		[Header("References")]
		public GameObject Axis1;
    public GameObject Axis1Knob;
    /// <summary>
    /// 2D field: local x maps to axis2val1 and local y to axis2val2, each as position divided by
    /// the rect's width or height.
    /// </summary>
    public GameObject Axis2;
    public GameObject Axis2Knob;
    public GameObject Axis3; // Alpha
    public GameObject Axis3Knob;
    public GameObject Axis3Container;
    /// <summary>
    /// Its Image colour is the picker's current colour. UpdateColour writes it, and the OK button
    /// and text handlers read it back.
    /// </summary>
    public GameObject CurrentColour;

    // Sidebar
    public GameObject InputRed;
    public GameObject InputGreen;
    public GameObject InputBlue;
    public GameObject InputHue;
    public GameObject InputSaturation;
    public GameObject InputValue;
    public GameObject InputHex;
    public GameObject InputHexContainer;
    public GameObject InputAlpha;
    public GameObject InputAlphaContainer;
    public GameObject ModeText;
    public GameObject ModeButton;

    // Controls
    public GameObject OkButton;
    public GameObject CancelButton;

    public GameObject ExtendedPanel;

    /// <summary>
    /// Normalized 0..1 axis values. axis1val1 comes from the Axis1 slider, axis2val1 and axis2val2
    /// from the Axis2 field's x and y, and axis3val1 is alpha. Which channel each holds depends on
    /// PrimaryAxis: with G primary, for example, axis1val1 is green, axis2val1 red and axis2val2
    /// blue.
    /// </summary>
    private float axis1val1;
    private float axis2val1;
    private float axis2val2;
    /// <summary>
    /// Starts at 1 so the colour stays opaque until SetAxisFromColour or the alpha slider sets it.
    /// </summary>
    private float axis3val1 = 1f;

    // Callback
    public delegate void OnPickedColourDelegate(Color color);
    public delegate void OnCancelPickerDelegate();

    /// <summary>
    /// PickColor assigns these with =, so each call replaces the earlier handler instead of adding
    /// to it.
    /// </summary>
    public OnPickedColourDelegate OnPickedColour;
    /// <summary>
    /// Called at the end of every UpdateColour. That also runs during Start, SetMode and
    /// SetPrimaryAxis, so it sees intermediate colours and not only user picks.
    /// </summary>
    public OnPickedColourDelegate OnPickEachUpdate;
    public OnCancelPickerDelegate OnCancelPicker;

    void Start()
    {
      if(StartVisible)
      {
        gameObject.SetActive(true); // So start() can be ran to create input field subscription and assign events
      }
      else
      {
        // Deactivating here does not stop the rest of Start, so the listeners below are still
        // registered while hidden.
        gameObject.SetActive(false);
      }

      InputAlphaContainer.SetActive(ShowAlpha ? true : false);
      Axis3Container.SetActive(ShowAlpha ? true : false);

      InputHexContainer.SetActive(ShowHex ? true : false);

      ModeButton.SetActive(ShowRange ? true : false);

      if(!ShowAlpha && !ShowHex && !ShowRange)
      {
        ExtendedPanel.SetActive(false);
      }
        
      // This must run before the colour is set. SetMode calls UpdateColour, which overwrites
      // CurrentColour from the still-initial axis values, so the DefaultColor assignment has to
      // come after it.
      SetMode(Mode); // default mode

      CurrentColour.GetComponent<Image>().color = DefaultColor;

      // SetPrimaryAxis reads CurrentColour to place the knobs, so CurrentColour must already hold
      // DefaultColor. The explicit SetAxisFromColour then repeats that placement.
      SetPrimaryAxis(PrimaryAxis.ToString());
      SetAxisFromColour(DefaultColor);

      // Reports the colour shown in CurrentColour. The panel is not hidden here, so the callback
      // decides whether to call HidePicker.
      OkButton.GetComponent<Button>().onClick.AddListener(delegate ()
      {
        if(OnPickedColour != null)
        {
          OnPickedColour(CurrentColour.GetComponent<Image>().color);
        }
      });

      CancelButton.GetComponent<Button>().onClick.AddListener(delegate()
      {
        if (OnCancelPicker != null)
        {
          OnCancelPicker();
        }
      });

      /* Input fields */
      InputRed.GetComponent<InputField>().onEndEdit.AddListener(delegate (string call) {
        float input;
        // Text that fails to parse counts as 0. float.TryParse uses the current culture's number
        // format.
        if (!float.TryParse(InputRed.GetComponent<InputField>().text, out input)) input = 0;

        // In 0-255 mode, 127.9 floors to 127 and becomes 127/255 ≈ 0.498; in 0-1 mode the fraction
        // is kept.
        if (Mode == ScaleMode.ZeroTo255) input = Mathf.Floor(input) / 255;

        Color current = CurrentColour.GetComponent<Image>().color;
        // The current alpha is kept, so typing a channel keeps the transparency.
        Color change = new Color(input, current.g, current.b, current.a);

        SetAxisFromColour(change);
      });

      InputGreen.GetComponent<InputField>().onEndEdit.AddListener(delegate (string call) {
        float input;
        if (!float.TryParse(InputGreen.GetComponent<InputField>().text, out input)) input = 0;

        if (Mode == ScaleMode.ZeroTo255) input = Mathf.Floor(input) / 255;

        Color current = CurrentColour.GetComponent<Image>().color;
        Color change = new Color(current.r, input, current.b, current.a);

        SetAxisFromColour(change);
      });

      InputBlue.GetComponent<InputField>().onEndEdit.AddListener(delegate (string call) {
        float input;
        if (!float.TryParse(InputBlue.GetComponent<InputField>().text, out input)) input = 0;

        if (Mode == ScaleMode.ZeroTo255) input = Mathf.Floor(input) / 255;

        Color current = CurrentColour.GetComponent<Image>().color;
        Color change = new Color(current.r, current.g, input, current.a);

        SetAxisFromColour(change);
      });

      InputHue.GetComponent<InputField>().onEndEdit.AddListener(delegate (string call) {
        float input;
        if (!float.TryParse(InputHue.GetComponent<InputField>().text, out input)) input = 0;

        // In 0-255 mode the hue shares the 255 scale used by UpdateColourNumericValues, so 127
        // gives hue 127/255 ≈ 0.498.
        if (Mode == ScaleMode.ZeroTo255) input = Mathf.Floor(input) / 255;

        Color c = CurrentColour.GetComponent<Image>().color;
        float h, s, v;
        // The current colour is split into HSV so only hue changes while saturation and value keep
        // their present values. On a grey (saturation 0) a new hue has no visible effect.
        Color.RGBToHSV(c, out h, out s, out v);

        h = input;
        // HSVToRGB yields alpha 1, so the current alpha is put back.
        Color change = Color.HSVToRGB(h, s, v);
        change.a = c.a;

        SetAxisFromColour(change);
      });

      InputSaturation.GetComponent<InputField>().onEndEdit.AddListener(delegate (string call) {
        float input;
        if (!float.TryParse(InputSaturation.GetComponent<InputField>().text, out input)) input = 0;

        if (Mode == ScaleMode.ZeroTo255) input = Mathf.Floor(input) / 255;

        Color c = CurrentColour.GetComponent<Image>().color;
        float h, s, v;
        Color.RGBToHSV(c, out h, out s, out v);

        s = input;
        Color change = Color.HSVToRGB(h, s, v);
        change.a = c.a;

        SetAxisFromColour(change);
      });

      InputValue.GetComponent<InputField>().onEndEdit.AddListener(delegate (string call) {
        float input;
        if (!float.TryParse(InputValue.GetComponent<InputField>().text, out input)) input = 0;

        if (Mode == ScaleMode.ZeroTo255) input = Mathf.Floor(input) / 255;

        Color c = CurrentColour.GetComponent<Image>().color;
        float h, s, v;
        Color.RGBToHSV(c, out h, out s, out v);

        v = input;
        Color change = Color.HSVToRGB(h, s, v);
        change.a = c.a;

        SetAxisFromColour(change);
      });

      InputHex.GetComponent<InputField>().onEndEdit.AddListener(delegate (string call) {
        string input = InputHex.GetComponent<InputField>().text;
        Debug.Log(input.Length);

        // Only six or eight characters are accepted. A leading '#' makes the length 7 or 9, so
        // such input is ignored and the colour is not updated.
        if(input.Length != 6 && input.Length != 8)
        {
          return;
        }

        // Pairs are read as RR GG BB and optional AA. Only the length is checked before int.Parse
        // handles the characters.
        string red = input.Substring(0, 2);
        string green = input.Substring(2, 2);
        string blue = input.Substring(4, 2);
        string alpha = "FF";

        if(input.Length == 8)
        {
          alpha = input.Substring(6, 2);
        }
        

        int r = int.Parse(red, System.Globalization.NumberStyles.HexNumber);
        int g = int.Parse(green, System.Globalization.NumberStyles.HexNumber);
        int b = int.Parse(blue, System.Globalization.NumberStyles.HexNumber);
        int a = 255;
        if(input.Length == 8)
          a = int.Parse(alpha, System.Globalization.NumberStyles.HexNumber);


        // Example: 'FF8000' gives r 255/255 = 1, g 128/255 ≈ 0.502, b 0 and, with no alpha pair, a
        // 1.
        Color c = new Color((float)r / 255f, (float)g / 255f, (float)b / 255f, (float)a / 255f);

        SetAxisFromColour(c);
      });
    }
    
    void Update()
    {
      
    }

    /// <summary>
    /// Vertical slider handler. pointer.position is converted into Axis1's local space using
    /// Camera.main, clamped to 0..height and divided by the height, so y 75 in a 150-high rect
    /// gives axis1val1 0.5. Treating local y 0 as the bottom matches SetAxisFromColour, which
    /// places the knob at value times height.
    /// </summary>
    public void Axis1PointerMove(BaseEventData evt)
    {
      PointerEventData pointer = evt as PointerEventData;

      Vector2 pos;
      RectTransform rt = Axis1.GetComponent<RectTransform>();

      RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, pointer.position, Camera.main, out pos);
      if (pos.y < 0) pos.y = 0;
      if (pos.y > rt.rect.height) pos.y = rt.rect.height;

      axis1val1 = pos.y / rt.rect.height;

      // Only the knob's y follows the pointer, and its x is kept so the knob stays on the slider
      // track.
      Axis1Knob.GetComponent<RectTransform>().localPosition = new Vector2(Axis1Knob.GetComponent<RectTransform>().localPosition.x, pos.y);

      UpdateColour();
    }

    public void Axis2PointerMove(BaseEventData evt)
    {
      // Refreshes layout so rt.rect reflects the current size before the pointer is mapped.
      Canvas.ForceUpdateCanvases();

      PointerEventData pointer = evt as PointerEventData;

      Vector2 pos;
      RectTransform rt = Axis2.GetComponent<RectTransform>();

      RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, pointer.position, Camera.main, out pos);
      if (pos.x < 0) pos.x = 0;
      if (pos.y < 0) pos.y = 0;
      if (pos.x > rt.rect.width) pos.x = rt.rect.width;
      if (pos.y > rt.rect.height) pos.y = rt.rect.height;

      // Each coordinate is normalized separately, so pos (50, 100) in a 200 by 100 field gives
      // (0.25, 1).
      Vector2 realPos = new Vector2(pos.x / rt.rect.width, pos.y / rt.rect.height);

      axis2val1 = realPos.x;
      axis2val2 = realPos.y;

      Axis2Knob.GetComponent<RectTransform>().localPosition = pos;

      UpdateColour();
    }

    /// <summary>
    /// Alpha slider handler with the same mapping as the vertical slider but along x, so axis3val1
    /// is x divided by width.
    /// </summary>
    public void Axis3PointerMove(BaseEventData evt)
    {
      PointerEventData pointer = evt as PointerEventData;

      Vector2 pos;
      RectTransform rt = Axis3.GetComponent<RectTransform>();

      RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, pointer.position, Camera.main, out pos);
      if (pos.x < 0) pos.x = 0;
      if (pos.x > rt.rect.width) pos.x = rt.rect.width;

      axis3val1 = pos.x / rt.rect.width;

      Axis3Knob.GetComponent<RectTransform>().localPosition = new Vector2(pos.x, Axis3Knob.GetComponent<RectTransform>().localPosition.y);

      UpdateColour();
    }

    /// <summary>
    /// Rebuilds the colour from the four axis values according to PrimaryAxis. It then refreshes
    /// the shader parameters, the numeric fields and CurrentColour, and finally notifies
    /// OnPickEachUpdate. Both the pointer handlers and SetAxisFromColour end here.
    /// </summary>
    public void UpdateColour()
    {
      Color col = new Color(1, 1, 1, 1);
      float hue, saturation;
      float value = 0;

      switch(PrimaryAxis)
      {
        case Axis.R:
          col = new Color(axis1val1, axis2val1, axis2val2, axis3val1);
          // HSV is derived from the RGB result so the numeric fields show both spaces, whichever
          // one the axes edit.
          Color.RGBToHSV(col, out hue, out saturation, out value);

          UpdateColourSpaces(col.g, col.b, col.r);
          UpdateColourNumericValues(col.r, col.g, col.b, hue, saturation, value);

          CurrentColour.GetComponent<Image>().color = col;
          break;

        case Axis.G:
          col = new Color(axis2val1, axis1val1, axis2val2, axis3val1);
          Color.RGBToHSV(col, out hue, out saturation, out value);

          UpdateColourSpaces(col.r, col.b, col.g);
          UpdateColourNumericValues(col.r, col.g, col.b, hue, saturation, value);

          CurrentColour.GetComponent<Image>().color = col;
          break;

        case Axis.B:
          col = new Color(axis2val1, axis2val2, axis1val1, axis3val1);
          Color.RGBToHSV(col, out hue, out saturation, out value);

          UpdateColourSpaces(col.r, col.g, col.b);
          UpdateColourNumericValues(col.r, col.g, col.b, hue, saturation, value);

          CurrentColour.GetComponent<Image>().color = col;
          break;

        case Axis.H:
          // Here the slider holds hue and the field holds saturation (x) and value (y).
          col = Color.HSVToRGB(axis1val1, axis2val1, axis2val2);
          Color.RGBToHSV(col, out hue, out saturation, out value);

          UpdateColourSpaces(1f, 1f, axis1val1);
          UpdateColourNumericValues(col.r, col.g, col.b, hue, saturation, value);

          // Alpha comes from the alpha slider, since the converted colour carries none of it until
          // this line.
          col.a = axis3val1;
          CurrentColour.GetComponent<Image>().color = col;
          break;

        case Axis.S:
          // The slider holds saturation, and the field holds hue (x) and value (y).
          col = Color.HSVToRGB(axis2val1, axis1val1, axis2val2);
          Color.RGBToHSV(col, out hue, out saturation, out value);

          UpdateColourSpaces(axis2val1, axis2val2, axis1val1);
          UpdateColourNumericValues(col.r, col.g, col.b, hue, saturation, value);

          col.a = axis3val1;
          CurrentColour.GetComponent<Image>().color = col;
          break;

        case Axis.V:
          // The slider holds value, and the field holds hue (x) and saturation (y).
          col = Color.HSVToRGB(axis2val1, axis2val2, axis1val1);
          Color.RGBToHSV(col, out hue, out saturation, out value);

          UpdateColourSpaces(axis2val1, axis2val2, axis1val1);
          UpdateColourNumericValues(col.r, col.g, col.b, hue, saturation, value);

          col.a = axis3val1;
          CurrentColour.GetComponent<Image>().color = col;
          break;
      }

      if(OnPickEachUpdate != null)
      {
        OnPickEachUpdate(CurrentColour.GetComponent<Image>().color);
      }
    }

    // Update colour spaces to match the given colour
    public void UpdateColourSpaces(float other1, float other2, float main)
    {
      // Sets floats on the Image materials that SetPrimaryAxis created. The slider gets the two
      // field channels and the field gets the slider channel.
      Axis1.GetComponent<Image>().material.SetFloat("_OtherAxis1", other1);
      Axis1.GetComponent<Image>().material.SetFloat("_OtherAxis2", other2);

      Axis2.GetComponent<Image>().material.SetFloat("_OtherAxis", main);
    }

    // Update the text boxes with the new colour values
    public void UpdateColourNumericValues(float r, float g, float b, float h, float s, float v)
    {
      // ZeroToOne writes 0..1 with four decimals, ZeroTo255 floored 0..255 integers.
      if (Mode == ScaleMode.ZeroToOne)
      {
        InputRed.GetComponent<InputField>().text = r.ToString("F4");
        InputGreen.GetComponent<InputField>().text = g.ToString("F4");
        InputBlue.GetComponent<InputField>().text = b.ToString("F4");
        InputHue.GetComponent<InputField>().text = h.ToString("F4");
        InputSaturation.GetComponent<InputField>().text = s.ToString("F4");
        InputValue.GetComponent<InputField>().text = v.ToString("F4");
        InputAlpha.GetComponent<InputField>().text = axis3val1.ToString("F4");
      }
      else
      {

        // Floor keeps results whole: 1.0 shows as 255 and 0.5 as 127.
        InputRed.GetComponent<InputField>().text = Mathf.Floor(r * 255).ToString();
        InputGreen.GetComponent<InputField>().text = Mathf.Floor(g * 255).ToString();
        InputBlue.GetComponent<InputField>().text = Mathf.Floor(b * 255).ToString();
        InputHue.GetComponent<InputField>().text = Mathf.Floor(h * 255).ToString();
        InputSaturation.GetComponent<InputField>().text = Mathf.Floor(s * 255).ToString();
        InputValue.GetComponent<InputField>().text = Mathf.Floor(v * 255).ToString();
        InputAlpha.GetComponent<InputField>().text = Mathf.Floor(axis3val1 * 255).ToString();
      }
      if (ShowAlpha)
      {
        InputHex.GetComponent<InputField>().text = ColourHelper.ToRGBHex(new Color(r, g, b, axis3val1));
      }
      else
      {
        // The Color constructor without alpha sets a to 1, so the hex is built from an opaque
        // colour when ShowAlpha is off.
        InputHex.GetComponent<InputField>().text = ColourHelper.ToRGBHex(new Color(r, g, b));
      }
      
    }

    /* Set-up functions */
    public void SetPrimaryAxis(string AxisString)
    {
      // Any string AxisStringToEnum doesn't know selects R. Each call builds new Materials from
      // shaders looked up by name, and Shader.Find only finds shaders present in the build.
      switch (AxisStringToEnum(AxisString))
      {
        case Axis.R:
          Axis1.GetComponent<Image>().material = new Material(Shader.Find("Unlit/ColorSpaceR"));
          Axis2.GetComponent<Image>().material = new Material(Shader.Find("Unlit/ColorSpaceGB"));
          PrimaryAxis = Axis.R;
          break;

        case Axis.G:
          Axis1.GetComponent<Image>().material = new Material(Shader.Find("Unlit/ColorSpaceG"));
          Axis2.GetComponent<Image>().material = new Material(Shader.Find("Unlit/ColorSpaceRB"));
          PrimaryAxis = Axis.G;
          break;

        case Axis.B:
          Axis1.GetComponent<Image>().material = new Material(Shader.Find("Unlit/ColorSpaceB"));
          Axis2.GetComponent<Image>().material = new Material(Shader.Find("Unlit/ColorSpaceRG"));
          PrimaryAxis = Axis.B;
          break;

        case Axis.H:
          Axis1.GetComponent<Image>().material = new Material(Shader.Find("Unlit/ColorSpaceH"));
          Axis2.GetComponent<Image>().material = new Material(Shader.Find("Unlit/ColorSpaceSV"));
          PrimaryAxis = Axis.H;
          break;

        case Axis.S:
          Axis1.GetComponent<Image>().material = new Material(Shader.Find("Unlit/ColorSpaceS"));
          Axis2.GetComponent<Image>().material = new Material(Shader.Find("Unlit/ColorSpaceHV"));
          PrimaryAxis = Axis.S;
          break;

        case Axis.V:
          Axis1.GetComponent<Image>().material = new Material(Shader.Find("Unlit/ColorSpaceV"));
          Axis2.GetComponent<Image>().material = new Material(Shader.Find("Unlit/ColorSpaceHS"));
          PrimaryAxis = Axis.V;
          break;
      }

      // Re-maps the current colour onto the new axes, so switching the axis keeps the colour and
      // moves the knobs.
      SetAxisFromColour(CurrentColour.GetComponent<Image>().color);
      UpdateColour();
    }

    /// <summary>
    /// Places the three knobs for a colour and stores the matching axis values, then calls
    /// UpdateColour. The text inputs, PickColor and SetPrimaryAxis all go through it. For HSV
    /// primaries RGBToHSV splits the colour, with x, y and z holding hue, saturation and value.
    /// </summary>
    public void SetAxisFromColour(Color col)
    {
      // Forces a canvas update so the rect sizes read next reflect the current layout.
      Canvas.ForceUpdateCanvases();

      // This is important to set up properly
      float axisHeight = Axis1.GetComponent<RectTransform>().rect.height;
      float axisWidth = Axis2.GetComponent<RectTransform>().rect.width;
      float axisHeight2 = Axis2.GetComponent<RectTransform>().rect.height;
      float alphaWidth = Axis3.GetComponent<RectTransform>().rect.width;

      Vector3 kpos = Axis1Knob.GetComponent<RectTransform>().localPosition;
      Vector3 kpos2 = Axis3Knob.GetComponent<RectTransform>().localPosition;

      float x, y, z;

      switch (PrimaryAxis)
      {
        case Axis.R:
          // Each knob sits at value times rect size, the inverse of the pointer handlers. For
          // example, r 0.5 on a 150-high slider puts the knob at y 75.
          Axis1Knob.GetComponent<RectTransform>().localPosition = new Vector3(kpos.x, col.r * axisHeight, kpos.z);
          Axis2Knob.GetComponent<RectTransform>().localPosition = new Vector3(col.g * axisWidth, col.b * axisHeight2, 0);

          axis1val1 = col.r;
          axis2val1 = col.g;
          axis2val2 = col.b;
          break;

        case Axis.G:
          Axis1Knob.GetComponent<RectTransform>().localPosition = new Vector3(kpos.x, col.g * axisHeight, kpos.z);
          Axis2Knob.GetComponent<RectTransform>().localPosition = new Vector3(col.r * axisWidth, col.b * axisHeight2, 0);

          axis1val1 = col.g;
          axis2val1 = col.r;
          axis2val2 = col.b;
          break;

        case Axis.B:
          Axis1Knob.GetComponent<RectTransform>().localPosition = new Vector3(kpos.x, col.b * axisHeight, kpos.z);
          Axis2Knob.GetComponent<RectTransform>().localPosition = new Vector3(col.r * axisWidth, col.g * axisHeight2, 0);

          axis1val1 = col.b;
          axis2val1 = col.r;
          axis2val2 = col.g;
          break;

        case Axis.H:
          Color.RGBToHSV(col, out x, out y, out z);

          Axis1Knob.GetComponent<RectTransform>().localPosition = new Vector3(kpos.x, x * axisHeight, kpos.z);
          Axis2Knob.GetComponent<RectTransform>().localPosition = new Vector3(y * axisWidth, z * axisHeight2, 0);

          axis1val1 = x;
          axis2val1 = y;
          axis2val2 = z;
          break;

        case Axis.S:
          Color.RGBToHSV(col, out x, out y, out z);

          Axis1Knob.GetComponent<RectTransform>().localPosition = new Vector3(kpos.x, y * axisHeight, kpos.z);
          Axis2Knob.GetComponent<RectTransform>().localPosition = new Vector3(x * axisWidth, z * axisHeight2, 0);

          axis1val1 = y;
          axis2val1 = x;
          axis2val2 = z;
          break;

        case Axis.V:
          Color.RGBToHSV(col, out x, out y, out z);

          Axis1Knob.GetComponent<RectTransform>().localPosition = new Vector3(kpos.x, z * axisHeight, kpos.z);
          Axis2Knob.GetComponent<RectTransform>().localPosition = new Vector3(x * axisWidth, y * axisHeight2, 0);

          axis1val1 = z;
          axis2val1 = x;
          axis2val2 = y;
          break;
      }

      // Alpha is set for every primary axis, and its knob keeps its y.
      axis3val1 = col.a;
      Axis3Knob.GetComponent<RectTransform>().localPosition = new Vector3(col.a * alphaWidth, kpos2.y, kpos.z);

      UpdateColour();
    }

    /// <summary>
    /// Matches single uppercase letters exactly, so anything else, lowercase included, falls back
    /// to R.
    /// </summary>
    public Axis AxisStringToEnum(string name)
    {
      switch (name)
      {
        case "R":
          return Axis.R;

        case "G":
          return Axis.G;

        case "B":
          return Axis.B;

        case "H":
          return Axis.H;

        case "S":
          return Axis.S;

        case "V":
          return Axis.V;

        default:
          return Axis.R;
      }
    }

    /// <summary>
    /// Toggles between the two scales, and SetMode then rewrites every numeric field in the new
    /// one.
    /// </summary>
    public void SwitchMode()
    {
      if (Mode == ScaleMode.ZeroTo255)
        SetMode(ScaleMode.ZeroToOne);
      else
        SetMode(ScaleMode.ZeroTo255);
    }

    public void SetMode(ScaleMode mode)
    {
      Mode = mode;

      if (Mode == ScaleMode.ZeroTo255)
        ModeText.GetComponent<Text>().text = "0 - 255";
      else
        ModeText.GetComponent<Text>().text = "0 - 1";

      // Refreshes the fields in the new scale, which also fires OnPickEachUpdate.
      UpdateColour();
    }

    /// <summary>
    /// Opens the picker at DefaultColor rather than the last picked colour and leaves all callbacks
    /// unchanged.
    /// </summary>
    public void PickColor()
    {
      gameObject.SetActive(true);
      SetAxisFromColour(DefaultColor);
    }

    /// <summary>
    /// Replaces only OnPickedColour, so the cancel and per-update callbacks keep whatever was set
    /// before.
    /// </summary>
    public void PickColor(OnPickedColourDelegate onPick)
    {
      gameObject.SetActive(true);
      OnPickedColour = onPick;
      SetAxisFromColour(DefaultColor);
    }

    /// <summary>
    /// Replaces all three callbacks. A null argument simply disables that callback, because each
    /// call site checks for null.
    /// </summary>
    public void PickColor(OnPickedColourDelegate onPick, OnCancelPickerDelegate onCancel, OnPickedColourDelegate onPickEachUpdate)
    {
      gameObject.SetActive(true);
      OnPickedColour = onPick;
      OnCancelPicker = onCancel;
      OnPickEachUpdate = onPickEachUpdate;
      SetAxisFromColour(DefaultColor);
    }

    /// <summary>
    /// HidePicker leaves the callbacks set, and PickColor() without arguments does not replace
    /// them. This clears all three.
    /// </summary>
    public void ResetCallback()
    {
      OnPickedColour = null;
      OnCancelPicker = null;
      OnPickEachUpdate = null;
    }

    public void HidePicker()
    {
      gameObject.SetActive(false);
    }
  }
}
