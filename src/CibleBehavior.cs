/*
 * Holds inspector references to a target prefab's child objects; its Start and Update do nothing.
 */
using UnityEngine;

public class CibleBehavior : MonoBehaviour {

	public GameObject puce;
	public GameObject counter;
	public GameObject inputField;
	public GameObject imageCible;
	public GameObject text;
	public GameObject right;

    void Start () {
	
	}
	
	void Update () {
	
	}
}
