// Stand-in for the Unity engine's audio (UnityEngine namespace): not the engine; it plays no
// sound. A clip knows its length (read from the Ogg Vorbis or WAV header of its bytes) and a
// source counts its play position on Time.time, so it stops by itself at the end of the clip.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>Length in seconds; 0 when the bytes are neither Ogg Vorbis nor PCM WAV.</summary>
        public float length;

        /// <summary>True once the clip's data is there (always, for a clip made from loaded bytes).</summary>
        public bool isReadyToPlay { get { return true; } }

        internal static AudioClip FromBytes( string name, byte[] bytes )
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = ReadLength( bytes );
            return clip;
        }

        private static float ReadLength( byte[] b )
        {
            if ( b == null || b.Length < 44 )
                return 0f;
            if ( b[0] == 'O' && b[1] == 'g' && b[2] == 'g' && b[3] == 'S' )
            {
                // First page: 27-byte header, segment table, then the identification packet
                // ("\x01vorbis", version, channels, sample rate).
                int segments = b[26];
                int packet = 27 + segments;
                if ( packet + 16 > b.Length || b[packet] != 1 )
                    return 0f;
                int rate = BitConverter.ToInt32( b, packet + 12 );
                // The last page's granule position is the total number of samples per channel.
                for ( int i = b.Length - 27; i >= 0; i-- )
                {
                    if ( b[i] == 'O' && b[i + 1] == 'g' && b[i + 2] == 'g' && b[i + 3] == 'S' )
                    {
                        long samples = BitConverter.ToInt64( b, i + 6 );
                        return rate > 0 && samples > 0 ? (float)( (double)samples / rate ) : 0f;
                    }
                }
                return 0f;
            }
            if ( b[0] == 'R' && b[1] == 'I' && b[2] == 'F' && b[3] == 'F' && b[8] == 'W' && b[9] == 'A' && b[10] == 'V' && b[11] == 'E' )
            {
                int byteRate = 0;
                int pos = 12;
                while ( pos + 8 <= b.Length )
                {
                    int size = BitConverter.ToInt32( b, pos + 4 );
                    if ( b[pos] == 'f' && b[pos + 1] == 'm' && b[pos + 2] == 't' )
                        byteRate = BitConverter.ToInt32( b, pos + 16 );
                    else if ( b[pos] == 'd' && b[pos + 1] == 'a' && b[pos + 2] == 't' && b[pos + 3] == 'a' )
                        return byteRate > 0 ? (float)size / byteRate : 0f;
                    if ( size < 0 )
                        break;
                    pos += 8 + size + ( size & 1 );
                }
            }
            return 0f;
        }
    }

    /// <summary>Keeps its clip, volume and play state; plays nothing.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public int priority = 128;
        public bool loop;

        private bool playing;
        private float startedAt;
        private float pausedPosition;

        /// <summary>Playing from Play until Stop, Pause, or the end of a non-looping clip.</summary>
        public bool isPlaying
        {
            get
            {
                if ( !playing || clip == null )
                    return false;
                if ( !loop && Time.time - startedAt >= clip.length )
                    playing = false;
                return playing;
            }
        }

        public void Play()
        {
            startedAt = Time.time - pausedPosition;
            pausedPosition = 0f;
            playing = true;
        }

        public void Pause()
        {
            if ( !isPlaying )
                return;
            pausedPosition = Time.time - startedAt;
            playing = false;
        }

        public void Stop()
        {
            playing = false;
            pausedPosition = 0f;
        }
    }
}
