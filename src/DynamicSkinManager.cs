using BepInEx.Logging;
using RoR2;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RuneFoxMods.DynamicSkins
{
    /// <summary>
    /// One accessory of a skin: a prefab from the bundle, hung on the model's bone of boneName.
    /// </summary>
    public class Modification
    {
        public readonly string prefabName;
        public readonly string boneName;
        public readonly GameObject prefab;
        public DynamicBoneData dynamicBoneData;

        public Modification(string prefabName, string boneName, string bodyName, string skinNameToken, int key, bool affectsBaseModel, AssetBundle assetBundle)
        {
            this.prefabName = prefabName;
            this.boneName = boneName;
            prefab = assetBundle.LoadAsset<GameObject>(prefabName);
        }
    }

    /// <summary>
    /// The values of a DynamicBone in DynamicBone's own order. Bones are held by name, because
    /// they are only found inside each attached instance.
    /// </summary>
    public class DynamicBoneData
    {
        public readonly string m_Root;
        public readonly float m_Damping;
        public readonly AnimationCurve m_DampingDistrib;
        public readonly float m_Elasticity;
        public readonly AnimationCurve m_ElasticityDistrib;
        public readonly float m_Stiffness;
        public readonly AnimationCurve m_StiffnessDistrib;
        public readonly float m_Inert;
        public readonly AnimationCurve m_InertDistrib;
        public readonly float m_Radius;
        public readonly AnimationCurve m_RadiusDistrib;
        public readonly float m_EndLength;
        public readonly Vector3 m_EndOffset;
        public readonly Vector3 m_Gravity;
        public readonly Vector3 m_Force;
        public readonly List<DynamicBoneColliderData> m_Colliders;
        public readonly List<string> m_Exclusions;
        public readonly DynamicBone.FreezeAxis m_FreezeAxis;

        public DynamicBoneData(string root, float damping, AnimationCurve dampingDistrib, float elasticity, AnimationCurve elasticityDistrib,
            float stiffness, AnimationCurve stiffnessDistrib, float inert, AnimationCurve inertDistrib, float radius, AnimationCurve radiusDistrib,
            float endLength, Vector3 endOffset, Vector3 gravity, Vector3 force, List<DynamicBoneColliderData> colliders, List<string> exclusions,
            DynamicBone.FreezeAxis freezeAxis)
        {
            m_Root = root;
            m_Damping = damping;
            m_DampingDistrib = dampingDistrib;
            m_Elasticity = elasticity;
            m_ElasticityDistrib = elasticityDistrib;
            m_Stiffness = stiffness;
            m_StiffnessDistrib = stiffnessDistrib;
            m_Inert = inert;
            m_InertDistrib = inertDistrib;
            m_Radius = radius;
            m_RadiusDistrib = radiusDistrib;
            m_EndLength = endLength;
            m_EndOffset = endOffset;
            m_Gravity = gravity;
            m_Force = force;
            m_Colliders = colliders;
            m_Exclusions = exclusions;
            m_FreezeAxis = freezeAxis;
        }
    }

    public class DynamicBoneColliderData
    {
    }

    /// <summary>
    /// Hangs the accessories of the skins it has been told about on a model whenever one of those
    /// skins is applied, and takes them off again when any skin is applied to that model.
    /// </summary>
    public class DynamicSkinManager
    {
        public ManualLogSource InstanceLogger;

        private readonly Dictionary<string, SortedList<int, Modification>> modifications = new Dictionary<string, SortedList<int, Modification>>();
        private readonly HashSet<SkinDef> skinDefs = new HashSet<SkinDef>();
        private readonly Dictionary<GameObject, List<GameObject>> attached = new Dictionary<GameObject, List<GameObject>>();

        /// <summary>
        /// A skin's modifications are kept in the order of their keys.
        /// </summary>
        public void AddModification(string skinNameToken, int key, Modification modification)
        {
            if (!modifications.TryGetValue(skinNameToken, out var skinModifications))
            {
                skinModifications = new SortedList<int, Modification>();
                modifications[skinNameToken] = skinModifications;
            }
            skinModifications[key] = modification;
        }

        public void AddSkinDef(SkinDef skinDef)
        {
            skinDefs.Add(skinDef);
        }

        /// <summary>
        /// The hook on SkinDef.Apply. The skin is applied first. Then what was attached to this
        /// model before is destroyed, and a skin the manager knows attaches its modifications. A
        /// prefab missing from the bundle or a bone missing from the model is only logged.
        /// </summary>
        public void SkinDefApply(Action<SkinDef, GameObject> orig, SkinDef self, GameObject modelObject)
        {
            orig(self, modelObject);
            if (attached.TryGetValue(modelObject, out var previous))
            {
                foreach (var instance in previous)
                    UnityEngine.Object.Destroy(instance);
                attached.Remove(modelObject);
            }
            if (!skinDefs.Contains(self) || !modifications.TryGetValue(self.nameToken, out var skinModifications))
                return;
            var bones = modelObject.GetComponentsInChildren<Transform>(true);
            var instances = new List<GameObject>();
            foreach (var modification in skinModifications.Values)
            {
                if (!modification.prefab)
                {
                    InstanceLogger.LogWarning($"Failed to attach \"{modification.prefabName}\" because the asset bundle doesn't have it");
                    continue;
                }
                var bone = bones.FirstOrDefault(b => b.name == modification.boneName);
                if (!bone)
                {
                    InstanceLogger.LogWarning($"Failed to attach \"{modification.prefabName}\" because \"{modelObject.name}\" doesn't have the bone \"{modification.boneName}\"");
                    continue;
                }
                var instance = UnityEngine.Object.Instantiate(modification.prefab, bone);
                AddDynamicBone(instance, modification.dynamicBoneData);
                instances.Add(instance);
            }
            attached[modelObject] = instances;
        }

        /// <summary>
        /// The root and the excluded bones are looked up by name inside the attached instance.
        /// </summary>
        private static void AddDynamicBone(GameObject instance, DynamicBoneData data)
        {
            var bones = instance.GetComponentsInChildren<Transform>(true);
            var dynamicBone = instance.AddComponent<DynamicBone>();
            dynamicBone.m_Root = bones.FirstOrDefault(b => b.name == data.m_Root);
            dynamicBone.m_Damping = data.m_Damping;
            dynamicBone.m_DampingDistrib = data.m_DampingDistrib;
            dynamicBone.m_Elasticity = data.m_Elasticity;
            dynamicBone.m_ElasticityDistrib = data.m_ElasticityDistrib;
            dynamicBone.m_Stiffness = data.m_Stiffness;
            dynamicBone.m_StiffnessDistrib = data.m_StiffnessDistrib;
            dynamicBone.m_Inert = data.m_Inert;
            dynamicBone.m_InertDistrib = data.m_InertDistrib;
            dynamicBone.m_Radius = data.m_Radius;
            dynamicBone.m_RadiusDistrib = data.m_RadiusDistrib;
            dynamicBone.m_EndLength = data.m_EndLength;
            dynamicBone.m_EndOffset = data.m_EndOffset;
            dynamicBone.m_Gravity = data.m_Gravity;
            dynamicBone.m_Force = data.m_Force;
            dynamicBone.m_Exclusions = bones.Where(b => data.m_Exclusions.Contains(b.name)).ToList();
            dynamicBone.m_FreezeAxis = data.m_FreezeAxis;
        }
    }
}
