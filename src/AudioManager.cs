/*
 * Keeps a registry of named sounds, each on its own GameObject with an AudioSource, plus a pool of
 * reusable positional sources for fire-and-forget 3D clips. Named sounds are created explicitly or
 * loaded from Resources on first play, and the per-name methods look them up and forward to the
 * AudioSource. Fades are per-entry state that Process advances with Time.deltaTime. Process must
 * therefore be called every frame from elsewhere for fades to progress and for fade-out stops to
 * happen. Init pre-fills the pool.
 */
using System.Collections;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Per-name bookkeeping: the sound's object, its fade state and progress, fade settings, and
    /// the target volume fades ramp to.
    /// </summary>
    public class Snd
    {
        public Snd()
        {
            mGo = null;
            // One of the SoundState constants below; fade states return to NORMAL once their
            // length has passed in Process.
            mState = SoundState_NORMAL;
            mFadeVal = 0f;
            mUseFadeIn = false;
            mUseFadeOut = false;
            mFadeInLength = 2.0f;
            mFadeOutLength = 2.0f;
            mVolume = 1f;
            mPlayCount = 0;
        }

        public GameObject mGo;
        public int mState;
        public float mFadeVal;
        public bool mUseFadeIn;
        public bool mUseFadeOut;
        public float mFadeInLength;
        public float mFadeOutLength;
        public float mVolume;
        /// <summary>
        /// Incremented by each PlaySound that found a source; PlayMusic does not count.
        /// </summary>
        public int mPlayCount;
    }

    const int SoundState_NORMAL = 0;
    const int SoundState_FADEIN = 1;
    const int SoundState_FADEOUT = 2;

    /// <summary>
    /// Maps each name to its Snd. Hashtable.Add throws on an existing key, so CreateSound with a
    /// name already registered fails.
    /// </summary>
    static Hashtable mSound = new Hashtable();
    /// <summary>
    /// Pooled GameObjects for Play3DSound, parented under mRoot and capped at 100 by
    /// GetFreeObjectInPool.
    /// </summary>
    static ArrayList mPool = new ArrayList();
    static GameObject mRoot = null;

    public static string GetName()
    {
        return "Audio";
    }

    public static string GetVersion()
    {
        return "v3.0";
    }

    public static string GetDate()
    {
        return "04-03-2012";
    }


    //-----------------------------------------------------------------------------
    // Init
    //-----------------------------------------------------------------------------
    public static void Init()
    {
        // Pre-creates 20 pooled sources so early Play3DSound calls do not have to grow the pool.
        for(int i=0; i<20; i++)
        {
            PoolAddObject();
        }
    }

    //-----------------------------------------------------------------------------
    // Process
    //-----------------------------------------------------------------------------
    public static void Process()
    {
        Snd s;
        GameObject go;
        AudioSource source;
        float temp;

        foreach (DictionaryEntry de in mSound)
        {
            s = de.Value as Snd;
            go = s.mGo;
            source = go.GetComponent<AudioSource>();

            switch (s.mState)
            {
                case SoundState_NORMAL:
                    break;

                case SoundState_FADEIN:
                    s.mFadeVal += Time.deltaTime;
                    // Volume is the elapsed share of the fade times the target: a 2 s fade to 1.0
                    // gives 0.25 after 0.5 s. Past the length it snaps to the target.
                    temp = s.mFadeVal / s.mFadeInLength * s.mVolume;
                    source.volume = temp;
                    if (s.mFadeVal > s.mFadeInLength)
                    {
                        s.mState = SoundState_NORMAL;
                        source.volume = s.mVolume;
                    }
                    break;

                case SoundState_FADEOUT:
                    s.mFadeVal += Time.deltaTime;
                    // Mirrors the fade-in from mVolume down to 0. When done, mVolume is restored
                    // before stopping, so the next play starts at full level.
                    temp = (1f - (s.mFadeVal / s.mFadeOutLength)) * s.mVolume;
                    source.volume = temp;
                    if (s.mFadeVal > s.mFadeOutLength)
                    {
                        s.mState = SoundState_NORMAL;
                        source.volume = s.mVolume;
                        // RealStopSound only stops the source and leaves the table unchanged, so
                        // this enumeration can continue.
                        RealStopSound(de.Key as string);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Switches to a fade-in toward vol and seeds progress from the current volume, so the ramp
    /// resumes instead of restarting. Example: volume 0.5 and length 2 give mFadeVal 1, so the next
    /// frame starts at about half of vol.
    /// </summary>
    public static void FadeTo(string name, float vol, float length)
    {
        if (mSound.Contains(name))
        {
            Snd s = mSound[name] as Snd;
            GameObject go = s.mGo;
            AudioSource source = go.GetComponent<AudioSource>();

            s.mState = SoundState_FADEIN;
            s.mFadeInLength = length;
            s.mFadeVal = source.volume * length;
            s.mVolume = vol;
        }
    }

    public static GameObject CreateSound(string name, string file, GameObject parent)
    {
        AudioClip clip = (AudioClip)Resources.Load(file, typeof(AudioClip)) as AudioClip;
        return CreateSound(name, clip, parent);
    }

    public static GameObject CreateSound(string name, string file, Vector3 pos)
    {
        AudioClip clip = (AudioClip)Resources.Load(file, typeof(AudioClip)) as AudioClip;
        return CreateSound(name, clip, pos);
    }

    /// <summary>
    /// Created at the parent's position and then reparented, so the sound follows the parent
    /// afterwards.
    /// </summary>
    public static GameObject CreateSound(string name, AudioClip clip, GameObject parent)
    {
        GameObject temp = CreateSound(name, clip, parent.transform.position);
        AttachSound(name, parent);
        return temp;
    }

    /// <summary>
    /// playOnAwake is off, so nothing is heard until PlaySound or PlayMusic.
    /// </summary>
    public static GameObject CreateSound(string name, AudioClip clip, Vector3 pos)
    {
        Snd s = new Snd();
        s.mGo = new GameObject("AudioSource_" + name);
        s.mGo.transform.position = pos;
        AudioSource source = s.mGo.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.clip = clip;
        source.volume = 1f;

        s.mVolume = 1.0f;

        mSound.Add(name, s);

        return s.mGo;
    }

    public static Snd GetSound(string name)
    {
        if (mSound.Contains(name))
        {
            return mSound[name] as Snd;
        }
        return null;
    }

    public static int GetPlayCount(string name)
    {
        if (mSound.Contains(name))
        {
            return (mSound[name] as Snd).mPlayCount;
        }
        return 0;
    }

    public static void AttachSound(string name, GameObject parent)
    {
        if (mSound.Contains(name))
        {
            Snd s = mSound[name] as Snd;
            GameObject go = s.mGo;

            go.transform.parent = parent.transform;
        }
    }

    /// <summary>
    /// Destroys the object and forgets the name; a later PlaySound with the name tries Resources
    /// again.
    /// </summary>
    public static void DestroySound(string name)
    {
        if (mSound.Contains(name))
        {
            Snd s = mSound[name] as Snd;
            GameObject go = s.mGo;

            Destroy(s.mGo);
            mSound.Remove(name);
        }
    }

    /// <summary>
    /// An unknown name is treated as a Resources path: if a clip loads, it is registered at the
    /// origin and played by the recursive call; otherwise nothing happens. With useFade the volume
    /// starts at 0 and Process ramps it up; without it the current volume is kept.
    /// </summary>
    public static void PlaySound(string name, bool useFade)
    {
        if (mSound.Contains(name))
        {
            Snd s = mSound[name] as Snd;
            GameObject go = s.mGo;
            AudioSource source = go.GetComponent<AudioSource>();

            if (source)
            {
                s.mUseFadeIn = useFade;
                if (s.mUseFadeIn)
                {
                    s.mState = SoundState_FADEIN;
                    s.mFadeVal = 0.0f;
                    source.volume = 0.0f;
                }
                source.Play();
                s.mPlayCount++;
            }
        }
        else
        {
            AudioClip clip = (AudioClip)Resources.Load(name, typeof(AudioClip)) as AudioClip;
            if (clip)
            {
                CreateSound(name, clip, new Vector3());
                PlaySound(name, useFade);
            }
        }
    }

    /// <summary>
    /// Moves after playing, so a sound just loaded from Resources leaves the origin it was created
    /// at.
    /// </summary>
    public static void PlaySound(string name, Vector3 pos, bool useFade)
    {
        PlaySound(name, useFade);
        if (mSound.Contains(name))
        {
            Snd s = mSound[name] as Snd;
            GameObject go = s.mGo;
            go.transform.position = pos;
        }
    }

    /// <summary>
    /// SetVolume runs after PlaySound, so the value also becomes the fade target; while a fade
    /// runs, Process rewrites the source volume each frame.
    /// </summary>
    public static void PlaySound(string name, float volume, bool useFade)
    {
        PlaySound(name, useFade);
        SetVolume(name, volume);
    }

    public static void PlaySound(string name, Vector3 pos, float volume, bool useFade)
    {
        PlaySound(name, pos, useFade);
        SetVolume(name, volume);
    }
    
    public static void PauseSound(string name)
    {
        if (mSound.Contains(name))
        {
            Snd s = mSound[name] as Snd;
            GameObject go = s.mGo;
            AudioSource source = go.GetComponent<AudioSource>();

            source.Pause();
        }
    }
    
    /// <summary>
    /// Fades out only if fade-out is enabled and the source is playing; otherwise stops at once. A
    /// faded stop is carried out later by Process.
    /// </summary>
    public static void StopSound(string name)
    {
        if (mSound.Contains(name))
        {
            Snd s = mSound[name] as Snd;
            if (s.mUseFadeOut && s.mGo.GetComponent<AudioSource>().isPlaying)
            {
                s.mState = SoundState_FADEOUT;
                s.mFadeVal = 0.0f;
            }
            else
            {
                RealStopSound(name);
            }
        }
    }

    /// <summary>
    /// Stops at once, bypassing fades; the fade state is not reset.
    /// </summary>
    public static void RealStopSound(string name)
    {
        if (mSound.Contains(name))
        {
            Snd s = mSound[name] as Snd;
            GameObject go = s.mGo;
            AudioSource source = go.GetComponent<AudioSource>();

            source.Stop();
        }
    }

    public static void RealStopAllSound()
    {
        Snd s;
        GameObject go;
        AudioSource source;

        foreach (DictionaryEntry de in mSound)
        {
            s = de.Value as Snd;
            go = s.mGo;
            source = go.GetComponent<AudioSource>();

            source.Stop();
        }
    }
    
    /// <summary>
    /// Like PlaySound but forces looping and does not increment the play count.
    /// </summary>
    public static void PlayMusic(string name, bool useFade)
    {
        if (mSound.Contains(name))
        {
            Snd s = mSound[name] as Snd;
            GameObject go = s.mGo;
            AudioSource source = go.GetComponent<AudioSource>();

            if (source)
            {
                source.loop = true;
                s.mUseFadeIn = useFade;
                if (s.mUseFadeIn)
                {
                    s.mState = SoundState_FADEIN;
                    s.mFadeVal = 0.0f;
                    source.volume = 0.0f;
                }
                source.Play();
            }
        }
        else
        {
            AudioClip clip = (AudioClip)Resources.Load(name, typeof(AudioClip)) as AudioClip;
            if (clip)
            {
                CreateSound(name, clip, new Vector3());
                PlayMusic(name, useFade);
            }
        }
    }
    
    public static void PauseMusic(string name)
    {
        PauseSound(name);
    }
    
    public static void StopMusic(string name)
    {
        StopSound(name);
    }
    
    /// <summary>
    /// PlaySound and PlayMusic overwrite mUseFadeIn with their own useFade argument, so from here
    /// only the length takes effect.
    /// </summary>
    public static void SetFadeIn(string name, bool state, float length)
    {
        if (mSound.Contains(name))
        {
            Snd s = mSound[name] as Snd;

            s.mUseFadeIn = state;
            s.mFadeInLength = length;
        }
    }

    /// <summary>
    /// The flag set here is what StopSound consults to choose a faded stop.
    /// </summary>
    public static void SetFadeOut(string name, bool state, float length)
    {
        if (mSound.Contains(name))
        {
            Snd s = mSound[name] as Snd;

            s.mUseFadeOut = state;
            s.mFadeOutLength = length;
        }
    }

    /// <summary>
    /// Sets both the live volume and the level fades ramp to and restore.
    /// </summary>
    public static void SetVolume(string name, float volume)
    {
        if (mSound.Contains(name))
        {
            Snd s = mSound[name] as Snd;
            GameObject go = s.mGo;
            AudioSource source = go.GetComponent<AudioSource>();

            source.volume = volume;
            s.mVolume = volume;
        }
    }

    public static void SetLoop(string name, bool loop)
    {
        if (mSound.Contains(name))
        {
            Snd s = mSound[name] as Snd;
            GameObject go = s.mGo;
            AudioSource source = go.GetComponent<AudioSource>();

            source.loop = loop;
        }
    }

    public static void SetPitch(string name, float pitch)
    {
        if (mSound.Contains(name))
        {
            Snd s = mSound[name] as Snd;
            GameObject go = s.mGo;
            AudioSource source = go.GetComponent<AudioSource>();

            source.pitch = pitch;
        }
    }

    public static void SetTime(string name, float time)
    {
        if (mSound.Contains(name))
        {
            Snd s = mSound[name] as Snd;
            GameObject go = s.mGo;
            AudioSource source = go.GetComponent<AudioSource>();

            source.time = time;
        }
    }

    public static float GetLength(string name)
    {
        if (mSound.Contains(name))
        {
            Snd s = mSound[name] as Snd;
            GameObject go = s.mGo;
            AudioSource source = go.GetComponent<AudioSource>();
            AudioClip clip = source.clip;

            return clip.length;
        }
        return 0.0f;
    }

    public static bool isPlaying(string name)
    {
        if (mSound.Contains(name))
        {
            Snd s = mSound[name] as Snd;
            GameObject go = s.mGo;
            AudioSource source = go.GetComponent<AudioSource>();
            return source.isPlaying;
        }
        return false;
    }

    /// <summary>
    /// True as soon as any named sound is playing; pooled 3D sounds are not checked.
    /// </summary>
    public static bool somethingIsPlaying()
    {
        Snd s;
        GameObject go;
        AudioSource source;

        foreach (DictionaryEntry de in mSound)
        {
            s = de.Value as Snd;
            go = s.mGo;
            source = go.GetComponent<AudioSource>();

            if (source.isPlaying)
                return true;
        }
        return false;
    }

    public static GameObject GetObject(string name)
    {
        if (mSound.Contains(name))
        {
            Snd s = mSound[name] as Snd;
            return s.mGo;
        }
        return null;
    }

    public static void Play3DSound(string file, Vector3 position, float volume, float maxDistance)
    {
        AudioClip clip = (AudioClip)Resources.Load(file, typeof(AudioClip)) as AudioClip;
        Play3DSound(clip, position, volume, maxDistance);
    }

    /// <summary>
    /// Places an idle pooled source, makes it fully 3D with the given range and plays it. Because
    /// idleness is judged by isPlaying, the object rejoins the pool on its own once the clip ends.
    /// </summary>
    public static void Play3DSound(AudioClip clip, Vector3 position, float volume, float maxDistance)
    {
        GameObject pool =  GetFreeObjectInPool();
        if (pool == null)
        {
            Debug.LogWarning("Play3DSound: No more Free GameObject in Pool");
            return;
        }

        AudioSource source = pool.GetComponent<AudioSource>();
        pool.transform.position = position;
        source.spatialBlend = 1;
        source.maxDistance = maxDistance;
        source.clip = clip;
        source.volume = volume;
        source.Play();
    }

    /// <summary>
    /// Returns the first pooled object whose source is not playing. Failing that, the pool grows up
    /// to 100 objects, after which null is returned.
    /// </summary>
    static GameObject GetFreeObjectInPool()
    {
        foreach(GameObject go in mPool)
        {
            AudioSource source = go.GetComponent<AudioSource>();
            if (source != null  && source.isPlaying==false)
            {      
                return go;                
            }
        }
        if (mPool.Count < 100)
            return PoolAddObject();

        return null;
        
    }

    /// <summary>
    /// Objects are named by their index and parented under a lazily created root; rolloff is set
    /// once here, while Play3DSound sets the range on each play.
    /// </summary>
    static GameObject PoolAddObject()
    {
        GameObject go = new GameObject("PoolObject_" + mPool.Count);
        if (mRoot == null)
        {
            mRoot = new GameObject("Root_Audio");
        }
        go.transform.parent = mRoot.transform;
        AudioSource sc = go.AddComponent<AudioSource>();
        sc.spatialBlend = 1f;
        sc.rolloffMode = AudioRolloffMode.Custom;

        mPool.Add(go);

        Debug.Log("cAudio: Adding new object to pool: " + go.name);

        return go;
    }

}
