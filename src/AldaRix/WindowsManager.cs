/*
 * Opens and closes the player's windows by window type, keeping MainLogicLecteur's state, the
 * visible buttons of the bar window and the background image in step with the window shown.
 * OpenWindow sets the logic state and bar buttons before opening the window. CloseCurrentWindows
 * picks the window to close from MainLogicLecteur's current state. The bar window itself is opened
 * and closed only through explicit Barre requests.
 */
using MimeVex;
using UnityEngine;

namespace AldaRix
{
    public class WindowsManager
    {

        public enum eWindow
        {
            Barre,
            Login,
            MenuPrincipal,
            VisuSequence,
            Settings
        }

        // ------------- INIT / MAIN ------------
        static public void Init()
        {

        }

        /// <summary>
        /// Has no per-call work; kept with Init as part of the Init/Process pair.
        /// </summary>
        static public void Process()
        {

        }


        // -------------  PUBLIC  ------------

        static public void CloseCurrentWindows()
        {
            // The bar window has no matching state and is not closed here; any state not listed
            // closes nothing.
            switch (MainLogicLecteur.GetState())
            {
                case MainLogicLecteur.eState.Login:
                    CloseWindow(eWindow.Login);
                    break;
                case MainLogicLecteur.eState.MenuPrincipal:
                    CloseWindow(eWindow.MenuPrincipal);
                    break;
                case MainLogicLecteur.eState.VideoPlayer:
                    CloseWindow(eWindow.VisuSequence);
                    break;
                case MainLogicLecteur.eState.Settings:
                    CloseWindow(eWindow.Settings);
                    break;
            }
        }

        static public void OpenWindow(eWindow w)
        {
            switch (w)
            {

                case eWindow.Login:
                    // In RealPlayer mode the login window is never shown and the main menu opens
                    // in its place, with its own state and button setup.
                    if (MainLogicBase.mMain.GetComponent<MainLecteur>().playerMode == MainLecteur.ePlayerMode.RealPlayer)
                    {
                        OpenWindow( eWindow.MenuPrincipal);
                    }
                    else
                    {
                        // The state is set before the window opens, so CloseCurrentWindows will
                        // close the login window from then on.
                        MainLogicLecteur.SetState(MainLogicLecteur.eState.Login);
						
						WindowBarre.ShowButtonLogout(	false);
						WindowBarre.ShowButtonMenu(		false);
						WindowBarre.ShowButtonSettings( true);
                        WindowBarre.ShowButtonQuit(true);
						
						MainLogicBase.mCanvas.transform.Find("Background/Image").gameObject.SetActive(true);
						
                        WindowLogin.Open(() => {

                        });
                    }
                    break;

                case eWindow.Barre:
                    // Opening the bar changes neither the logic state nor which of its buttons are
                    // visible.
                    WindowBarre.Open(() => {

                    });
                    break;

                case eWindow.MenuPrincipal:
                    // The event is raised before the state change and before the menu window
                    // opens.
                    EventsManagerLecteur.OnOpenMenuPrincipal();
                    MainLogicLecteur.SetState(MainLogicLecteur.eState.MenuPrincipal);
                    WindowBarre.ShowButtonLogout(true);
                    WindowBarre.ShowButtonMenu(false);
                    WindowBarre.ShowButtonSettings(false);
                    WindowBarre.ShowButtonQuit(true);

                    MainLogicBase.mCanvas.transform.Find("Background/Image").gameObject.SetActive(true);

                    WindowMenuPrincipal.Open(() => {

                    });
                    break;

                case eWindow.Settings:
                    MainLogicLecteur.SetState(MainLogicLecteur.eState.Settings);
                    WindowBarre.ShowButtonLogout(false);
                    WindowBarre.ShowButtonMenu(false);
                    WindowBarre.ShowButtonSettings(false);
                    WindowBarre.ShowButtonQuit(true);

                    MainLogicBase.mCanvas.transform.Find("Background/Image").gameObject.SetActive(true);

                    WindowSettings.Open(() => {

                    });
                    break;

                case eWindow.VisuSequence:
                    MainLogicLecteur.SetState(MainLogicLecteur.eState.VideoPlayer);
                    // The video manager is put into WaitingPlay before the window opens, so the
                    // sequence starts in a waiting state rather than playing.
                    LecteurVideoManager.SetState(LecteurVideoManager.eState.WaitingPlay);

                    WindowBarre.ShowButtonLogout(true);                    
                    WindowBarre.ShowButtonMenu(true);
                    WindowBarre.ShowButtonSettings(false);
                    WindowBarre.ShowButtonQuit(true);

                    
                    WindowVisuSequence.Open(() => {

                    }, () =>
                    {
                        // The background image is hidden only from the second callback passed to
                        // WindowVisuSequence.Open, not when the open starts.
                        MainLogicBase.mCanvas.transform.Find("Background/Image").gameObject.SetActive(false);
                    });
                    
                    break;
            }
        }

        static public void CloseWindow(eWindow w)
        {
            Debug.Log("CloseWindow " + w);
            switch (w)
            {
                case eWindow.Login:
                    WindowLogin.Close(() => {

                    });
                    break;

                case eWindow.Barre:
                    WindowBarre.Close(() => {

                    });
                    break;

                case eWindow.MenuPrincipal:
                    WindowMenuPrincipal.Close(() => {

                    });
                    break;

                case eWindow.VisuSequence:

                    // The close event fires before the window starts closing, and the video is
                    // stopped only in the close callback.
                    EventsManagerLecteur.OnContentVideoIsClosedByUser();

                    WindowVisuSequence.Close(() => {
                        LecteurVideoManager.Stop();                        
                    });
                    break;
                case eWindow.Settings:

                    WindowSettings.Close(() => {

                    });
                    break;
            }
        }

        

        // -------------  PRIVATE  ------------

    }
}
