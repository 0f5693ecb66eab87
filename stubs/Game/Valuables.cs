// Stand-in for the game's valuable classes: the prefab reference, the valuable object and its
// presets, and the grab and collider components that a valuable carries. Plain holders of the
// fields the plugin reads and sets.
using UnityEngine;

public class PrefabRef
{
    public PrefabRef(string prefabName, GameObject prefab)
    {
        PrefabName = prefabName;
        Prefab = prefab;
    }

    public string PrefabName { get; }
    public GameObject Prefab { get; }
}

public class Value : ScriptableObject
{
    public float valueMin;
    public float valueMax;
}

public class Durability : ScriptableObject
{
    public float fragility;
    public float durability;
}

public class PhysAttribute : ScriptableObject { }

public class PhysAudio : ScriptableObject { }

public class ValuableVolume : MonoBehaviour
{
    public enum Type { Tiny, Small, Medium, Big, Wide, Tall, VeryTall }
}

public class ValuableObject : MonoBehaviour
{
    public Value valuePreset;
    public Durability durabilityPreset;
    public PhysAttribute physAttributePreset;
    public PhysAudio audioPreset;
    public ValuableVolume.Type volumeType;
    public Gradient particleColors;
}

public class PhysGrabObject : MonoBehaviour
{
    /// <summary>True while this machine's player holds the object.</summary>
    public bool grabbedLocal;
}

public class PhysGrabObjectImpactDetector : MonoBehaviour
{
    public bool destroyDisable;
}

public class PhysGrabObjectBoxCollider : MonoBehaviour { }

public class PhysGrabObjectCollider : MonoBehaviour
{
    public int colliderID;
}
