// Stand-in for the game's RoR2 types and its DynamicBone component: the catalog, skin, model and
// language types that the plugin, the DynamicSkins code and the host call. SkinDef.Apply plays the
// game's part plainly on the objects that the skin names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
    public class ResourceAvailability
    {
        private Action onAvailable;
        private bool available;

        public void CallWhenAvailable(Action callback)
        {
            if (available)
                callback();
            else
                onAvailable += callback;
        }

        public void MakeAvailable()
        {
            available = true;
            var callbacks = onAvailable;
            onAvailable = null;
            callbacks?.Invoke();
        }
    }

    public static class BodyCatalog
    {
        private static GameObject[] bodyPrefabs = new GameObject[0];

        public static readonly ResourceAvailability availability = new ResourceAvailability();

        public static void SetBodyPrefabs(GameObject[] newBodyPrefabs) => bodyPrefabs = newBodyPrefabs;

        public static GameObject FindBodyPrefab(string bodyName) => bodyPrefabs.FirstOrDefault(b => b.name == bodyName);
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins = new SkinDef[0];

        public void ApplySkin(int skinIndex) => skins[skinIndex].Apply(gameObject);
    }

    public class UnlockableDef : ScriptableObject { }

    public class SkinDef : ScriptableObject
    {
        public SkinDefParams skinDefParams;
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins;
        public UnlockableDef unlockableDef;

        /// <summary>
        /// Sets the activations, materials and meshes that the params name. Never inlined, so that
        /// a hook on it catches every call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Apply(GameObject modelObject)
        {
            // This stub reads only these three arrays and ignores baseSkins and lightReplacements,
            // while the game's SkinDef also merges base skins and replaces lights.
            foreach (var activation in skinDefParams.gameObjectActivations)
                activation.gameObject.SetActive(activation.shouldActivate);
            foreach (var rendererInfo in skinDefParams.rendererInfos)
                rendererInfo.renderer.sharedMaterial = rendererInfo.defaultMaterial;
            foreach (var meshReplacement in skinDefParams.meshReplacements)
                ((SkinnedMeshRenderer)meshReplacement.renderer).sharedMesh = meshReplacement.mesh;
        }
    }

    public class SkinDefParams : ScriptableObject
    {
        public GameObjectActivation[] gameObjectActivations = new GameObjectActivation[0];
        public CharacterModel.RendererInfo[] rendererInfos = new CharacterModel.RendererInfo[0];
        public MeshReplacement[] meshReplacements = new MeshReplacement[0];
        public CharacterModel.LightInfo[] lightReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;

        public struct GameObjectActivation
        {
            public GameObject gameObject;
            public bool shouldActivate;
            public bool spawnPrefabOnModelObject;
        }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct MinionSkinReplacement { }
        public struct ProjectileGhostReplacement { }
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }

        public struct LightInfo { }
    }

    public class Language
    {
        private readonly Dictionary<string, string> ownStrings;
        private Dictionary<string, string> stringsByToken = new Dictionary<string, string>();

        public Language(string name, Dictionary<string, string> ownStrings)
        {
            this.name = name;
            this.ownStrings = ownStrings;
        }

        public string name { get; }

        /// <summary>
        /// Reloads the language's own strings over whatever was set before. Never inlined, so
        /// that a hook on it catches every call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStrings() => stringsByToken = new Dictionary<string, string>(ownStrings);

        public void SetStringByToken(string token, string localizedString) => stringsByToken[token] = localizedString;

        public string GetLocalizedStringByToken(string token) => stringsByToken.TryGetValue(token, out var text) ? text : token;
    }
}

/// <summary>
/// The stub keeps only the fields the DynamicSkins code sets and runs no simulation, while the
/// game's DynamicBone also has colliders and update settings and moves its bones each frame.
/// </summary>
public class DynamicBone : MonoBehaviour
{
    public Transform m_Root;
    public float m_Damping;
    public AnimationCurve m_DampingDistrib;
    public float m_Elasticity;
    public AnimationCurve m_ElasticityDistrib;
    public float m_Stiffness;
    public AnimationCurve m_StiffnessDistrib;
    public float m_Inert;
    public AnimationCurve m_InertDistrib;
    public float m_Radius;
    public AnimationCurve m_RadiusDistrib;
    public float m_EndLength;
    public Vector3 m_EndOffset;
    public Vector3 m_Gravity;
    public Vector3 m_Force;
    public List<Transform> m_Exclusions;
    public FreezeAxis m_FreezeAxis;

    public enum FreezeAxis
    {
        None,
        X,
        Y,
        Z
    }
}
