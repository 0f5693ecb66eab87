/*
 * Builds the token valuable at runtime and hands it to REPOLib. TryRegister looks for a template
 * valuable in three steps: the diamond resource, then any plain valuable in the tiny folder, then
 * any loaded valuable that has a Rigidbody and is not in a scene. Build clones the template under
 * a hidden holder and deletes the clone's children. It then rebuilds them in a fixed order: the
 * model parts from the embedded OBJ, two box colliders, a light with two particle systems, and
 * finally zero-value, unbreakable presets. The static state shared between calls is the lazily
 * created holder and the registered Prefab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using REPOLib.Modules;
using UnityEngine;
using UnityEngine.Rendering;

namespace FortnitePirateToken.Runtime
{
    /// <summary>
    ///     Builds and registers the pirate token valuable: the mesh is loaded from the embedded
    ///     OBJ/PNG assets, and the prefab is cloned from a vanilla valuable.
    /// </summary>
    internal static class TokenBuilder
    {
        /// <summary>
        /// Used as the clone's name, in log messages, and as the prefix for the names of the
        /// created Value and Durability presets.
        /// </summary>
        public const string Name = "Pirate Shop Token";

        /// <summary>
        /// Only used as the name of the GameObject that holds the scaled model parts.
        /// </summary>
        private const string Folder = "token";

        /// <summary>
        /// Multiplies OBJ units into world units. For example, the model height 0.0446 becomes
        /// 0.0446 × 4.5 = 0.2007.
        /// </summary>
        private const float Scale = 4.5f;

        /// <summary>
        /// Colour of the point light added in AddGlowAndSparks.
        /// </summary>
        private static readonly Color GoldLight = new Color(1f, 0.72f, 0.25f);

        // Bottom and height of the token model in OBJ units, before scaling.
        private const float ModelBottomY = -0.0305f;
        /// <summary>
        /// Drives both the collider height (0.2007 after scaling) and the glow position at half
        /// that height (0.10035).
        /// </summary>
        private const float ModelHeight = 0.0446f;

        /// <summary>
        /// Collider.sharedMaterial is read and written through reflection, and its value is only
        /// ever held as object. If GetProperty finds nothing it returns null, and the ?. calls
        /// below then skip both reading and writing.
        /// </summary>
        private static readonly PropertyInfo SharedMaterialProperty = typeof(Collider).GetProperty("sharedMaterial");
        /// <summary>
        /// Backing field for Holder; it lives for the whole session once created.
        /// </summary>
        private static GameObject _holder;

        /// <summary>The registered prefab; null until <see cref="TryRegister" /> succeeds.</summary>
        public static PrefabRef Prefab { get; private set; }

        private static Transform Holder
        {
            get
            {
                // Unity's overloaded == also treats a destroyed object as null, so a holder
                // destroyed elsewhere is simply recreated here.
                if (_holder == null)
                {
                    _holder = new GameObject("FortnitePirateToken Prefabs");
                    // Children instantiated under an inactive parent stay inactive in the
                    // hierarchy. The template clones therefore don't run Awake or Update while
                    // they sit here as prefabs.
                    _holder.SetActive(false);
                    // Keeps the holder, and the prefab clones under it, alive across scene loads.
                    UnityEngine.Object.DontDestroyOnLoad(_holder);
                }

                return _holder.transform;
            }
        }

        /// <summary>
        ///     Tries to register the token. Returns false when no template is loaded yet,
        ///     so the caller can retry once the game has one.
        /// </summary>
        public static bool TryRegister()
        {
            // A missing template is the only case that returns false and so invites a retry.
            var template = FindTemplate();
            if (template == null)
                return false;

            try
            {
                var go = Build(template);
                // Registers the built object with the single "Valuables - Generic" preset name and
                // stores REPOLib's result as Prefab.
                Prefab = Valuables.RegisterValuable(go, new List<string> { "Valuables - Generic" });
                // A null result means REPOLib declined the prefab; this is logged but not retried.
                if (Prefab == null)
                    FortnitePirateTokenPlugin.Logger.LogError("REPOLib refused to register the token prefab.");
                else
                    FortnitePirateTokenPlugin.Logger.LogInfo($"Registered '{Name}' (template '{template.name}').");
            }
            catch (Exception ex)
            {
                // Errors from Build land here, including the missing-part KeyNotFoundException and
                // the missing-ValuableObject InvalidOperationException. When that happens Prefab
                // is left unchanged.
                FortnitePirateTokenPlugin.Logger.LogError($"Failed to build '{Name}': {ex}");
            }

            // Reached whether registration succeeded, was refused or threw, so the caller stops
            // retrying once any template has been found.
            return true;
        }

        private static GameObject FindTemplate()
        {
            // The preferred template is tried by exact resource path first.
            var exact = Resources.Load<GameObject>("Valuables/01 Tiny/Valuable Diamond");
            if (exact != null)
                return exact;

            // If that fails, the first asset in the tiny-valuables folder whose root has both a
            // ValuableObject and a Rigidbody is used.
            var anyPlain = Resources.LoadAll<GameObject>("Valuables/01 Tiny").FirstOrDefault(IsPlainValuable);
            if (anyPlain != null)
                return anyPlain;

            // Fall back to loaded valuables that are not part of any scene.
            return Resources.FindObjectsOfTypeAll<ValuableObject>()
                .Where(v => !v.gameObject.scene.IsValid() && v.GetComponent<Rigidbody>() != null)
                .Select(v => v.gameObject).FirstOrDefault();
        }

        /// <summary>
        /// Checks only the root object's components, not its children.
        /// </summary>
        private static bool IsPlainValuable(GameObject go)
        {
            return go.GetComponent<ValuableObject>() != null && go.GetComponent<Rigidbody>() != null;
        }

        private static GameObject Build(GameObject template)
        {
            // The clone is parented under the inactive Holder, so it stays dormant while it is
            // rebuilt.
            var root = UnityEngine.Object.Instantiate(template, Holder);
            root.name = Name;

            // Keep the template's physics material, then replace all of its children with our own
            // model and colliders.
            var templateCollider = template.GetComponentInChildren<Collider>(true);
            // The material is read from the template rather than the clone, before the clone's
            // children are destroyed. It is null when the template has no collider at all.
            var physicsMaterial = GetPhysicsMaterial(templateCollider);
            // The children are copied into a list first so that destroying them does not disturb
            // the enumeration. DestroyImmediate removes them now rather than at the end of the
            // frame, so the lookups later in this build don't find the old parts.
            foreach (var child in root.transform.Cast<Transform>().ToList())
                UnityEngine.Object.DestroyImmediate(child.gameObject);
            // Everything new hangs under this single "Object" child of the root.
            var objectNode = new GameObject("Object").transform;
            objectNode.SetParent(root.transform, false);

            BuildVisuals(objectNode);
            BuildColliders(objectNode, physicsMaterial);
            AddGlowAndSparks(objectNode);
            // Runs after the colliders and effects exist, because it searches the whole hierarchy
            // for impact detectors and replaces the presets on the root's ValuableObject.
            ApplyValuableSettings(root);
            root.AddComponent<TokenMarker>();
            root.AddComponent<TokenReveal>();
            return root;
        }

        /// <summary>Attaches the OBJ's parts as a child so the OBJ's own units define the scale.</summary>
        private static void BuildVisuals(Transform objectNode)
        {
            // Returns meshes keyed by OBJ part name; the key set is also listed in the
            // missing-part error below.
            var meshes = ObjLoader.Load(EmbeddedAssets.ReadText("token/token.obj"), false);
            var model = new GameObject(Folder).transform;
            model.SetParent(objectNode, false);
            // The model is scaled uniformly, so each part keeps its OBJ proportions.
            model.localScale = Vector3.one * Scale;

            // Lift the model so its bottom sits at the object's origin.
            model.localPosition = new Vector3(0f, -ModelBottomY * Scale, 0f);

            // Must run before the parts are created so the gem mesh has its new UVs when it is
            // assigned. It uses the indexer, so a missing gem or gem_rim throws here before the
            // loop's own check.
            ProjectFromTop(meshes["gem"], meshes["gem_rim"]);

            // gem_rim is tinted with a plain colour; the other parts are textured.
            var parts = new (string Name, string Texture)[]
            {
                ("base", "base.png"), ("spike", "spike.png"), ("gem", "gem.png"), ("gem_rim", "")
            };
            // The parts are created in array order as children of the scaled model node.
            foreach (var (partName, texture) in parts)
            {
                // The error lists every part name the OBJ did have, to show what was loaded.
                if (!meshes.TryGetValue(partName, out var mesh))
                    throw new KeyNotFoundException($"token.obj has no part '{partName}'. Parts: "
                                                 + string.Join(", ", meshes.Keys));

                var part = new GameObject(partName);
                part.transform.SetParent(model, false);
                part.AddComponent<MeshFilter>().sharedMesh = mesh;
                // An empty texture name selects the plain brown material. Only the part named gem
                // gets the emissive variant.
                part.AddComponent<MeshRenderer>().sharedMaterial = texture.Length == 0
                    ? CreateColorMaterial(partName, new Color(0.50f, 0.28f, 0.12f))
                    : CreateMaterial(partName, texture, partName == "gem");
            }
        }

        /// <summary>
        ///     Gives the dome UVs projected from above, spread over the combined bounds of the dome
        ///     and its rim.
        /// </summary>
        private static void ProjectFromTop(Mesh dome, Mesh rim)
        {
            // The dome and rim bounds are combined so the texture spans the full width of the rim,
            // not just the dome.
            var bounds = dome.bounds;
            bounds.Encapsulate(rim.bounds);
            var vertices = dome.vertices;
            var uv = new Vector2[vertices.Length];
            // Maps x and z across the combined bounds, with both axes reversed. For example, with
            // x bounds from -1 to 1, a vertex at x = 0.5 gets u = (1 − 0.5) / 2 = 0.25, and the
            // vertex at max.x gets u = 0. Only vertices are read, so y does not affect the UVs.
            for (var i = 0; i < vertices.Length; i++)
                uv[i] = new Vector2((bounds.max.x - vertices[i].x) / bounds.size.x,
                    (bounds.max.z - vertices[i].z) / bounds.size.z);
            dome.uv = uv;
        }

        /// <summary>A plain-coloured, slightly metallic material.</summary>
        private static Material CreateColorMaterial(string name, Color color)
        {
            // Shader.Find returns null for a missing shader, so ?? moves on to the next candidate.
            var shader = Shader.Find("Standard") ?? Shader.Find("Universal Render Pipeline/Lit")
                         ?? Shader.Find("Sprites/Default");
            var material = new Material(shader) { name = name, color = color };
            // HasProperty guards let the fallback shaders, which may lack these properties, be
            // used without setting them.
            if (material.HasProperty("_Metallic")) material.SetFloat("_Metallic", 0.3f);
            if (material.HasProperty("_Glossiness")) material.SetFloat("_Glossiness", 0.5f);
            return material;
        }

        private static Material CreateMaterial(string name, string texturePath, bool glow = false)
        {
            var shader = Shader.Find("Standard") ?? Shader.Find("Universal Render Pipeline/Lit")
                         ?? Shader.Find("Sprites/Default");
            var material = new Material(shader) { name = name, color = Color.white };
            // The texture is loaded from the embedded resources under token/.
            material.mainTexture = EmbeddedAssets.LoadTexture("token/" + texturePath);
            if (material.HasProperty("_Metallic")) material.SetFloat("_Metallic", 0.3f);
            if (material.HasProperty("_Glossiness")) material.SetFloat("_Glossiness", 0.5f);
            if (glow && material.HasProperty("_EmissionColor"))
            {
                // The Standard shader only renders emission when the _EMISSION keyword is enabled.
                // The emission map reuses the main texture, so the gem glows in its own pattern at
                // 55% brightness.
                material.EnableKeyword("_EMISSION");
                material.SetTexture("_EmissionMap", material.mainTexture);
                material.SetColor("_EmissionColor", new Color(0.55f, 0.55f, 0.55f));
            }

            return material;
        }

        /// <summary>A warm point light, a soft halo and a steady drift of sparks.</summary>
        private static void AddGlowAndSparks(Transform parent)
        {
            var fx = new GameObject("Glow FX").transform;
            fx.SetParent(parent, false);
            // Centres the effects halfway up the scaled model: 0.0446 × 4.5 × 0.5 = 0.10035.
            fx.localPosition = new Vector3(0f, ModelHeight * Scale * 0.5f, 0f);

            var light = fx.gameObject.AddComponent<Light>();
            light.type = LightType.Point;
            light.color = GoldLight;
            light.range = 4f;
            light.intensity = 2f;
            // The glow casts no shadows.
            light.shadows = LightShadows.None;

            // Halo and sparks share one material and one generated texture.
            var material = CreateParticleMaterial();
            AddHalo(fx, material);
            AddSparks(fx, material);
        }

        /// <summary>
        ///     An additive particle material, using the first available shader; shaders with blend
        ///     properties are set up as transparent and additive.
        /// </summary>
        private static Material CreateParticleMaterial()
        {
            var shader = Shader.Find("Legacy Shaders/Particles/Additive")
                         ?? Shader.Find("Sprites/Default")
                         ?? Shader.Find("Particles/Standard Unlit")
                         ?? Shader.Find("Standard");
            // Logs which shader in the fallback chain was picked.
            FortnitePirateTokenPlugin.Logger.LogInfo($"Token particles use shader '{shader.name}'.");
            var material = new Material(shader) { name = "token glow", mainTexture = SoftDotTexture() };
            // Legacy particle shaders multiply by _TintColor, and 0.5 grey is their neutral tint.
            if (material.HasProperty("_TintColor")) material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
            // Blending SrcAlpha with One is additive blending. Turning ZWrite off stops
            // overlapping particles from hiding each other, and queue 3000 is Unity's Transparent
            // queue.
            if (material.HasProperty("_Mode") || material.HasProperty("_SrcBlend"))
            {
                if (material.HasProperty("_Mode")) material.SetFloat("_Mode", 4f);
                if (material.HasProperty("_SrcBlend")) material.SetFloat("_SrcBlend", (float)BlendMode.SrcAlpha);
                if (material.HasProperty("_DstBlend")) material.SetFloat("_DstBlend", (float)BlendMode.One);
                if (material.HasProperty("_ZWrite")) material.SetFloat("_ZWrite", 0f);
                material.SetOverrideTag("RenderType", "Transparent");
                material.EnableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = 3000;
            }

            return material;
        }

        private static Texture2D SoftDotTexture()
        {
            // Alpha falls off with the square of the distance from the centre, measured in radii.
            // A pixel 16 pixels from the centre has d = 0.5 and alpha 0.25, while pixels a full
            // radius or more away, such as the corners, get 0.
            const int size = 64;
            var texture = new Texture2D(size, size, TextureFormat.RGBA32, false)
            {
                name = "soft dot", wrapMode = TextureWrapMode.Clamp
            };
            var pixels = new Color[size * size];
            for (var y = 0; y < size; y++)
                for (var x = 0; x < size; x++)
                {
                    var dist = Vector2.Distance(new Vector2(x + 0.5f, y + 0.5f),
                                   new Vector2(size / 2f, size / 2f)) / (size / 2f);
                    var alpha = Mathf.Clamp01(1f - dist);
                    alpha *= alpha;
                    pixels[y * size + x] = new Color(1f, 1f, 1f, alpha);
                }

            texture.SetPixels(pixels);
            // No mipmaps are generated, and the texture is made unreadable, which drops its
            // CPU-side pixel copy after upload.
            texture.Apply(false, true);
            return texture;
        }

        /// <summary>Fades in to <paramref name="peakAlpha" /> at mid-life and back out.</summary>
        private static Gradient FadeInOut(Color color, float peakAlpha)
        {
            // The colour stays constant; only the alpha ramps from 0 up to the peak at half life
            // and back to 0.
            var gradient = new Gradient();
            gradient.colorKeys = new[]
            {
                new GradientColorKey(color, 0f), new GradientColorKey(color, 1f)
            };
            gradient.alphaKeys = new[]
            {
                new GradientAlphaKey(0f, 0f), new GradientAlphaKey(peakAlpha, 0.5f), new GradientAlphaKey(0f, 1f)
            };
            return gradient;
        }

        private static void AddHalo(Transform parent, Material material)
        {
            var go = new GameObject("Halo");
            go.transform.SetParent(parent, false);
            var particles = go.AddComponent<ParticleSystem>();
            // The new system is stopped and cleared so it is configured while idle; Play at the
            // end starts it with these settings.
            particles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

            var main = particles.main;
            main.loop = true;
            main.playOnAwake = true;
            // Local simulation keeps the halo attached to the token as it moves.
            main.simulationSpace = ParticleSystemSimulationSpace.Local;
            // With zero speed and the shape disabled, each halo particle stays at the emitter. Two
            // per second that live two seconds each keeps about four alive, within the cap of 8.
            main.startLifetime = 2f;
            main.startSpeed = 0f;
            main.startSize = 1.7f;
            main.startColor = new ParticleSystem.MinMaxGradient(new Color(1f, 0.75f, 0.30f, 1f));
            main.maxParticles = 8;

            var emission = particles.emission;
            emission.rateOverTime = 2f;

            var shape = particles.shape;
            shape.enabled = false;

            var color = particles.colorOverLifetime;
            color.enabled = true;
            // The halo peaks at only 30% alpha, so it reads as a faint glow.
            color.color = FadeInOut(Color.white, 0.3f);

            var renderer = go.GetComponent<ParticleSystemRenderer>();
            renderer.sharedMaterial = material;
            renderer.renderMode = ParticleSystemRenderMode.Billboard;
            particles.Play();
        }

        private static void AddSparks(Transform parent, Material material)
        {
            var go = new GameObject("Sparks");
            go.transform.SetParent(parent, false);

            // Point the emitter cone upwards; the sparks are simulated in world space so they
            // drift off on their own once emitted.
            go.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
            var particles = go.AddComponent<ParticleSystem>();
            particles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

            var main = particles.main;
            main.loop = true;
            main.playOnAwake = true;
            // World space lets emitted sparks stay behind when the token is carried.
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            main.startLifetime = new ParticleSystem.MinMaxCurve(0.9f, 1.8f);
            main.startSpeed = new ParticleSystem.MinMaxCurve(0.15f, 0.55f);
            main.startSize = new ParticleSystem.MinMaxCurve(0.03f, 0.07f);
            main.startColor = new ParticleSystem.MinMaxGradient(new Color(1f, 0.92f, 0.55f, 1f),
                new Color(1f, 0.6f, 0.15f, 1f));
            main.gravityModifier = -0.03f; // Buoyant, rather than a fountain.
            // Twenty per second that live at most 1.8 seconds each is at most about 36 alive, well
            // under 80.
            main.maxParticles = 80;

            var emission = particles.emission;
            emission.rateOverTime = 20f;

            var shape = particles.shape;
            shape.enabled = true;
            shape.shapeType = ParticleSystemShapeType.Cone;
            // A 25° cone with a 0.4 base radius spreads the sparks across the token's footprint.
            shape.angle = 25f;
            shape.radius = 0.4f;
            // Emit from the whole cone base rather than only its edge.
            shape.radiusThickness = 1f;

            var noise = particles.noise;
            noise.enabled = true;
            noise.strength = 0.15f;
            noise.frequency = 1.5f;

            // Shrink linearly over their lifetime.
            var size = particles.sizeOverLifetime;
            size.enabled = true;
            // The curve scales each start size from 1× at birth down to 0 at death.
            size.size = new ParticleSystem.MinMaxCurve(
                1f, AnimationCurve.Linear(0f, 1f, 1f, 0f));

            var color = particles.colorOverLifetime;
            color.enabled = true;
            // Sparks reach full alpha at mid-life, unlike the halo's 0.3.
            color.color = FadeInOut(Color.white, 1f);

            var renderer = go.GetComponent<ParticleSystemRenderer>();
            renderer.sharedMaterial = material;
            renderer.renderMode = ParticleSystemRenderMode.Billboard;
            particles.Play();
        }

        private static object GetPhysicsMaterial(Collider collider)
        {
            // Returns null when there is no collider or the property was not found.
            return collider == null ? null : SharedMaterialProperty?.GetValue(collider);
        }

        /// <summary>
        ///     Two crossed boxes: the second is turned 45 degrees and has a smaller footprint.
        /// </summary>
        private static void BuildColliders(Transform objectNode, object physicsMaterial)
        {
            // NameToLayer returns -1 for an unknown layer; in that case the colliders fall back to
            // layer 0.
            var layer = LayerMask.NameToLayer("PhysGrabObject");

            // The model's scaled height.
            const float height = ModelHeight * Scale;
            // The footprint is 0.8325 and the height is the scaled model height of 0.2007.
            var size = new Vector3(0.8325f, height, 0.8325f);
            for (var i = 0; i < 2; i++)
            {
                // Unity throws when a tag is assigned that the project does not define.
                var go = new GameObject($"Valuable Collider ({i})")
                {
                    layer = layer == -1 ? 0 : layer, tag = "Phys Grab Object"
                };
                go.transform.SetParent(objectNode, false);
                // Collider 0 is unrotated and collider 1 is turned 45° about Y.
                go.transform.localRotation = Quaternion.Euler(0f, 45f * i, 0f);
                var box = go.AddComponent<BoxCollider>();
                // The second box's footprint is 0.8325 × 0.8 = 0.666.
                box.size = i == 0 ? size : new Vector3(size.x * 0.8f, size.y, size.z * 0.8f);
                // Centring at half height puts each box's bottom at the origin, where the lifted
                // model's bottom sits.
                box.center = new Vector3(0f, size.y / 2f, 0f);
                go.AddComponent<PhysGrabObjectBoxCollider>();
                if (physicsMaterial != null)
                    SharedMaterialProperty?.SetValue(box, physicsMaterial);
                // The IDs 0 and 1 follow the loop index, so each collider gets a distinct id.
                go.AddComponent<PhysGrabObjectCollider>().colliderID = i;
            }
        }

        private static void ApplyValuableSettings(GameObject root)
        {
            // This is thrown when the template's root lacks a ValuableObject; TryRegister catches
            // it.
            var valuable = root.GetComponent<ValuableObject>()
                           ?? throw new InvalidOperationException("Template has no ValuableObject.");

            // The token itself has no value.
            var value = ScriptableObject.CreateInstance<Value>();
            value.name = Name + " value";
            value.valueMin = 0f;
            value.valueMax = 0f;
            // These runtime-created assets aren't referenced by any loaded asset, so this flag
            // keeps an unused-asset unload from destroying them.
            value.hideFlags = HideFlags.DontUnloadUnusedAsset;
            valuable.valuePreset = value;

            // Not fragile.
            var durability = ScriptableObject.CreateInstance<Durability>();
            durability.name = Name + " durability";
            durability.fragility = 0f;
            durability.durability = 100f;
            durability.hideFlags = HideFlags.DontUnloadUnusedAsset;
            valuable.durabilityPreset = durability;

            // Do not break when thrown around.
            foreach (var detector in root.GetComponentsInChildren<PhysGrabObjectImpactDetector>(true))
                detector.destroyDisable = true;

            // Each lookup falls back to the template's own preset when the named one is not found.
            valuable.physAttributePreset = PresetLibrary.Find<PhysAttribute>("phys", "PhysAttribute Medium")
                                           ?? valuable.physAttributePreset;
            valuable.audioPreset = PresetLibrary.Find<PhysAudio>("audio", "PhysAudio - Gem Burger")
                                   ?? valuable.audioPreset;
            // Sets the clone's volume type to Big.
            valuable.volumeType = ValuableVolume.Type.Big;

            // Warm gold particle colours.
            valuable.particleColors = new Gradient
            {
                colorKeys = new[]
                {
                    new GradientColorKey(new Color(0.95f, 0.60f, 0.15f), 0f),
                    new GradientColorKey(new Color(0.55f, 0.30f, 0.10f), 1f)
                },
                alphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) },
                mode = GradientMode.Fixed
            };
        }
    }
}
