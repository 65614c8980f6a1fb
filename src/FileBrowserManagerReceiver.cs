using UnityEngine;

/** Component lié à un GameObject du prefab FileBrowser_Receiver, permet de recevoir les evenements de ce prefab lié à la saisie au clavier. */
public class FileBrowserManagerReceiver : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    //--


    public void onSubmit(string str)
    {
        // Forwards the prefab's events to the static manager.
        FileBrowserManager.onSubmit(str);
    }

    public void onCancel()
    {
        FileBrowserManager.onCancel();
    }


}
