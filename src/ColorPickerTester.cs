using UnityEngine;

/// <summary>
/// Color picker tester.
/// </summary>
public class ColorPickerTester : MonoBehaviour
{
	public Renderer renderer;
	public ColorPicker picker;

	void Start()
	{
		picker.onValueChanged.AddListener(color =>
		{
			renderer.material.color = color;
		});
		// Applies the current colour once so the renderer matches before any change. Using
		// material gives this renderer its own material copy.
		renderer.material.color = picker.CurrentColor;
	}

	/// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update () 
    {
	}
}
