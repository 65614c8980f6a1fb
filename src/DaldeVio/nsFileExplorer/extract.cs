/*
 * Turns one item's video into a thumbnail: it reuses a cached thumbnail if one exists, otherwise
 * it opens the file and grabs a single frame. StartExtraction sets up the work and attaches the
 * event handler to the media player. Player events create the texture that will receive the frame,
 * and Process, which is polled, hands that texture to the asynchronous frame extraction. The state
 * field moves forward on each step and reaches Finish on a cache hit, on an error while waiting,
 * or when the extraction callback runs.
 */
using UnityEngine;

using System;
using RenderHeads.Media.AVProVideo;

namespace DaldeVio.nsFileExplorer
{
public class extract
{
    public enum eState
    {
        NotStarted,                             //0
        Running_WaitingVideoReady,              //1
        Running_WaitingExtractCallback,         //2
        Finish,                                 //3
    }

    public eState state;

    MediaPlayer mp;

    public itemTree it;

    public string pathname;


    public Texture2D mTextureToFrameExtract;

    /// <summary>
    /// Shared by every instance and read by ExistItemPredicate, so it must be set before that
    /// predicate is used.
    /// </summary>
    public static itemTree itemToFind = null;
    
    public extract (itemTree _it, MediaPlayer _mp)
    {
        mp = _mp;
        it = _it;
        pathname = it.path;
        state = eState.NotStarted;
    }

    public void StartExtraction(System.Action cbEnd)
    {
        // Clearing all listeners first leaves only this instance's handler attached to the player.
        mp.Events.RemoveAllListeners();
        mp.Events.AddListener(OnMediaPlayerExtractEvent);

        // A cached thumbnail is used unless the settings force the cache to be ignored.
        if (ThumbsManager.ExistThumb(pathname) && (it != null) && (!MimeVex.Settings.FileExplorerForceIgnoreCache))
        {
            Debug.LogWarning("Extract: Thumb EXISTE on la load            " + pathname);
            state = eState.Finish;

            // no await on load thumb on purpose (we don't care waiting it loading)
            ThumbsManager.GetThumb(pathname, it.GetVigneteTexture());

            return;
        }
        else Debug.LogWarning("Extract: Thumb n'existe pas, on l'extrait            " + pathname);

        state = eState.Running_WaitingVideoReady;
        mp.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, pathname, false);
    }

    public void OnMediaPlayerExtractEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
    {
        switch (et)
        {
            case MediaPlayerEvent.EventType.MetaDataReady:
                {
                    mp.Play();
                    mp.Pause();
                }
                break;

            case MediaPlayerEvent.EventType.FirstFrameReady:
                {
                    // A texture left over from an earlier run is destroyed first, so it does not
                    // leak when a new one is made.
                    if (mTextureToFrameExtract != null)
                    {
                        GameObject.Destroy(mTextureToFrameExtract);
                        mTextureToFrameExtract = null;
                        Debug.LogError("Anormal: le callback du mediaplayer qui gere les extraction de vignette à detecté que la texture de reception de l'extraction n'a pas été efface d'un précedent appel, ca ne doit pas arriver");
                    }

                    // The texture matches the video's size, and once it is non-null, Process knows
                    // a frame can be extracted.
                    mTextureToFrameExtract = new Texture2D(mp.Info.GetVideoWidth(), mp.Info.GetVideoHeight(), TextureFormat.ARGB32, false);
                }
                break;

            case MediaPlayerEvent.EventType.Error:
                {
                    // The video cannot be opened or decoded, so no frame will arrive.
                    if (state == eState.Running_WaitingVideoReady)
                        state = eState.Finish;
                }
                break;
        }
    }

    public void Process()
    {
        switch (state)
        {
            case eState.Running_WaitingVideoReady:
                // Nothing happens here until FirstFrameReady has created the texture.
                if (mTextureToFrameExtract != null)
                {
                    // The state moves on before the async call, so later polls do not ask for the
                    // frame again.
                    state = eState.Running_WaitingExtractCallback;
                    // The frame is taken at half the duration in seconds; for example, 10000 ms
                    // gives 10000 / 1000 / 2 = 5.0 s.
                    mp.ExtractFrameAsync(mTextureToFrameExtract, (Texture2D extractedFrame) =>
                    {
                        ThumbsManager.AddThumb(extractedFrame, mp.m_VideoPath, it.GetVigneteTexture());

                        UnityEngine.Object.DestroyImmediate(mTextureToFrameExtract);

                        state = eState.Finish;
                        // VIDEO EXTRACT DONE!!
                    }, 
                    mp.Info.GetDurationMs() / 1000.0f / 2.0f, true, 1000);
                }
                
                break;

            default:
                break;
        }
    }

    public static bool ExistItemPredicate(extract e)
    {
        // Items are matched by exact path string.
        if (e.pathname == itemToFind.path)
            return true;
        return false;
    }

}
} // namespace
