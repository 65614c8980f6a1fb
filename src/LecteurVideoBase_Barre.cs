/*
 * Drives a video player's control bar. It switches between a play and a stop button, can show
 * previous-frame and next-frame buttons, moves a cursor and an optional filled image along a
 * timeline, and writes elapsed and total time as mm:ss. Init runs once, either from Start or from
 * whichever SetCallback_ method is called first, so callbacks can be wired before Start runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LecteurVideoBase_Barre : MonoBehaviour
{
    /// <summary>
    /// Makes Init idempotent, so calls from Start and from every SetCallback_ method set up the bar
    /// only once.
    /// </summary>
    private bool InitializationDone;

    public enum eButtonPlayAspect
    {
        Play,
        Stop
    }

    public GameObject ButtonPlay;
    public GameObject ButtonStop;
    public GameObject ButtonPreviousFrame;
    public GameObject ButtonNextFrame;
    public GameObject Curseur;
    public GameObject Timeline;
    public Image FilledTimelineImage;
    public Text TitreText;
    public Text TimeText;
    public Text DurationText;
    
    public bool displayPrevAndNextButton = true;

    void Start()
    {
        Init();
    }

    void Init()
    {
        if(InitializationDone)
            return;

        if(ButtonPlay == null)
            Debug.LogError("LecteurVideoBase_Barre: Un bouton PLAY doit etre fourni.");

        if(ButtonStop == null)
            Debug.LogError("LecteurVideoBase_Barre: Un bouton STOP doit etre fourni.");

        // The bar starts in the Play aspect, with only the play button visible, matching
        // SetPlayButtonTexture(Play).
        if(ButtonPlay != null)
            ButtonPlay.SetActive(true);

        if(ButtonStop != null)
            ButtonStop.SetActive(false);

        if(ButtonPreviousFrame != null)
            ButtonPreviousFrame.SetActive(displayPrevAndNextButton);
        
        if(ButtonNextFrame != null)
            ButtonNextFrame.SetActive(displayPrevAndNextButton);

        InitializationDone = true;
    }

    void Update()
    {
    }

    /// <summary>
    /// Both buttons get the same callback, because only one is visible at a time. Clearing the
    /// listeners first means a repeat call replaces the callback instead of stacking another one.
    /// </summary>
    public void SetCallback_PlayStop(UnityAction cb)
    {
        Init();

        if(ButtonPlay != null)
            ButtonPlay.GetComponent<Button>().onClick.RemoveAllListeners();

        if(ButtonPlay != null)
            ButtonPlay.GetComponent<Button>().onClick.AddListener(cb);

        if(ButtonStop != null)
            ButtonStop.GetComponent<Button>().onClick.RemoveAllListeners();

        if(ButtonStop != null)
            ButtonStop.GetComponent<Button>().onClick.AddListener(cb);
    }

    public void SetCallback_PreviousFrame(UnityAction cb)
    {
        Init();

        if(ButtonPreviousFrame != null)
            ButtonPreviousFrame.GetComponent<Button>().onClick.RemoveAllListeners();

        if(ButtonPreviousFrame != null)
            ButtonPreviousFrame.GetComponent<Button>().onClick.AddListener(cb);
    }

    public void SetCallback_NextFrame(UnityAction cb)
    {
        Init();

        if(ButtonNextFrame != null)
            ButtonNextFrame.GetComponent<Button>().onClick.RemoveAllListeners();

        if(ButtonNextFrame != null)
            ButtonNextFrame.GetComponent<Button>().onClick.AddListener(cb);
    }

    /// <summary>
    /// Clicks on the timeline are read through a Button component on the Timeline object, not
    /// through a slider.
    /// </summary>
    public void SetCallback_Timeline(UnityAction cb)
    {
        Init();

        if(Timeline != null)
            Timeline.GetComponent<Button>().onClick.RemoveAllListeners();

        if(Timeline != null)
            Timeline.GetComponent<Button>().onClick.AddListener(cb);
    }

    public void SetTitre(string str)
    {
        if(TitreText != null)
            TitreText.text = str;
    }

    /// <summary>
    /// Si la image derriere la timline est de type Image.Type.Filled, elle oncdique la postion du curseur de 0 a 1.
    /// </summary>
    /// <param name="posMS">Position du curseur en millisecondes</param>
    /// <param name="videoMaxMS">Longueur de la video en millisecondes</param>
    public void PositionneCurseur(float posMS, float videoMaxMS)
    {
        // The cursor's x position is the timeline width scaled by the played fraction.
        Vector2 tailleTimeline = UITools.GetSizeRect(Timeline);

        float posPrct = 0;

        // A duration of zero or less leaves the fraction at 0, which avoids division by zero.
        // Clamp01 caps overshoot at 1, so 45000 of 90000 gives 0.5 and 95000 of 90000 gives 1.
        if(videoMaxMS > 0)
            posPrct = ( posMS / videoMaxMS );
        posPrct = Mathf.Clamp01(posPrct);

        UITools.SetPosition(Curseur, tailleTimeline.x * posPrct, 1f);

        // The fill only follows the cursor when the image is set to Filled; other image types are
        // left untouched.
        if(FilledTimelineImage && FilledTimelineImage.type == Image.Type.Filled)
        {
            FilledTimelineImage.fillAmount = posPrct;
        }

        if(TimeText != null)
        {
            // The cast truncates before the integer division. For example, 125400 ms gives min 2,
            // remainder 5400 and sec 5, shown as "02:05". Minutes above 99 print more digits.
            int min = (int) posMS / 60000;
            int max = ( (int) posMS  -  ( min * 60000 ) );
            int sec = max / 1000;

            TimeText.text = ""+( (min > 9) ?"":"0")+min+":"+( (sec > 9) ?"":"0")+sec;
        }

        if(DurationText != null)
        {
            // Same mm:ss formatting as above, applied to the total duration, which is rewritten on
            // every call.
            int min2 = (int) videoMaxMS / 60000;
            int max2 = ( (int) videoMaxMS  -  ( min2 * 60000 ) );
            int sec2 = max2 / 1000;
            
            DurationText.text = ""+( (min2 > 9) ?"":"0")+min2+":"+( (sec2 > 9) ?"":"0")+sec2;
        }

    }

    /// <summary>
    /// The caller chooses the aspect; Stop shows the stop button and hides the play button, and
    /// Play does the reverse.
    /// </summary>
    public void SetPlayButtonTexture(eButtonPlayAspect aspect)
    {
        switch(aspect)
        {
            case eButtonPlayAspect.Play:
                if(ButtonPlay != null)
                    ButtonPlay.SetActive(true);

                if(ButtonStop != null)
                    ButtonStop.SetActive(false);
                break;

            case eButtonPlayAspect.Stop:
                if(ButtonPlay != null)
                    ButtonPlay.SetActive(false);
                
                if(ButtonStop != null)
                    ButtonStop.SetActive(true);
                break;
        }
    }
}
