// A small working replacement for REPOLib's valuable registration: it wraps a valuable prefab in a
// PrefabRef and records it under the level presets it is given.
using System.Collections.Generic;
using UnityEngine;

namespace REPOLib.Modules
{
    public static class Valuables
    {
        private static readonly Dictionary<string, List<PrefabRef>> ByPreset = new Dictionary<string, List<PrefabRef>>();

        /// <summary>A PrefabRef for a prefab with a ValuableObject; null for anything else.</summary>
        public static PrefabRef RegisterValuable(GameObject prefab, List<string> presets)
        {
            if (prefab == null || prefab.GetComponent<ValuableObject>() == null) return null;
            var reference = new PrefabRef(prefab.name, prefab);
            foreach (string preset in presets)
            {
                if (!ByPreset.TryGetValue(preset, out var list)) ByPreset[preset] = list = new List<PrefabRef>();
                list.Add(reference);
            }
            return reference;
        }

        /// <summary>The valuables registered under a level preset, in registration order.</summary>
        public static IReadOnlyList<PrefabRef> GetValuables(string preset)
            => ByPreset.TryGetValue(preset, out var list) ? list : new List<PrefabRef>();
    }
}
