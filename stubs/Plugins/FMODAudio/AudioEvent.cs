// Stand-in for the FMOD audio SDK (FMODAudio): an audio event instance as plain state (nothing is played).
using System.Collections.Generic;

namespace FMODAudio
{
    public class AudioEvent
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public AudioEvent(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public bool IsPlaying { get; private set; }

        public float Volume { get; set; } = 1f;

        public void Play()
        {
            IsPlaying = true;
        }

        public void Stop()
        {
            IsPlaying = false;
        }

        public void SetParameter(string name, float value)
        {
            parameters[name] = value;
        }

        public float GetParameter(string name)
        {
            float value;
            return parameters.TryGetValue(name, out value) ? value : 0f;
        }
    }
}
