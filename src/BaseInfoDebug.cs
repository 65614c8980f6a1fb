/*
 * Gives data records a debug text form and a coloured list item for a debug window; the
 * parameterless ToString passes an empty prefix to the abstract overload.
 */
using UnityEngine;

public abstract class BaseInfoDebug{
	public virtual GameObject GetUiItemForList(Color col)
	{
		// The item text comes from ToString(), so each subclass's override decides what the debug
		// list shows.
		GameObject go = GameObject.Instantiate (Resources.Load<GameObject> ("Prefabs/DebugWindowGenericItemList"));
		go.GetComponent<UnityEngine.UI.Text> ().text = this.ToString ();
		go.GetComponent<UnityEngine.UI.Text> ().color = col;

		return go;
	}

	public abstract string ToString(string prefix="");

	public override string ToString()
	{
		return ToString (string.Empty);
	}
}
