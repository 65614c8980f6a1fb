/*
 * Runs a tab strip where onglets and contents are parallel arrays. Clicking tab i hides every
 * content and resets all tab colors, then shows content i and paints tab i with the selected
 * colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class OngletGroup : MonoBehaviour {

	public GameObject[] onglets;
	public GameObject[] contents;
	public Color normalBackColor = Color.white;
	public Color normalTextColor = Color.black;
	public Color selectedBackColor = Color.green;
	public Color selectedTextColor = Color.black;

	// Use this for initialization
	void Start () {
		for( int i=0; i<onglets.Length; i++ ){
			// Copying i gives each click handler its own index, because the loop variable itself
			// is shared by all the lambdas.
			int buttonIndex = i;
			onglets[buttonIndex].GetComponent<Button>().onClick.AddListener(() => { SelectOnglet( buttonIndex ); } );
		}
		// Ouvrir le premier de la liste par défaut
		SelectOnglet(0);
	}
	
	void UnselectAllOnglets () {
		// Iterates by the length of onglets, so contents needs at least as many entries; null
		// slots are skipped.
		for( int i=0; i<onglets.Length; i++ ){
			if( contents[i] != null ) contents[i].SetActive(false);
			if( onglets[i] != null ){
				onglets[i].GetComponent<Image>().color = normalBackColor;
				onglets[i].transform.Find("Content/Text" ).GetComponent<Text>().color = normalTextColor;
			}
		}
	}
	void SelectOnglet ( int index ){
		UnselectAllOnglets();
		// Ouvrir le contenu
		if( contents[index] != null ) contents[index].SetActive(true);
		if( onglets[index] != null ){
			onglets[index].GetComponent<Image>().color = selectedBackColor;
			onglets[index].transform.Find("Content/Text" ).GetComponent<Text>().color = selectedTextColor;
		}
	}

	void Update () {
	
	}
}
