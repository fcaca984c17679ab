using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One ambient sound file loaded from the Sounds folder into its own pooled audio object, with a
/// fade-in percent it steps in coordination with other tracks.
/// </summary>
public class GameAmbientTrack
{
    
    public static int LoadedAmbientWWWs = 0;
    public static int LoadedAmbientWWWErrors = 0;
    public string PartialFilename = "";
    public string FullFilename = "";
    public AudioClip Clip = null;
    public GameObject SourceObject = null;
    public AudioSource Source = null;
    public WWW www = null;

    public float FadeInPercent = 0f; //this is used to fade in the track in coordination with other tracks
    public float FadeInIncrement = 0f; //this is used to fade in the track in coordination with other tracks

    public bool HasStarted = false;
    public bool IsPaused = false;

    public GameAmbientTrack( string PartialFilename, float FadeInPercent, float FadeInIncrement )
    {
        this.PartialFilename = PartialFilename;
        FullFilename = Configuration.CurrentDirectory + "/Sounds/" + this.PartialFilename + ".ogg";
        this.FadeInPercent = FadeInPercent;
        this.FadeInIncrement = FadeInIncrement;

        // After a pthread error no load is started and the track tears itself down at once, so
        // Clip and Source stay null and every later call returns early.
        if(Game.HasHadPThreadError) {
            Destroy();
        } else if(!System.IO.File.Exists( FullFilename ))
            ZenmevelDebugging.TellTheDeveloper("Missing ambient sounds file: "+FullFilename);
        else
            MainCameraLogic.Instance.StartCoroutine( LoadMusicAsyncInner() );
    }
    
    /// <summary>
    /// Runs as a coroutine on the main camera. Every exit path that fails calls Destroy, which also
    /// decrements the in-progress WWW count raised below.
    /// </summary>
    IEnumerator LoadMusicAsyncInner()
    {        
        //begin loading the asset
        www = new WWW("file://" + FullFilename);
        LoadedAmbientWWWs++;

        // This count is only decremented in Destroy, so a track that loads without error keeps it
        // raised until it is destroyed.
        Game.Instance.inProgressWWWCount++;
        //wait until the asset is loaded
        yield return www;        

        //get a reference to the loaded data
        if(www == null) {
            LoadedAmbientWWWErrors++;
            Destroy();
        } else if (www.error == "" || www.error == null)
        {
            //assign the clip
            Clip = www.GetAudioClip(false);
            
            //create the source and assign the needed attributes
            SourceObject = (GameObject)Object.Instantiate(Game.Instance.musicObj);
            // The spawned object is registered here so Destroy can remove it from the same list
            // again.
            Game.Instance.audioObjects.Add(SourceObject);
            Source = (AudioSource)SourceObject.GetComponent("AudioSource");
            Source.clip = Clip;
            Source.priority = 0;
            // Non-looping on purpose: HasCompleted relies on the source stopping by itself at the
            // end of the clip.
            Source.loop = false;
        }
        else
        {
            ZenmevelDebugging.ZenmevelDebugLog(www.error, Verbosity.Displayed);
            LoadedAmbientWWWErrors++;
            Destroy();
        }
    }

    /// <summary>
    /// Guards every playback call until the coroutine has built the source and the clip can play;
    /// before that all public calls are no-ops.
    /// </summary>
    bool CheckBeforeUse() {
        if (Source == null || Source.clip == null || Source.clip.isReadyToPlay == false)
            return false;
        return true;
    }

    /// <summary>
    /// Adds one increment per call and caps at 1. For example, an increment of 0.3 from 0 gives
    /// 0.3, 0.6, 0.9, then 1.0.
    /// </summary>
    public void IncrementFadeIn() {
        if (FadeInPercent >= 1f)
            return;

        FadeInPercent += FadeInIncrement;
        if (FadeInPercent > 1f)
            FadeInPercent = 1f;
    }

    public void EnsurePlaying() {
        if (!CheckBeforeUse())
            return;

        // Play is attempted once, and again only to resume after Pause; a track that has played
        // to its end is not started again.
        if (HasStarted && !IsPaused)
            return;
        HasStarted = true;
        IsPaused = false;

        IncrementFadeIn(); //don't want to start at zero volume due to a logic error somewhere
        SetVolume();
        if (!Source.isPlaying)
            Source.Play();
    }

    public void SetVolume() {
        float newVal = 0f;
        // Volume follows the player's voice track setting scaled by 1.4, so a setting of 0.5 gives
        // 0.7. FadeInPercent then scales that value.
        newVal = Game.Instance.GameSettings.EffectiveVoiceTrackVolume * 1.4f * FadeInPercent;
        if (Source.volume != newVal)
            Source.volume = newVal;
    }

    /// <summary>
    /// True only once the track has been started and its source is no longer playing; a track not
    /// yet loaded or started, or paused, never counts as completed.
    /// </summary>
    public bool HasCompleted {
        get {
            if (!CheckBeforeUse())
                return false;

            if (!HasStarted || IsPaused)
                return false;

            if (!Source.isPlaying)
                return true;

            return false;
        }
    }

    /// <summary>
    /// The fade percent is stored even when nothing can play yet, so it is kept for the next start.
    /// </summary>
    public void Pause(float FadeInPercent) {
        this.FadeInPercent = FadeInPercent;
        if (!CheckBeforeUse())
            return;

        if (!Source.isPlaying)
            return;
        SetVolume();
        Source.Pause();
        IsPaused = true;
    }

    public void Stop() {        
        if (!CheckBeforeUse())
            return;

        if (!Source.isPlaying)
            return;
        Source.Stop();
    }

    /// <summary>
    /// Tears down in dependency order: stop playback, release the clip, the source component, the
    /// pooled object, and finally the request and its in-progress count. Each step nulls its field,
    /// so calling this twice is harmless.
    /// </summary>
    public void Destroy() {
        try {
            Stop();
        } catch { }
        if (Clip != null) {
            Object.Destroy(Clip);
            Clip = null;
        }
        if (Source != null) {
            Object.Destroy(Source);
            Source = null;
        }
        if (SourceObject != null) {
            Game.Instance.audioObjects.Remove( SourceObject );
            Object.Destroy(SourceObject);
            SourceObject = null;
        }
        if (www != null) {
            try {
                www.Dispose();
            } catch { }
            Game.Instance.inProgressWWWCount--;
            www = null;
        }
    }
}
