// A small working stand-in for the AVPro Video player asset (RenderHeads), written from its callers in src/:
// it reads a file's streams and duration with Debian's ffprobe, plays by advancing the time with
// Time.deltaTime, raises the player's events, and grabs still frames with ffmpeg. It shows nothing.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RenderHeads.Media.AVProVideo
{
    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType { MetaDataReady, ReadyToPlay, Started, FirstFrameReady, FinishedPlaying, Closing, Error }
    }

    public interface IMediaControl
    {
        bool CanPlay();
        bool IsPlaying();
        bool IsSeeking();
        void Play();
        void Seek(float timeMs);
        float GetCurrentTimeMs();
        void MuteAudio(bool mute);
        void SetVolume(float volume);
    }

    public interface IMediaInfo
    {
        float GetDurationMs();
        int GetVideoWidth();
        int GetVideoHeight();
        bool HasVideo();
        bool HasAudio();
    }

    public class MediaPlayer : MonoBehaviour, IMediaControl, IMediaInfo
    {
        public enum FileLocation { AbsolutePathOrURL, RelativeToProjectFolder, RelativeToStreamingAssetsFolder, RelativeToDataFolder, RelativeToPersistentDataFolder }

        public string m_VideoPath;
        public float m_Volume = 1;
        public bool VideoOpened;

        readonly MediaPlayerEvent mEvents = new MediaPlayerEvent();
        float mDurationMs, mTimeMs;
        int mWidth, mHeight, mPendingEvents;
        bool mHasVideo, mHasAudio, mPlaying, mMuted, mAutoPlay, mFinished;
        Action mPendingExtract;

        public IMediaControl Control => this;
        public IMediaInfo Info => this;
        public MediaPlayerEvent Events => mEvents;

        /// <summary>False when the file is missing or unreadable; else the events follow in the next frames.</summary>
        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            CloseVideo();
            m_VideoPath = path;
            // The location argument is ignored and the path is checked as given, whereas AVPro
            // resolves a relative path against the folder that the FileLocation names.
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return false;
            try { using (File.OpenRead(path)) { } } catch (Exception) { return false; }
            mAutoPlay = autoPlay;
            if (!Probe(path))
            {
                mPendingEvents = -1;
                return true;
            }
            VideoOpened = true;
            mPendingEvents = 3;
            return true;
        }

        bool Probe(string path)
        {
            try
            {
                var psi = new ProcessStartInfo("ffprobe", "-v error -show_entries stream=codec_type,width,height:format=duration -of json \"" + path + "\"")
                { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
                using var p = Process.Start(psi);
                string json = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) return false;
                using var doc = JsonDocument.Parse(json);
                foreach (var s in doc.RootElement.GetProperty("streams").EnumerateArray())
                {
                    string type = s.GetProperty("codec_type").GetString();
                    if (type == "video" && !mHasVideo) { mHasVideo = true; mWidth = s.GetProperty("width").GetInt32(); mHeight = s.GetProperty("height").GetInt32(); }
                    if (type == "audio") mHasAudio = true;
                }
                if (doc.RootElement.TryGetProperty("format", out var f) && f.TryGetProperty("duration", out var d))
                    mDurationMs = float.Parse(d.GetString(), CultureInfo.InvariantCulture) * 1000f;
                return mHasVideo || mHasAudio;
            }
            catch (Exception e) { UnityEngine.Debug.LogWarning("ffprobe: " + e.Message); return false; }
        }

        void Update()
        {
            if (mPendingEvents < 0) { mPendingEvents = 0; mEvents.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed); return; }
            if (mPendingEvents > 0)
            {
                var et = mPendingEvents == 3 ? MediaPlayerEvent.EventType.MetaDataReady : mPendingEvents == 2 ? MediaPlayerEvent.EventType.ReadyToPlay : MediaPlayerEvent.EventType.FirstFrameReady;
                mPendingEvents--;
                if (et == MediaPlayerEvent.EventType.ReadyToPlay && mAutoPlay) Play();
                mEvents.Invoke(this, et, ErrorCode.None);
                return;
            }
            if (mPendingExtract != null) { var a = mPendingExtract; mPendingExtract = null; a(); }
            if (mPlaying)
            {
                mTimeMs += Time.deltaTime * 1000f;
                if (mTimeMs >= mDurationMs)
                {
                    mTimeMs = mDurationMs; mPlaying = false; mFinished = true;
                    mEvents.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
                }
            }
        }

        public void Play()
        {
            if (!VideoOpened) return;
            if (mFinished || mTimeMs >= mDurationMs) { mTimeMs = 0; mFinished = false; }
            bool was = mPlaying;
            mPlaying = true;
            if (!was) mEvents.Invoke(this, MediaPlayerEvent.EventType.Started, ErrorCode.None);
        }
        public void Pause() => mPlaying = false;
        public void Stop() => mPlaying = false;
        public void CloseVideo()
        {
            if (VideoOpened) mEvents.Invoke(this, MediaPlayerEvent.EventType.Closing, ErrorCode.None);
            VideoOpened = mPlaying = mHasVideo = mHasAudio = mFinished = false;
            mDurationMs = mTimeMs = 0; mWidth = mHeight = 0; mPendingEvents = 0; mPendingExtract = null;
        }

        public bool CanPlay() => VideoOpened && mPendingEvents == 0;
        public bool IsPlaying() => mPlaying;
        /// <summary>
        /// Always false, because Seek jumps at once; AVPro seeks asynchronously and reports true
        /// while a seek is under way.
        /// </summary>
        public bool IsSeeking() => false;
        void IMediaControl.Play() => Play();
        public void Seek(float timeMs) { mTimeMs = Mathf.Clamp(timeMs, 0, mDurationMs); mFinished = false; }
        public float GetCurrentTimeMs() => mTimeMs;
        /// <summary>
        /// Muting and volume are only stored here and affect nothing, since this stub plays no
        /// sound, unlike AVPro.
        /// </summary>
        public void MuteAudio(bool mute) => mMuted = mute;
        public void SetVolume(float volume) => m_Volume = volume;

        public float GetDurationMs() => mDurationMs;
        public int GetVideoWidth() => mWidth;
        public int GetVideoHeight() => mHeight;
        public bool HasVideo() => mHasVideo;
        public bool HasAudio() => mHasAudio;

        /// <summary>Grabs the frame at that time with ffmpeg, loads it into the texture, and calls back in a later frame.</summary>
        public void ExtractFrameAsync(Texture2D target, Action<Texture2D> callback, float timeSeconds = -1, bool accurateSeek = true, int timeoutMs = 1000)
        {
            string path = m_VideoPath;
            float t = timeSeconds < 0 ? mTimeMs / 1000f : timeSeconds;
            Task.Run(() =>
            {
                byte[] png = null;
                try
                {
                    var psi = new ProcessStartInfo("ffmpeg", "-v error -ss " + t.ToString(CultureInfo.InvariantCulture) + " -i \"" + path + "\" -frames:v 1 -f image2pipe -vcodec png -")
                    { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
                    using var p = Process.Start(psi);
                    using var ms = new MemoryStream();
                    p.StandardOutput.BaseStream.CopyTo(ms);
                    p.WaitForExit();
                    png = ms.ToArray();
                }
                catch (Exception e) { UnityEngine.Debug.LogWarning("ffmpeg: " + e.Message); }
                mPendingExtract = () => { if (png != null && png.Length > 0) target.LoadImage(png); callback?.Invoke(target); };
            });
        }
    }

    /// <summary>Shows nothing: it holds the player whose picture it would draw.</summary>
    public class DisplayUGUI : MaskableGraphic
    {
        public MediaPlayer _mediaPlayer;
        public MediaPlayer CurrentMediaPlayer { get => _mediaPlayer; set => _mediaPlayer = value; }
    }
}
