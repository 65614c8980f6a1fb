/*
 * Exercises LogManager from an immediate-mode GUI panel. Start initialises it, Update calls
 * Process every frame, and the buttons open the log window or add entries in each of several log
 * levels.
 */
using UnityEngine;

public class Test : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		LogManager.Init (new Vector2(1024f,768f), 50);
	}

	// Update is called once per frame
	void Update ()
	{
		LogManager.Process ();
	}

	void OnGUI()
	{
		if(GUILayout.Button("LogManager"))
			LogManager.Open ();

		if (GUILayout.Button ("Add Log", GUILayout.Width (200))) {
			LogManager.Log ("ma Cat", "mon log "+Time.time, true);
		}

		if (GUILayout.Button ("Add Log2", GUILayout.Width (200))) {
			LogManager.LogWarning ("ma Cat2", "mon log "+Time.time, true);
			LogManager.LogError ("ma Cat2", "mon log "+Time.time, true);
			LogManager.LogGood ("ma Cat2", "mon log "+Time.time, true);
			LogManager.LogStrange ("ma Cat2", "mon log "+Time.time, true);

			// One click adds 10000 more entries, which shows how the log view copes with a large
			// number of entries at once.
			for(int i=0;i<10000;i++)
				LogManager.LogStrange ("ma Cat2", "mon log "+i, true);
		}
	}
}
