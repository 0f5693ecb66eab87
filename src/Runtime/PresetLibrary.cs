using System.Linq;
using UnityEngine;

namespace FortnitePirateToken.Runtime
{
    /// <summary>
    ///     Finds a game preset by name: live instances first, then the assets under the given
    ///     resources folder.
    /// </summary>
    internal static class PresetLibrary
    {
        public static T Find<T>(string resourcesFolder, string name) where T : Object
        {
            // Null when neither search finds the name. With duplicate names, the first match is
            // returned.
            var live = Resources.FindObjectsOfTypeAll<T>().FirstOrDefault(p => p.name == name);
            if (live != null)
                return live;

            return Resources.LoadAll<T>(resourcesFolder).FirstOrDefault(p => p.name == name);
        }
    }
}
