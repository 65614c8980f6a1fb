/*
 * Fills the sibling Text with Localisation.GetString(localizationCode) on its first Update and
 * again after each SetDirty, which LocalizeUI calls on every instance.
 */
using UnityEngine;
using UnityEngine.UI;


[DisallowMultipleComponent]
[RequireComponent(typeof(Text))]

public class LocalizeText : MonoBehaviour {

    public string localizationCode;

    bool haveBeenDone = false;

    void Start()
    {
  
    }

    public void SetDirty()
    {
        haveBeenDone = false;
    }

    void Update()
    {
        if (!haveBeenDone)
        {
            this.GetComponent<Text>().text = Localisation.GetString(localizationCode);
            haveBeenDone = true;
        }
    }
}
