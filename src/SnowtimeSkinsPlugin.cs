/*
 * Registers one extra skin for the DroneTechBody character and attaches five prefab add-ons to it
 * through the DynamicSkins manager. Start sets Instance, hooks SkinDef.Apply, loads the embedded
 * asset bundle, defers skin creation until the body catalog is available, hooks language loading
 * to supply the skin's display name, then builds the add-on Modification objects. When the catalog
 * is ready, the skin-added event is subscribed, the SkinDef is built from bundle assets and
 * appended to the model's ModelSkinController, and the event passes it to the manager. The asset
 * bundle and the two DynamicSkins objects are static and shared by the plugin and its nested
 * extension class.
 */
using BepInEx;
using BepInEx.Logging;
using RoR2;
using RuneFoxMods.DynamicSkins;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using MonoMod.RuntimeDetour;
using UnityEngine.Rendering;
using MonoMod.RuntimeDetour.HookGen;

namespace SnowtimeSkins
{
    [BepInPlugin("com.jallabex.SnowtimeSkins", "Snowtime Skins", "1.0.0")]
    public class SnowtimeSkinsPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Set at the very start of Start; static members below read it through this property and
        /// InstanceLogger, and the skin-added event uses it as sender, so they depend on Start
        /// having run.
        /// </summary>
        internal static SnowtimeSkinsPlugin Instance { get; private set; }
        internal static ManualLogSource InstanceLogger
        {
            // Null until Start sets Instance, so logging through this property is only possible
            // once Start has begun.
            get => Instance?.Logger;
        }

        public delegate void VoidDelegate();
        /// <summary>
        /// Each phase delegate gets the matching DynamicSkinExtension method added right before it
        /// is invoked.
        /// </summary>
        private static VoidDelegate BeforeStartDelegate;
        private static VoidDelegate AfterStartDelegate;
        /// <summary>
        /// Created at type initialization and shared; its methods are chained into the four phase
        /// delegates.
        /// </summary>
        private static DynamicSkinExtension _DynamicSkinExtension = new DynamicSkinExtension();

        /// <summary>
        /// The single manager that serves as the SkinDef.Apply hook target and holds the registered
        /// Modifications and SkinDefs; the extension writes to it during start and catalog
        /// initialization.
        /// </summary>
        private static DynamicSkinManager _DynamicSkinManager = new DynamicSkinManager();
        private static VoidDelegate BeforeBodyCatalogDelegate;
        private static VoidDelegate AfterBodyCatalogDelegate;
		/// <summary>
		/// Loaded once in Start; the Modification constructors in AfterStart and every LoadAsset
		/// call in the skin builder read it, so it must be set before either runs.
		/// </summary>
		private static AssetBundle assetBundle;

        private void Start()
        {
            Instance = this;

            // Runs the extension's BeforeStart first, which copies Instance.Logger into the
            // manager and installs the SkinDef.Apply hook, so Instance must already be assigned.
            BeforeStart();

            // Reads the bundle embedded in this assembly under its manifest resource name; the
            // stream is only needed while LoadFromStream runs and is disposed right after.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SnowtimeSkins.jallabexsnowtimeskins"))
            {
                assetBundle = AssetBundle.LoadFromStream(stream);
            }
            // BodyCatalogInit is registered as a callback rather than called here because
            // FindBodyPrefab looks the body up in the catalog.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);


            // Detours Language.LoadStrings, found by reflection by name, through
            // LanguageLoadStrings; the delegate receives the original method and the Language
            // instance.
            HookEndpointManager.Add(typeof(Language).GetMethod("LoadStrings"), new Action<Action<Language>, Language>(LanguageLoadStrings));

            


            // Runs after the bundle is loaded because InitializeModifications passes assetBundle
            // to each Modification.
            AfterStart();
        }

		/// <summary>
		/// Chains the extension's BeforeStart into the delegate and invokes it; the
		/// null-conditional call does nothing if the delegate is empty.
		/// </summary>
		private void BeforeStart()
        {
            BeforeStartDelegate += _DynamicSkinExtension.BeforeStart;
            BeforeStartDelegate?.Invoke();
        }
        private void AfterStart()
        {
            AfterStartDelegate += _DynamicSkinExtension.AfterStart;
            AfterStartDelegate?.Invoke();
        }

        /// <summary>
        /// Subscribes the extension's skin-added handler through the delegate, and must run before
        /// the skin is built.
        /// </summary>
        private static void BeforeBodyCatalogInit()
        {
            BeforeBodyCatalogDelegate += _DynamicSkinExtension.BeforeBodyCatalogInit;
            BeforeBodyCatalogDelegate?.Invoke();
        }

        /// <summary>
        /// Same pattern as the other phase methods; the extension's handler for this phase has an
        /// empty body.
        /// </summary>
        private static void AfterBodyCatalogInit()
        {
            AfterBodyCatalogDelegate += _DynamicSkinExtension.AfterBodyCatalogInit;
            AfterBodyCatalogDelegate?.Invoke();
        }
        
        /// <summary>
        /// Runs the original loader first and then sets the skin's token on the same Language, so
        /// the entry is added on top of the strings orig loaded; the token must match
        /// skin.nameToken and the keys used for the Modifications.
        /// </summary>
        private static void LanguageLoadStrings(Action<Language> orig, Language self)
        {
            orig(self);
            self.SetStringByToken("JALLABEX_SKIN_SNOWTIMESKINSVRCSNOWTIME01_NAME", "Mira Hollowell (Alt)");
        }
        
        /// <summary>
        /// Order matters: BeforeBodyCatalogInit subscribes onSkinAdded before the skin is built,
        /// because the skin-added event is raised without a null check and needs a handler.
        /// </summary>
        private static void BodyCatalogInit()
        {
            BeforeBodyCatalogInit();
            AddDroneTechBodySnowtimeSkinsVRCSnowtime01Skin();
            AfterBodyCatalogInit();
        }
        /// <summary>
        /// Carries the new SkinDef and the body prefab it was added to; both are set once in the
        /// constructor and are read-only afterwards.
        /// </summary>
        public class SkinAddedArgs : EventArgs
        {
            public SkinDef skinDef { get; }
            public GameObject bodyPrefab { get; }

            public SkinAddedArgs(SkinDef newSkinDef, GameObject newGameObject)
            {
                this.skinDef = newSkinDef;
                this.bodyPrefab = newGameObject;
            }
        }

        /// <summary>
        /// Raised once the skin has been appended to the controller; the only subscriber shown is
        /// DynamicSkinExtension.onSkinAdded.
        /// </summary>
        private static event EventHandler<SkinAddedArgs> DroneTechBodySnowtimeSkinsVRCSnowtime01SkinAddedEvent;
        private static void DroneTechBodySnowtimeSkinsVRCSnowtime01SkinAdded(SkinDef skinDef, GameObject bodyPrefab)
        {
            // Invoking the event directly throws NullReferenceException if no handler has been
            // added yet.
            DroneTechBodySnowtimeSkinsVRCSnowtime01SkinAddedEvent(Instance, new SkinAddedArgs(skinDef, bodyPrefab));
        }

        /// <summary>
        /// Wraps a failure while assigning one SkinDef field; Message holds the field label passed
        /// to TryCatchThrow and InnerException the actual cause.
        /// </summary>
        class FieldException : Exception
        {
            public FieldException(string message, Exception innerException) : base(message, innerException)
            {

            }
        }
        /// <summary>
        /// Thrown by the ThrowIf helpers; Index is the position of the failing element in the array
        /// being built, so the log can point at it.
        /// </summary>
        class ElementException : Exception
        {
            public int Index { get; }
            public ElementException(int index, string message) : base(message)
            {
                Index = index;
            }
        }
		/// <summary>
		/// Builds the skin and appends it to DroneTechBody's ModelSkinController. A missing body,
		/// ModelLocator or ModelSkinController logs a warning and returns with nothing changed.
		/// Each field is set inside TryCatchThrow, so the first failure leaves the method before
		/// the controller's array is resized, and the existing skins stay as they were.
		/// </summary>
		private static void AddDroneTechBodySnowtimeSkinsVRCSnowtime01Skin()
        {
            var bodyName = "DroneTechBody";
            var skinName = "SnowtimeSkinsVRCSnowtime01";
            try
            {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin because \"{bodyName}\" doesn't exist");
                    return;
                }
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelLocator\" component");
                    return;
                }
                // The model root becomes skin.rootObject and is also the search root for the
                // renderer lookups below.
                var modelObject = modelLocator.modelTransform.gameObject;
                var skinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }
                // The true argument includes inactive children, so renderers that start disabled
                // can still be matched by name.
                var renderers = modelObject.GetComponentsInChildren<Renderer>(true);
                var lights = modelObject.GetComponentsInChildren<Light>(true);
                // The renderer, mesh and activation arrays are stored on the separate
                // SkinDefParams linked here, not on the SkinDef itself.
                var skin = ScriptableObject.CreateInstance<SkinDef>();
                var skinParams = ScriptableObject.CreateInstance<SkinDefParams>();
                skin.skinDefParams = skinParams;
                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets/snowtime/halo/hunkevolved/Icons/HaloCESpartan_SnowtimeIcon.png"));
                skin.name = skinName;
                // Must equal the token set in LanguageLoadStrings and the key used for every
                // Modification in DynamicSkinExtension.
                skin.nameToken = "JALLABEX_SKIN_SNOWTIMESKINSVRCSNOWTIME01_NAME";
                skin.rootObject = modelObject;
                TryCatchThrow("Base Skins", () => skin.baseSkins = System.Array.Empty<SkinDef>());
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
                // Sets shouldActivate false for the GameObject of the renderer named
                // Operator_Glow_04; if no renderer has that name, ThrowIfNull reports element 0.
                TryCatchThrow("Game Object Activations", () => skinParams.gameObjectActivations = new[]
                {
                    new SkinDefParams.GameObjectActivation
                    {
                        gameObject = ThrowIfNull(0, "There is no renderer with the name \"Operator_Glow_04\"", renderers.FirstOrDefault(r => r.name == "Operator_Glow_04")).gameObject,
                        shouldActivate = false,
                        spawnPrefabOnModelObject = false
                    }
                });
                // Six entries, each pairing a bundle material with a renderer found by exact name;
                // the first ThrowIfNull argument is the entry's index. Example: with no renderer
                // named DroneTech_Gun, ThrowIfNull(1, ...) throws ElementException(1),
                // TryCatchThrow wraps it as FieldException("Renderer Infos"), and the catch logs
                // "Field causing issue: Renderer Infos, element: 1".
                TryCatchThrow("Renderer Infos", () => skinParams.rendererInfos = new[]
                {
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/snowtime/templatematerial/dronetechthing.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.TwoSided,
                        ignoreOverlays = true,
                        renderer = ThrowIfNull(0, "There is no renderer with the name \"DroneTech_Body\"", renderers.FirstOrDefault(r => r.name == "DroneTech_Body"))
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/DOLOSart/1.Milltina/Material/Milltina_Body_Poi.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.TwoSided,
                        ignoreOverlays = true,
                        renderer = ThrowIfNull(1, "There is no renderer with the name \"DroneTech_Gun\"", renderers.FirstOrDefault(r => r.name == "DroneTech_Gun"))
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/snowtime/Milltina_Eyes.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.TwoSided,
                        ignoreOverlays = true,
                        renderer = ThrowIfNull(2, "There is no renderer with the name \"Operator_Glow_01\"", renderers.FirstOrDefault(r => r.name == "Operator_Glow_01"))
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Vellie/Urban Grace/MaterialPack/Top_Pants_Belt/Basics/Blue_Black.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.TwoSided,
                        ignoreOverlays = true,
                        renderer = ThrowIfNull(3, "There is no renderer with the name \"Operator_Glow_02\"", renderers.FirstOrDefault(r => r.name == "Operator_Glow_02"))
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Vellie/Urban Grace/MaterialPack/Top_Pants_Belt/Basics/HaloMetallic.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.TwoSided,
                        ignoreOverlays = true,
                        renderer = ThrowIfNull(4, "There is no renderer with the name \"Operator_Glow_03\"", renderers.FirstOrDefault(r => r.name == "Operator_Glow_03"))
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Vellie/Urban Grace/MaterialPack/Top_Pants_Belt/Basics/HaloMetallic.mat"),
                        defaultShadowCastingMode = ShadowCastingMode.TwoSided,
                        ignoreOverlays = true,
                        renderer = ThrowIfNull(5, "There is no renderer with the name \"Operator_Glow_04\"", renderers.FirstOrDefault(r => r.name == "Operator_Glow_04"))
                    }
                });
                // Five entries, each assigning a bundle mesh to a renderer found by name; the
                // names match the first five renderer infos, in the same order.
                TryCatchThrow("Mesh Replacements", () => skinParams.meshReplacements = new[]
                {
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\SnowtimeSkins\\Meshes\\_dronetech.mesh"),
                        renderer = ThrowIfNull(0, "There is no renderer with the name \"DroneTech_Body\"", renderers.FirstOrDefault(r => r.name == "DroneTech_Body"))
                    },
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\SnowtimeSkins\\Meshes\\_face.mesh"),
                        renderer = ThrowIfNull(1, "There is no renderer with the name \"DroneTech_Gun\"", renderers.FirstOrDefault(r => r.name == "DroneTech_Gun"))
                    },
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\SnowtimeSkins\\Meshes\\_eyes.mesh"),
                        renderer = ThrowIfNull(2, "There is no renderer with the name \"Operator_Glow_01\"", renderers.FirstOrDefault(r => r.name == "Operator_Glow_01"))
                    },
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\SnowtimeSkins\\Meshes\\_outfitfix.mesh"),
                        renderer = ThrowIfNull(3, "There is no renderer with the name \"Operator_Glow_02\"", renderers.FirstOrDefault(r => r.name == "Operator_Glow_02"))
                    },
                    new SkinDefParams.MeshReplacement
                    {
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\SnowtimeSkins\\Meshes\\_metalfix.mesh"),
                        renderer = ThrowIfNull(4, "There is no renderer with the name \"Operator_Glow_03\"", renderers.FirstOrDefault(r => r.name == "Operator_Glow_03"))
                    }
                });
                // The remaining three arrays are set to empty rather than left null.
                TryCatchThrow("Light Infos", () => skinParams.lightReplacements = new CharacterModel.LightInfo[0]);
                TryCatchThrow("Minion Skin Replacements", () => skinParams.minionSkinReplacements = System.Array.Empty<SkinDefParams.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skinParams.projectileGhostReplacements = System.Array.Empty<SkinDefParams.ProjectileGhostReplacement>());
                // Grows the array by one and writes the skin into the new last slot, so existing
                // skins keep their indices; for example three skins become four with the new one
                // at index 3.
                System.Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                // Only reached after every field succeeded; the event hands the skin to the
                // manager.
                DroneTechBodySnowtimeSkinsVRCSnowtime01SkinAdded(skin, bodyPrefab);
            }
            catch (FieldException fieldException)
            {
                // Element failures log the field label, the element index and the ElementException
                // message; other field failures log only the label before the inner exception.
                if (fieldException.InnerException is ElementException elementException)
                {

                    InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                    InstanceLogger.LogWarning($"Field causing issue: {fieldException.Message}, element: {elementException.Index}");
                    InstanceLogger.LogWarning(elementException.Message);
                    InstanceLogger.LogError(fieldException.InnerException);
                    return;
                }
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {fieldException.Message}");
                InstanceLogger.LogError(fieldException.InnerException);
            }
            catch (Exception ex)
            {
                // Failures outside TryCatchThrow, such as in the resize or an event handler, land
                // here and are logged with no field label.
                InstanceLogger.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                InstanceLogger.LogError(ex);
            }
        }

        /// <summary>
        /// Returns value unchanged unless it equals expected, in which case it throws
        /// ElementException with the given index.
        /// </summary>
        private static T ThrowIfEquals<T>(int index, string message, T value, T expected) where T : System.Enum
        {
            if (value.Equals(expected))
                throw new ElementException(index, message);
            return value;
        }

        /// <summary>
        /// Returns array[elementIndex]; a null array or an elementIndex not below Length throws
        /// ElementException, for example Length 2 with elementIndex 2.
        /// </summary>
        private static T ThrowIfOutOfBounds<T>(int index, string message, T[] array, int elementIndex) where T : class
        {
            if (array == null || array.Length <= elementIndex)
                throw new ElementException(index, message);
            return array[elementIndex];
        }

        /// <summary>
        /// Used inline in the array initializers so a found object is returned straight into the
        /// entry; a null value throws ElementException carrying index and message.
        /// </summary>
        private static T ThrowIfNull<T>(int index, string message, T value) where T : class
        {
            if (value == null)
                throw new ElementException(index, message);
            return value;
        }

        /// <summary>
        /// Runs one field assignment and rethrows any exception wrapped in a FieldException
        /// labelled with message, so the outer catch knows which field failed; a null action does
        /// nothing.
        /// </summary>
        private static void TryCatchThrow(string message, Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception ex)
            {
                throw new FieldException(message, ex);
            }
        }

        /// <summary>
        /// Adds a T component only when obj exists and has none yet, so a second call on the same
        /// object adds nothing.
        /// </summary>
        private static void TryAddComponent<T>(GameObject obj) where T : Component
        {
            if (obj && !obj.GetComponent<T>())
                obj.AddComponent<T>();
        }
		/// <summary>
		/// Connects this skin to the DynamicSkins manager across the plugin's start and body
		/// catalog phases; the five fields hold one Modification per add-on prefab.
		/// </summary>
		public class DynamicSkinExtension
        {
            Modification SnowtimeSkinsVRCSnowtime01snowtime_snowflakeModification;
            Modification SnowtimeSkinsVRCSnowtime01snowtime_weaponModification;
            Modification SnowtimeSkinsVRCSnowtime01outfit_extendedModification;
            Modification SnowtimeSkinsVRCSnowtime01neko_hair_updModification;
            Modification SnowtimeSkinsVRCSnowtime01neko_tail_updModification;

            internal void BeforeStart()
            {
                // Set before the hook is installed so the manager has a logger once SkinDefApply
                // runs.
                _DynamicSkinManager.InstanceLogger = Instance.Logger;
                // Each SkinDef.Apply call now passes through the manager's SkinDefApply, which
                // receives the original method, the SkinDef and the target GameObject; the Hook
                // object is not stored.
                new Hook(typeof(SkinDef).GetMethod("Apply"), new Action<Action<SkinDef, GameObject>, SkinDef, GameObject>(_DynamicSkinManager.SkinDefApply)).Apply();
            }
            internal void AfterStart()
            {
                // InitializeDynamicBones writes into the Modifications, so it must follow
                // InitializeModifications; AddModificationsToList then registers the finished
                // objects.
                InitializeModifications();

                InitializeDynamicBones();

                AddModificationsToList();
            }
            internal void BeforeBodyCatalogInit()
            {
                // Subscribed before the skin is built so the manager receives the SkinDef as soon
                // as it is added.
                DroneTechBodySnowtimeSkinsVRCSnowtime01SkinAddedEvent += onSkinAdded;
            }
            internal void AfterBodyCatalogInit()
            {

            }

            /// <summary>
            /// Each Modification names a prefab in the bundle, the bone it attaches to, the body,
            /// the skin's name token and a negative number; those numbers must match the ones
            /// passed to AddModification.
            /// </summary>
            private void InitializeModifications()
            {
                SnowtimeSkinsVRCSnowtime01snowtime_snowflakeModification = new Modification("snowtime_snowflake.prefab", "head", "DroneTechBody", "JALLABEX_SKIN_SNOWTIMESKINSVRCSNOWTIME01_NAME", -1, false, assetBundle);
                SnowtimeSkinsVRCSnowtime01snowtime_weaponModification = new Modification("snowtime_weapon.prefab", "weapon_M", "DroneTechBody", "JALLABEX_SKIN_SNOWTIMESKINSVRCSNOWTIME01_NAME", -2, false, assetBundle);
                SnowtimeSkinsVRCSnowtime01outfit_extendedModification = new Modification("outfit_extended.prefab", "chest", "DroneTechBody", "JALLABEX_SKIN_SNOWTIMESKINSVRCSNOWTIME01_NAME", -3, false, assetBundle);
                SnowtimeSkinsVRCSnowtime01neko_hair_updModification = new Modification("neko_hair_upd.prefab", "head", "DroneTechBody", "JALLABEX_SKIN_SNOWTIMESKINSVRCSNOWTIME01_NAME", -4, false, assetBundle);
                SnowtimeSkinsVRCSnowtime01neko_tail_updModification = new Modification("neko_tail_upd.prefab", "pelvis", "DroneTechBody", "JALLABEX_SKIN_SNOWTIMESKINSVRCSNOWTIME01_NAME", -5, false, assetBundle);
            }

            /// <summary>
            /// Assigns one DynamicBoneData per Modification, so the fields must already have been
            /// created.
            /// </summary>
            private void InitializeDynamicBones()
            {
                SnowtimeSkinsVRCSnowtime01snowtime_snowflakeModification.dynamicBoneData = new DynamicBoneData(
				    "dynamicboneroot",
				    0.2f,
				    null,
				    0.05f,
				    null,
				    0.05f,
				    null,
				    0f,
				    null,
				    0f,
				    null,
				    0f,
				    Vector3.zero,
				    Vector3.zero,
				    Vector3.zero,
				    new List<DynamicBoneColliderData>(),
				    new List<string>(),
				    DynamicBone.FreezeAxis.None
			    );
                SnowtimeSkinsVRCSnowtime01snowtime_weaponModification.dynamicBoneData = new DynamicBoneData(
				    "db_one",
				    0.1f,
				    null,
				    0.1f,
				    null,
				    0.1f,
				    null,
				    0f,
				    null,
				    0f,
				    null,
				    0f,
				    Vector3.zero,
				    Vector3.zero,
				    Vector3.zero,
				    new List<DynamicBoneColliderData>(),
				    new List<string>(),
				    DynamicBone.FreezeAxis.None
			    );
                // The string list here repeats the first argument, as the hair entry does; the
                // snowflake, weapon and tail entries pass an empty list.
                SnowtimeSkinsVRCSnowtime01outfit_extendedModification.dynamicBoneData = new DynamicBoneData(
				    "root02",
				    0.35f,
				    null,
				    0.1f,
				    null,
				    0.3f,
				    null,
				    0.1f,
				    null,
				    0f,
				    null,
				    1.7f,
				    Vector3.zero,
				    Vector3.zero,
				    Vector3.zero,
				    new List<DynamicBoneColliderData>(),
				    new List<string>{"root02"},
				    DynamicBone.FreezeAxis.None
			    );
                SnowtimeSkinsVRCSnowtime01neko_hair_updModification.dynamicBoneData = new DynamicBoneData(
				    "ponytail_root",
				    0.35f,
				    null,
				    0.1f,
				    null,
				    0.3f,
				    null,
				    0.05f,
				    null,
				    0f,
				    null,
				    0f,
				    Vector3.zero,
				    Vector3.zero,
				    Vector3.zero,
				    new List<DynamicBoneColliderData>(),
				    new List<string>{"ponytail_root"},
				    DynamicBone.FreezeAxis.None
			    );
                SnowtimeSkinsVRCSnowtime01neko_tail_updModification.dynamicBoneData = new DynamicBoneData(
				    "tail_root",
				    0.35f,
				    null,
				    0.1f,
				    null,
				    0.3f,
				    null,
				    0.1f,
				    null,
				    0f,
				    null,
				    1f,
				    Vector3.zero,
				    Vector3.zero,
				    Vector3.zero,
				    new List<DynamicBoneColliderData>(),
				    new List<string>(),
				    DynamicBone.FreezeAxis.None
			    );
            }

            /// <summary>
            /// Registers each Modification under the skin's name token with the same negative
            /// number it was constructed with.
            /// </summary>
            private void AddModificationsToList()
            {
                _DynamicSkinManager.AddModification("JALLABEX_SKIN_SNOWTIMESKINSVRCSNOWTIME01_NAME", -1, SnowtimeSkinsVRCSnowtime01snowtime_snowflakeModification);
                _DynamicSkinManager.AddModification("JALLABEX_SKIN_SNOWTIMESKINSVRCSNOWTIME01_NAME", -2, SnowtimeSkinsVRCSnowtime01snowtime_weaponModification);
                _DynamicSkinManager.AddModification("JALLABEX_SKIN_SNOWTIMESKINSVRCSNOWTIME01_NAME", -3, SnowtimeSkinsVRCSnowtime01outfit_extendedModification);
                _DynamicSkinManager.AddModification("JALLABEX_SKIN_SNOWTIMESKINSVRCSNOWTIME01_NAME", -4, SnowtimeSkinsVRCSnowtime01neko_hair_updModification);
                _DynamicSkinManager.AddModification("JALLABEX_SKIN_SNOWTIMESKINSVRCSNOWTIME01_NAME", -5, SnowtimeSkinsVRCSnowtime01neko_tail_updModification);
            }
            /// <summary>
            /// Hands the new SkinDef to the manager; the sender and body prefab are not used.
            /// </summary>
            private static void onSkinAdded(object sender, SkinAddedArgs e)
            {
                _DynamicSkinManager.AddSkinDef(e.skinDef);
            }
         }
	}
}
