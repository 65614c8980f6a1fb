using UnityEngine;
using UnityEngine.UI;
using DaldeVio.nsVideoLine;

public class MarkerBehavior : MonoBehaviour
{
    public MarkerItem mMarkerItem;

	/// <summary>
	/// Expects the prefab to have a child named "Text" with a Text component; otherwise Find or
	/// GetComponent returns null and this throws.
	/// </summary>
	public void SetValue( int val )
	{
		Text tx = transform.Find("Text").GetComponent<Text>();
		tx.text = "" + val;
	}

    public void SetValue(string val)
    {
        Text tx = transform.Find("Text").GetComponent<Text>();
        tx.text = val;
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
