/*
 * These tests check the plugin's work on the stub game: the accessories registered with its
 * private manager, the skin added to DroneTechBody, the warnings when a part is missing, the
 * skin's name in a language, and the accessories attached on apply. The constructor runs before
 * every test, but Host.Start returns early after the first, so all tests share one body, one
 * plugin and one set of hooks. Private members are reached by reflection. One test replaces the
 * catalog's prefabs and leaves them that way, so the other tests reach the body through Host.Body
 * and not through the catalog.
 */
using RoR2;
using RuneFoxMods.DynamicSkins;
using SnowtimeSkins;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// One class, so one collection: the plugin's hooks and the catalogs are process-wide.
/// </summary>
public class PluginTests
{
    /// <summary>
    /// The skin's nameToken is the key under which the manager holds its modifications and the
    /// token the language maps to its name.
    /// </summary>
    private const string Token = "JALLABEX_SKIN_SNOWTIMESKINSVRCSNOWTIME01_NAME";

    public PluginTests()
    {
        Host.Start();
    }

    private static GameObject Model(GameObject body) => body.GetComponent<ModelLocator>().modelTransform.gameObject;

    private static SkinDef[] Skins(GameObject body) => Model(body).GetComponent<ModelSkinController>().skins;

    /// <summary>
    /// The stub logger writes through Console.Out on every call, so swapping it captures warnings.
    /// The finally puts it back even when the action throws, so later tests don't write into this
    /// log.
    /// </summary>
    private static string Log(Action action)
    {
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    [Fact]
    public void StartRegistersTheFiveAccessoriesFromTheEmbeddedBundleInKeyOrder()
    {
        // The manager sits in a private static field of the plugin.
        var manager = typeof(SnowtimeSkinsPlugin).GetField("_DynamicSkinManager", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        var modifications = (Dictionary<string, SortedList<int, Modification>>)typeof(DynamicSkinManager)
            .GetField("modifications", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);

        var skinModifications = Assert.Single(modifications, m => m.Key == Token).Value;
        // SortedList keeps its keys in ascending order, and SkinDefApply walks Values in that same
        // order.
        Assert.Equal(new[] { -5, -4, -3, -2, -1 }, skinModifications.Keys);
        Assert.Equal(new[] { "neko_tail_upd pelvis", "neko_hair_upd head", "outfit_extended chest", "snowtime_weapon weapon_M", "snowtime_snowflake head" },
            skinModifications.Values.Select(m => $"{m.prefab.name} {m.boneName}"));
    }

    [Fact]
    public void TheCatalogGivesDroneTechBodyTheNewSkinAfterItsOwn()
    {
        var skins = Skins(Host.Body);
        // The new skin comes after the body's own default.
        Assert.Equal(new[] { "skinDroneTechDefault", "SnowtimeSkinsVRCSnowtime01" }, skins.Select(s => s.name));
        var skin = skins[1];
        Assert.Equal(Token, skin.nameToken);
        Assert.Equal("halocespartan_snowtimeicon", skin.icon.name);
        var skinParams = skin.skinDefParams;
        var activation = Assert.Single(skinParams.gameObjectActivations);
        Assert.Equal("Operator_Glow_04", activation.gameObject.name);
        Assert.False(activation.shouldActivate);
        Assert.Equal(new[] { "DroneTech_Body dronetechthing", "DroneTech_Gun milltina_body_poi", "Operator_Glow_01 milltina_eyes", "Operator_Glow_02 blue_black", "Operator_Glow_03 halometallic", "Operator_Glow_04 halometallic" },
            skinParams.rendererInfos.Select(r => $"{r.renderer.name} {r.defaultMaterial.name}"));
        Assert.Equal(new[] { "DroneTech_Body _dronetech", "DroneTech_Gun _face", "Operator_Glow_01 _eyes", "Operator_Glow_02 _outfitfix", "Operator_Glow_03 _metalfix" },
            skinParams.meshReplacements.Select(r => $"{r.renderer.name} {r.mesh.name}"));
        Assert.Empty(skinParams.lightReplacements);
        Assert.Empty(skinParams.minionSkinReplacements);
        Assert.Empty(skinParams.projectileGhostReplacements);
    }

    [Fact]
    public void AMissingPartOnlyLogsWarningsAndAddsNoSkin()
    {
        // Calling the private method again re-runs the skin's creation against whatever body the
        // catalog holds at that moment.
        var addSkin = typeof(SnowtimeSkinsPlugin).GetMethod("AddDroneTechBodySnowtimeSkinsVRCSnowtime01Skin", BindingFlags.NonPublic | BindingFlags.Static);
        string LogFor(GameObject body)
        {
            // A null body leaves the catalog empty, so the lookup of DroneTechBody finds nothing.
            BodyCatalog.SetBodyPrefabs(body ? new[] { body } : new GameObject[0]);
            return Log(() => addSkin.Invoke(null, null));
        }
        // This body has a model but no ModelSkinController on it.
        var withoutController = new GameObject("DroneTechBody");
        withoutController.AddComponent<ModelLocator>().modelTransform = new GameObject("mdlDroneTech").transform;
        var withoutRenderer = Host.BuildBody("Operator_Glow_02");

        Assert.Contains("[Warning:Snowtime Skins] Failed to add \"SnowtimeSkinsVRCSnowtime01\" skin because \"DroneTechBody\" doesn't exist", LogFor(null));
        Assert.Contains("because it doesn't have \"ModelLocator\" component", LogFor(new GameObject("DroneTechBody")));
        Assert.Contains("because it doesn't have \"ModelSkinController\" component", LogFor(withoutController));
        var log = LogFor(withoutRenderer);
        // Element 3 is the fourth renderer info in the list checked above: Body, Gun, Glow_01,
        // then Glow_02, which is the renderer left out.
        Assert.Contains("Field causing issue: Renderer Infos, element: 3", log);
        Assert.Contains("There is no renderer with the name \"Operator_Glow_02\"", log);
        // Only the default skin is there, so a failed part stops the whole skin.
        Assert.Single(Skins(withoutRenderer));
    }

    [Fact]
    public void EachLoadOfALanguageNamesTheSkin()
    {
        Assert.Equal("Mira Hollowell (Alt)", Host.English.GetLocalizedStringByToken(Token));
        // The stub LoadStrings rebuilds the table from the language's own strings, which lack
        // Token, so the name has to be set again after every load for this to pass.
        Host.English.LoadStrings();
        Assert.Equal("Mira Hollowell (Alt)", Host.English.GetLocalizedStringByToken(Token));
        // The language's own strings survive the reload.
        Assert.Equal("Operator", Host.English.GetLocalizedStringByToken("DRONETECH_BODY_NAME"));
    }

    [Fact]
    public void TheSkinHangsItsAccessoriesOnceAndAnotherSkinTakesThemOff()
    {
        var model = Model(Host.Body);
        var controller = model.GetComponent<ModelSkinController>();
        controller.ApplySkin(1);
        // Applying the same skin twice must leave one set of accessories, because the second apply
        // destroys the first.
        controller.ApplySkin(1);

        var dynamicBones = model.GetComponentsInChildren<DynamicBone>(true);
        // The order follows the model's children (head, weapon_M, chest, pelvis) and, under one
        // bone, the key order: neko_hair_upd (-4) comes before snowtime_snowflake (-1).
        Assert.Equal(new[] { "head neko_hair_upd ponytail_root", "head snowtime_snowflake dynamicboneroot", "weapon_M snowtime_weapon db_one", "chest outfit_extended root02", "pelvis neko_tail_upd tail_root" },
            dynamicBones.Select(b => $"{b.transform.parent.name} {b.name} {b.m_Root.name}"));
        // Index 3 is outfit_extended on the chest.
        var outfit = dynamicBones[3];
        Assert.Equal(new[] { 0.35f, 0.1f, 0.3f, 0.1f, 0f, 1.7f }, new[] { outfit.m_Damping, outfit.m_Elasticity, outfit.m_Stiffness, outfit.m_Inert, outfit.m_Radius, outfit.m_EndLength });
        // root02 is looked up by name inside the instance; it is both the root and the only
        // excluded bone.
        Assert.Equal("root02", Assert.Single(outfit.m_Exclusions).name);

        controller.ApplySkin(0);
        // The stub's Destroy takes effect at once and detaches the instance, so nothing is left to
        // find.
        Assert.Empty(model.GetComponentsInChildren<DynamicBone>(true));
    }

    [Fact]
    public void AccessoriesAttachOnlyForAToldSkinAndAPresentBone()
    {
        var skin = Skins(Host.Body)[1];
        var withoutChest = Model(Host.BuildBody("chest"));
        var log = Log(() => skin.Apply(withoutChest));
        Assert.Contains("Failed to attach \"outfit_extended.prefab\" because \"mdlDroneTech\" doesn't have the bone \"chest\"", log);
        // Four of the five accessories attach; the missing bone only skips outfit_extended.
        Assert.Equal(4, withoutChest.GetComponentsInChildren<DynamicBone>(true).Length);

        // This skin has the same token and params but was never given to the manager, so it
        // changes materials and meshes and attaches nothing.
        var untold = ScriptableObject.CreateInstance<SkinDef>();
        untold.nameToken = Token;
        untold.skinDefParams = skin.skinDefParams;
        var model = Model(Host.BuildBody(null));
        untold.Apply(model);
        Assert.Empty(model.GetComponentsInChildren<DynamicBone>(true));
    }
}
