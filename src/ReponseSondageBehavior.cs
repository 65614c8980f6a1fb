/*
 * Sets how a poll answer looks: each colour state tints the index badge and the text under Content
 * together, and SetReponseIndex labels the badge with a letter. Start makes sure an EffectsPro
 * component exists on the object.
 */
using UnityEngine;

using static MimeVex.Interaction_Quizz;

public class ReponseSondageBehavior : ReponseBaseBehavior 
{
	EffectsPro mEffect;

	public ReponseSondageBehavior()
	{
	}
	
	void Start ()
	{
		mEffect = GetComponent<EffectsPro> ();
		
		if (mEffect == null)
			mEffect = gameObject.AddComponent<EffectsPro>();
	}

	void Update () {
	}

	/// <summary>
	/// Returns the answer to its normal colours and makes the button clickable again.
	/// </summary>
	public override void Reset()
	{
		SetNormalColorState ();
        ActivButton(true);
	}
	
	public void ActivButton(bool activ)
	{
		// Disabling the Button component stops clicks without hiding the object.
		GetComponent<UnityEngine.UI.Button>().enabled = activ;
	}
	
	public override void SetNormalColorState()
	{
		transform.Find ("Content/Index").GetComponent<UnityEngine.UI.Image> ().color = new Color32(0, 148, 218, 255);
		transform.Find ("Content/Text").GetComponent<UnityEngine.UI.Text> ().color = new Color32(0, 148, 218, 255);
	}
	
	/// <summary>
	/// Selected and valid states share one colour; only the normal and invalid states differ.
	/// </summary>
	public override void SetSelectedColorState()
	{
		transform.Find ("Content/Index").GetComponent<UnityEngine.UI.Image> ().color = new Color32(16, 205, 167, 255);
		transform.Find ("Content/Text").GetComponent<UnityEngine.UI.Text> ().color = new Color32(16, 205, 167, 255);
	}
	
	public override void SetValidColorState()
	{
		transform.Find ("Content/Index").GetComponent<UnityEngine.UI.Image> ().color = new Color32(16, 205, 167, 255);
		transform.Find ("Content/Text").GetComponent<UnityEngine.UI.Text> ().color = new Color32(16, 205, 167, 255);
	}
	
	public override void SetUnValidColorState()
	{
		transform.Find ("Content/Index").GetComponent<UnityEngine.UI.Image> ().color = new Color32(237, 20, 91, 255);
		transform.Find ("Content/Text").GetComponent<UnityEngine.UI.Text> ().color = new Color32(237, 20, 91, 255);
	}
	
	public override void SetReponseIndex(int idx)
	{
		// Letters start at ASCII 65: index 0 gives 'A' and 2 gives 'C'; past 25 the result leaves
		// the capital letters.
		char c = (char)(65 + idx);
		transform.Find ("Content/Index/Text").GetComponent<UnityEngine.UI.Text> ().text = c+"";
	}
}
