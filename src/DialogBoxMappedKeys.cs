using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mapping keyboard keys on dialog box buttons events
/// </summary>
public class DialogBoxMappedKeys : MonoBehaviour {

	public Button ButtonToMapOnReturn;
	public Button ButtonToMapOnEscape;
	public Button ButtonToMapOnF5;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Each key is tested independently, so one frame can fire several buttons; a null slot
		// just leaves that key unmapped.
		if( Input.GetKeyDown(KeyCode.Return) && ButtonToMapOnReturn != null) {
			ButtonToMapOnReturn.onClick.Invoke();
		}
		// Invoking onClick directly runs the listeners even if the button is not interactable.
		if( Input.GetKeyDown(KeyCode.Escape) && ButtonToMapOnEscape != null) {
			ButtonToMapOnEscape.onClick.Invoke();
		}
		if( Input.GetKeyDown(KeyCode.F5) && ButtonToMapOnF5 != null) {
			ButtonToMapOnF5.onClick.Invoke();
		}
	}
}
