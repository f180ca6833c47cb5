// Stand-in for FMOD Studio's C# wrapper (1.08 style), namespaces FMOD and FMOD.Studio. It plays nothing: an event
// instance keeps its path, whether it plays, its parameters and its 3D position; a bus keeps its volume.
using System.Collections.Generic;

namespace FMOD
{
    public enum RESULT
    {
        OK
    }

    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public enum PLAYBACK_STATE
    {
        PLAYING,
        STOPPED
    }

    public class EventInstance
    {
        // Stand-in: the event path it was created for, and whether it plays (between start and stop).
        public string path;
        public bool isPlaying;

        private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();
        private readonly Dictionary<int, float> _parametersByIndex = new Dictionary<int, float>();

        public RESULT start()
        {
            isPlaying = true;
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            isPlaying = false;
            return RESULT.OK;
        }

        public RESULT release()
        {
            FMODUnity.RuntimeManager.Instances.Remove(this);
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            return RESULT.OK;
        }

        public RESULT setParameterValue(string name, float value)
        {
            _parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT getParameterValue(string name, out float value)
        {
            _parameters.TryGetValue(name, out value);
            return RESULT.OK;
        }

        public RESULT setParameterValueByIndex(int index, float value)
        {
            _parametersByIndex[index] = value;
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = isPlaying ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }
    }

    public class Bus
    {
        // Stand-in: the volume last set (1 at first).
        public float volume = 1f;

        public RESULT setVolume(float volume)
        {
            this.volume = volume;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume, out float finalvolume)
        {
            volume = this.volume;
            finalvolume = this.volume;
            return RESULT.OK;
        }
    }
}
