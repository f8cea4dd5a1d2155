// Stand-in for Plugin.SimpleAudioPlayer: there is no sound device here, so each Play records the loaded file
// name in CrossSimpleAudioPlayer.Played for the host or a test to see.
using System.Collections.Generic;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer
    {
        bool Load(string fileName);

        void Play();
    }

    public static class CrossSimpleAudioPlayer
    {
        public static readonly List<string> Played = new List<string>();

        public static ISimpleAudioPlayer CreateSimpleAudioPlayer()
        {
            return new RecordingAudioPlayer();
        }

        class RecordingAudioPlayer : ISimpleAudioPlayer
        {
            string loaded;

            public bool Load(string fileName)
            {
                loaded = fileName;
                return true;
            }

            public void Play()
            {
                if (loaded == null)
                    return;
                lock (Played)
                    Played.Add(loaded);
            }
        }
    }
}
