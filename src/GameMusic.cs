using UnityEngine;
using System.Collections;

/// <summary>
/// One music track loaded into its own pooled audio object. It fades in from FadeInPercent by
/// FadeInIncrement on each EnsurePlaying, a pause drops it back to a lower percent so playing on
/// fades in again, and it counts as finished once it has played to its end.
/// </summary>
public class GameMusic
{
    public static int LoadedMusicWWWs = 0;
    public static int LoadedMusicWWWErrors = 0;
    /// <summary>
    /// The track as MusicTypeData lists it; those paths are already built on
    /// Configuration.CurrentDirectory, so it is also the file that is loaded.
    /// </summary>
    public string PartialFilename = "";
    public string FullFilename = "";
    public readonly MusicType MusicType;
    public AudioClip Clip = null;
    public GameObject SourceObject = null;
    public AudioSource Source = null;
    public WWW www = null;

    public float FadeInPercent = 0f;
    public float FadeInIncrement = 0f;

    public bool HasStarted = false;
    public bool IsPaused = false;

    public GameMusic( string PartialFilename, MusicType MusicType, float FadeInPercent, float FadeInIncrement )
    {
        this.PartialFilename = PartialFilename;
        this.FullFilename = PartialFilename;
        this.MusicType = MusicType;
        this.FadeInPercent = FadeInPercent;
        this.FadeInIncrement = FadeInIncrement;

        // As with ambient tracks: after a pthread error, or without the file, nothing loads and
        // every later call returns early.
        if ( Game.HasHadPThreadError ) {
            Destroy();
        } else if ( !System.IO.File.Exists( FullFilename ) )
            ZenmevelDebugging.TellTheDeveloper( "Missing music file: " + FullFilename );
        else
            MainCameraLogic.Instance.StartCoroutine( LoadMusicAsyncInner() );
    }

    /// <summary>
    /// Runs as a coroutine on the main camera. A failed load tears the track down, which also
    /// lowers the in-progress WWW count raised here.
    /// </summary>
    IEnumerator LoadMusicAsyncInner()
    {
        www = new WWW( "file://" + FullFilename );
        LoadedMusicWWWs++;

        Game.Instance.inProgressWWWCount++;
        yield return www;

        if ( www == null ) {
            LoadedMusicWWWErrors++;
            Destroy();
        } else if ( www.error == "" || www.error == null ) {
            Clip = www.GetAudioClip( false );

            SourceObject = (GameObject)Object.Instantiate( Game.Instance.musicObj );
            Game.Instance.audioObjects.Add( SourceObject );
            Source = (AudioSource)SourceObject.GetComponent( "AudioSource" );
            Source.clip = Clip;
            Source.priority = 0;
            // Not looping: the game picks the next track once this one has finished.
            Source.loop = false;
        } else {
            ZenmevelDebugging.ZenmevelDebugLog( www.error, Verbosity.Displayed );
            LoadedMusicWWWErrors++;
            Destroy();
        }
    }

    bool CheckBeforeUse()
    {
        if ( Source == null || Source.clip == null || Source.clip.isReadyToPlay == false )
            return false;
        return true;
    }

    /// <summary>
    /// Adds one increment per call and caps at 1: from 0.2 by 0.005 full volume is reached after
    /// 160 calls.
    /// </summary>
    public void IncrementFadeIn()
    {
        if ( FadeInPercent >= 1f )
            return;

        FadeInPercent += FadeInIncrement;
        if ( FadeInPercent > 1f )
            FadeInPercent = 1f;
    }

    /// <summary>
    /// Called every frame while music should sound: starts the track once, resumes it after a
    /// pause, and keeps fading it in. A track that has played to its end is not started again.
    /// </summary>
    public void EnsurePlaying()
    {
        if ( !CheckBeforeUse() )
            return;

        IncrementFadeIn();
        SetVolume();

        if ( !HasStarted || IsPaused ) {
            HasStarted = true;
            IsPaused = false;
            if ( !Source.isPlaying )
                Source.Play();
        }
    }

    /// <summary>
    /// The player's music volume scaled by the fade: a setting of 0.7 at 20% fade gives 0.14.
    /// </summary>
    public void SetVolume()
    {
        float newVal = Game.Instance.GameSettings.EffectiveMusicVolume * FadeInPercent;
        if ( Source.volume != newVal )
            Source.volume = newVal;
    }

    /// <summary>
    /// True once the track was started and has stopped by itself; a paused track has not finished.
    /// </summary>
    public bool HasFinishedPlaying
    {
        get {
            if ( !CheckBeforeUse() )
                return false;

            if ( !HasStarted || IsPaused )
                return false;

            return !Source.isPlaying;
        }
    }

    /// <summary>
    /// The fade percent is stored even when nothing can play yet. Only a playing track is paused.
    /// </summary>
    public void Pause( float FadeInPercent )
    {
        this.FadeInPercent = FadeInPercent;
        if ( !CheckBeforeUse() )
            return;

        if ( !Source.isPlaying )
            return;
        SetVolume();
        Source.Pause();
        IsPaused = true;
    }

    public void Stop()
    {
        if ( !CheckBeforeUse() )
            return;

        if ( !Source.isPlaying )
            return;
        Source.Stop();
    }

    /// <summary>
    /// Tears down in dependency order, like an ambient track; calling it twice is harmless.
    /// </summary>
    public void Destroy()
    {
        try {
            Stop();
        } catch { }
        if ( Clip != null ) {
            Object.Destroy( Clip );
            Clip = null;
        }
        if ( Source != null ) {
            Object.Destroy( Source );
            Source = null;
        }
        if ( SourceObject != null ) {
            Game.Instance.audioObjects.Remove( SourceObject );
            Object.Destroy( SourceObject );
            SourceObject = null;
        }
        if ( www != null ) {
            try {
                www.Dispose();
            } catch { }
            Game.Instance.inProgressWWWCount--;
            www = null;
        }
    }
}
