/*
 * Debug screen for a video player. OnGUI draws buttons that load a video into the LecteurVideo,
 * rebind it to another MediaPlayer shown in a DisplayUGUI, and play it, plus a status label.
 */
using UnityEngine;
using RenderHeads.Media.AVProVideo;

public class MAIN : MonoBehaviour {
	
	public LecteurVideo	lecteurVideo;

	public MediaPlayer		mediaPlayer;
	public DisplayUGUI		actualUI;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{   
	}

  void OnGUI()
  {
		LecteurVideo l = lecteurVideo;
		GUILayout.BeginHorizontal ();
    	if(GUILayout.Button("Load", GUILayout.Height(50)))
    	{
			string err;
			// The error text that Load returns is discarded.
			l.Load(Application.streamingAssetsPath + "/video.mp4", out err);
    	}
    	GUILayout.BeginVertical ();
    	if(GUILayout.Button("Load new AV in UI", GUILayout.Height(100), GUILayout.Width(200)))
      	{
			// The player and the UI display get the same MediaPlayer before loading, so the loaded
			// video plays through that display.
			l.SetMediaPlayer(mediaPlayer);
			actualUI._mediaPlayer = mediaPlayer;

			string err;
			l.Load (MimeVex.Settings.LecteurDataPath + "/contenu_18/French/video.mp4", out err);
      	}
    	if(GUILayout.Button("Play", GUILayout.Height(100), GUILayout.Width(200)))
      	{
      		l.Play ();
      	}
    	GUILayout.EndVertical ();
		GUILayout.EndHorizontal ();
		if(l != null)
		{
			GUILayout.Label("Lecteur: not null  -  " +l.GetState() + "  MediaPlayer: " + ((l.GetMediaPlayer() == null) ? "NULL" : "Not null") + "  \n" + l.GetVideoInfoString());
		}
		else
		{
			GUILayout.Label("Lecteur: NULL");
		}
  }

}
