using UnityEngine;

public class testGA : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnGUI()
    {
        // Two 200x30 buttons stacked at the top-left. Clicking them triggers nothing.
        if (GUI.Button(new Rect(0, 0, 200, 30), "OnNavigationBonus"))
        {
        }

        if (GUI.Button(new Rect(0, 30, 200, 30), "OnClicExteriorHelp"))
        {
        }
    }
}
