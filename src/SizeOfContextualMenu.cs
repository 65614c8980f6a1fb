using UnityEngine;
using UnityEngine.UI;
using DaldeVio;

/// <summary>
/// Resizes the menu every frame to match its children, so entries added or removed are picked up on
/// the next frame.
/// </summary>
public class SizeOfContextualMenu : MonoBehaviour
{
    public int heightPerItem = 20;
    public int heightUp = 10;
    public int heightDown = 10;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // With 3 entries plus the two caps (5 children): (5 - 1) * 20 + 10 + 10 = 100.
        int height = (transform.childCount - 1)* heightPerItem + heightDown + heightUp;// -1 pour le up item
        Vector2 actual_size = UITools.GetSize(gameObject);
        UITools.SetSize(gameObject, actual_size.x, height);
    }
}
