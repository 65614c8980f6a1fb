/*
 * Wires the editor's top menu bar. Each menu button opens its contextual menu at a position taken
 * from the button, and the close, help and login buttons forward to EventsManagerEditeur. Left
 * Ctrl shortcuts are read each frame. The static setters reach the bar through an instance
 * captured in Start, so calls made before Start, or with no bar in the scene, do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DaldeVio;

public class MenubarTop : MonoBehaviour {
	
	/// <summary>
	/// Looks up the child named ProjectText on every call, so the bar must keep that child with a
	/// Text component.
	/// </summary>
	public static void SetProjectText( string str ) {
		if( mInstance == null ) return;
		mInstance.transform.Find("ProjectText").GetComponent<Text>().text = str;
	}

	public static void SetSequenceText( string str ) {
		if( mInstance == null ) return;
		mInstance.transform.Find("SequenceText").GetComponent<Text>().text = str;
	}

	// Utile lorsque FindObjectOfType se plaint que l'objet est detruit mais que 'this' n'est pas null
	private static MenubarTop mInstance = null;

	// Use this for initialization
	void Start () {
		// Static setters only take effect once this runs, and a second MenubarTop would replace
		// the first.
		mInstance = this;
		// When clicked, the lambda finds the button again and passes it, a zero offset and the
		// TopLeft preset to UITools for the position where the Fichier menu opens, with no target
		// object.
		transform.Find("MenuItemList/BarreTop_ItemMenu_Fichier").GetComponent<Button>().onClick.AddListener( () => { GameObject gb = transform.Find("MenuItemList/BarreTop_ItemMenu_Fichier").gameObject; Vector2 posWindow = UITools.UiInRectangle_to_ScreenPosition(gb, Vector2.zero, eAnchorPresets.TopLeft); ContextualMenuManager.OpenMenu( ContextualMenuManager.eContextualMenuTarget.Menu_Fichier, null, ContextualMenuManager.eMode.StandardMenu, posWindow); } );
		transform.Find("MenuItemList/BarreTop_ItemMenu_Edition").GetComponent<Button>().onClick.AddListener( () => { Debug.LogWarning("TODO"); GameObject gb = transform.Find("MenuItemList/BarreTop_ItemMenu_Edition").gameObject; Vector2 posWindow = UITools.UiInRectangle_to_ScreenPosition(gb, Vector2.zero, eAnchorPresets.TopLeft); ContextualMenuManager.OpenMenu( ContextualMenuManager.eContextualMenuTarget.Menu_Edition, null, ContextualMenuManager.eMode.StandardMenu, posWindow); } );
		transform.Find("MenuItemList/BarreTop_ItemMenu_Affichage").GetComponent<Button>().onClick.AddListener( () => { GameObject gb = transform.Find("MenuItemList/BarreTop_ItemMenu_Affichage").gameObject; Vector2 posWindow = UITools.UiInRectangle_to_ScreenPosition(gb, Vector2.zero, eAnchorPresets.TopLeft); ContextualMenuManager.OpenMenu( ContextualMenuManager.eContextualMenuTarget.Menu_Affichage, null, ContextualMenuManager.eMode.StandardMenu, posWindow); } );
		transform.Find("MenuItemList/BarreTop_ItemMenu_Aide").GetComponent<Button>().onClick.AddListener( () => { GameObject gb = transform.Find("MenuItemList/BarreTop_ItemMenu_Aide").gameObject; Vector2 posWindow = UITools.UiInRectangle_to_ScreenPosition(gb, Vector2.zero, eAnchorPresets.TopLeft); ContextualMenuManager.OpenMenu( ContextualMenuManager.eContextualMenuTarget.Menu_Aide, null, ContextualMenuManager.eMode.StandardMenu, posWindow); } );
		transform.Find("bt_close").GetComponent<Button>().onClick.AddListener( () => { EventsManagerEditeur.OnQuit(); } );
		transform.Find("bt_help").GetComponent<Button>().onClick.AddListener( () => { EventsManagerEditeur.OnHelp(); } );
		transform.Find("bt_login").GetComponent<Button>().onClick.AddListener( () => { EventsManagerEditeur.OnClicLogin(); } );
	}
	
	// Update is called once per frame
	void Update() {
		// Only the left Control key is checked, so the right one does not trigger these shortcuts.
		if( Input.GetKey( KeyCode.LeftControl ) ) {
			if( Input.GetKeyDown(KeyCode.N) ) EventsManagerEditeur.OnNewSequence();
			if( Input.GetKeyDown(KeyCode.S) ) EventsManagerEditeur.OnSaveSequence(null);
			// Ctrl+Shift+S also passes the plain Ctrl+S test above, so OnSaveSequence(null) and
			// then OnCloneSequence both run in the same frame.
			if( Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.S) ) EventsManagerEditeur.OnCloneSequence();
			if( Input.GetKeyDown(KeyCode.T) ) WindowParametres.Open(null);
			if( Input.GetKeyDown(KeyCode.E) ) WindowExport.Open(null, false);
			if( Input.GetKeyDown(KeyCode.Q) ) EventsManagerEditeur.OnQuit();
		}
	}
}
