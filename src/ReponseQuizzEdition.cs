/*
 * Creates one editable answer row for a quiz. It binds the row's input field to a cReponse label
 * and its toggle to isTrue, and wires the add and delete buttons to the stored callbacks. An edit
 * updates the cReponse only when the value really changes, and each update is bracketed by a
 * cbSomethingChange call with true before and another with false after.
 */
using UnityEngine;

using static MimeVex.Interaction_Quizz;

public class ReponseQuizzEdition
{
	public System.Action<ReponseQuizzEdition> mCbDeletedFunction;
	public System.Action<ReponseQuizzEdition> mCbNewFunction;

	public GameObject mGo;
	public cReponse mInteractionResponse;
	
	public ReponseQuizzEdition(GameObject parent, cReponse ir, bool editorMode, System.Action<ReponseQuizzEdition> cbOnDelete, System.Action<ReponseQuizzEdition> cbOnNew, System.Action<ReponseQuizzEdition, bool> cbSomethingChange)
	{
		mInteractionResponse = ir;
		mCbDeletedFunction = cbOnDelete;
		mCbNewFunction = cbOnNew;

		mGo = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/NewUI2017/ZoneOptions/line_quizz_choix"));
		mGo.transform.SetParent(parent.transform);
		UITools.ResetScale(mGo, true);
		mGo.SetActive(true);
		mGo.transform.Find("Button_Add").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>{
			mCbNewFunction(this);
		});
		mGo.transform.Find("Button_Delete").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>{
			mCbDeletedFunction(this);
		});

		// Initial values are set before the listeners are added, so filling the row does not raise
		// a change.
		mGo.transform.Find("InputField").GetComponent<UnityEngine.UI.InputField>().text = mInteractionResponse.label;
		mGo.transform.Find("InputField").GetComponent<UnityEngine.UI.InputField>().onEndEdit.AddListener((string str)=>{
			if (mInteractionResponse.label != str)
			{
				if (cbSomethingChange!=null)
					cbSomethingChange(this, true);
				mInteractionResponse.label = str;
				if (cbSomethingChange!=null)
					cbSomethingChange(this, false);
			}
		});

		// Same pattern as the label: the initial isOn is assigned before the listener exists.
		mGo.transform.Find("Check_vrai/Toggle").GetComponent<UnityEngine.UI.Toggle>().isOn = mInteractionResponse.isTrue;
		mGo.transform.Find("Check_vrai/Toggle").GetComponent<UnityEngine.UI.Toggle>().onValueChanged.AddListener((bool val)=>{
			if (mInteractionResponse.isTrue != val)
			{
				if (cbSomethingChange!=null)
					cbSomethingChange(this, true);
				mInteractionResponse.isTrue = val;
				if (cbSomethingChange!=null)
					cbSomethingChange(this, false);
			}
		});
	}
	
	public void Destroy()
	{
		GameObject.Destroy(mGo);
		// Once mGo is null, DisplayAddButton must not be called.
		mGo = null;
	}

	public void DisplayAddButton(bool disp)
	{		
		mGo.transform.Find("Button_Add").gameObject.SetActive(disp);
	}
}
