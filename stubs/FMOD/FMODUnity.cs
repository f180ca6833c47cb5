// Stand-in for FMOD Studio's Unity integration (namespace FMODUnity): creates event instances and hands out buses.
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        // Stand-in: every instance created and not released yet.
        public static readonly List<EventInstance> Instances = new List<EventInstance>();

        private static readonly Dictionary<string, Bus> _buses = new Dictionary<string, Bus>();

        static RuntimeManager()
        {
            EngineHost.OnReset += () =>
            {
                Instances.Clear();
                _buses.Clear();
            };
        }

        public static EventInstance CreateInstance(string path)
        {
            var instance = new EventInstance { path = path };
            Instances.Add(instance);
            return instance;
        }

        // The same bus for the same path.
        public static Bus GetBus(string path)
        {
            Bus bus;
            if (!_buses.TryGetValue(path, out bus))
                _buses[path] = bus = new Bus();
            return bus;
        }
    }

    public static class RuntimeUtils
    {
        public static ATTRIBUTES_3D To3DAttributes(this UnityEngine.Vector3 pos)
        {
            return new ATTRIBUTES_3D { position = new VECTOR { x = pos.x, y = pos.y, z = pos.z } };
        }
    }
}
