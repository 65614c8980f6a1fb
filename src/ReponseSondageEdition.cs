/*
 * Creates one editable answer row for a poll, binding its input field to a cReponse label and
 * wiring the add and delete buttons to the stored callbacks. Unlike the quiz row, it has no true
 * or false toggle.
 */
using UnityEngine;

using static MimeVex.Interaction_Sondage;

public class ReponseSondageEdition
{
	public System.Action<ReponseSondageEdition> mCbDeletedFunction;
	public System.Action<ReponseSondageEdition> mCbNewFunction;

	public GameObject mGo;
	public cReponse mInteractionResponse;
	
	public ReponseSondageEdition(GameObject parent, cReponse ir, bool editorMode, System.Action<ReponseSondageEdition> cbOnDelete, System.Action<ReponseSondageEdition> cbOnNew, System.Action<ReponseSondageEdition, bool> cbSomethingChange)
	{
		mInteractionResponse = ir;
		mCbDeletedFunction = cbOnDelete;
		mCbNewFunction = cbOnNew;
		
		mGo = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/NewUI2017/ZoneOptions/line_sondage_choix"));
		mGo.transform.SetParent(parent.transform);
		UITools.ResetScale(mGo, true);
		mGo.SetActive(true);
		mGo.transform.Find("Button_Add").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>{
			mCbNewFunction(this);
		});
		mGo.transform.Find("Button_Delete").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>{
			mCbDeletedFunction(this);
		});
		
		mGo.transform.Find("InputField").GetComponent<UnityEngine.UI.InputField>().text = mInteractionResponse.label;
		// Every end of edit raises the true then false notifications and writes the label, even
		// when the text is unchanged.
		mGo.transform.Find("InputField").GetComponent<UnityEngine.UI.InputField>().onEndEdit.AddListener((string str)=>{
			if (cbSomethingChange!=null)
				cbSomethingChange(this, true);
			mInteractionResponse.label = str;
			if (cbSomethingChange!=null)
				cbSomethingChange(this, false);
		});
	}
	
	public void Destroy()
	{
		GameObject.Destroy(mGo);
		// Once mGo is null, DisplayAddButton can no longer be used.
		mGo = null;
	}
	
	public void DisplayAddButton(bool disp)
	{		
		mGo.transform.Find("Button_Add").gameObject.SetActive(disp);
	}
}
