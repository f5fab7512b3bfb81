// The host's part, for the example and the tests alike: the game builds DroneTechBody and hands it
// to BodyCatalog, the mod loader adds the plugin to a GameObject, the engine calls its Start, and
// the game makes the body catalog available and loads a language.
using RoR2;
using SnowtimeSkins;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Host
{
    public static readonly string[] RendererNames = { "DroneTech_Body", "DroneTech_Gun", "Operator_Glow_01", "Operator_Glow_02", "Operator_Glow_03", "Operator_Glow_04" };
    public static readonly string[] BoneNames = { "head", "weapon_M", "chest", "pelvis" };

    public static GameObject Body { get; private set; }
    public static Language English { get; private set; }

    /// <summary>
    /// Starts the plugin once a process, since its hooks and the catalogs are process-wide.
    /// </summary>
    public static void Start()
    {
        if (Body != null)
            return;
        Body = BuildBody(null);
        BodyCatalog.SetBodyPrefabs(new[] { Body });
        var plugin = new GameObject("BepInEx_Manager").AddComponent<SnowtimeSkinsPlugin>();
        typeof(SnowtimeSkinsPlugin).GetMethod("Start", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, null);
        BodyCatalog.availability.MakeAvailable();
        English = new Language("en", new Dictionary<string, string> { ["DRONETECH_BODY_NAME"] = "Operator" });
        English.LoadStrings();
    }

    /// <summary>
    /// Builds DroneTechBody as the game holds it, less the renderer or bone named leftOut.
    /// </summary>
    public static GameObject BuildBody(string leftOut)
    {
        var body = new GameObject("DroneTechBody");
        var model = new GameObject("mdlDroneTech");
        model.transform.parent = body.transform;
        body.AddComponent<ModelLocator>().modelTransform = model.transform;
        foreach (var name in RendererNames.Where(n => n != leftOut))
        {
            var renderer = new GameObject(name).AddComponent<SkinnedMeshRenderer>();
            renderer.transform.parent = model.transform;
            renderer.sharedMaterial = new Material { name = "matDroneTech" };
            renderer.sharedMesh = new Mesh { name = "mdl" + name };
        }
        foreach (var name in BoneNames.Where(n => n != leftOut))
            new GameObject(name).transform.parent = model.transform;
        var defaultSkin = ScriptableObject.CreateInstance<SkinDef>();
        defaultSkin.name = "skinDroneTechDefault";
        defaultSkin.skinDefParams = ScriptableObject.CreateInstance<SkinDefParams>();
        model.AddComponent<ModelSkinController>().skins = new[] { defaultSkin };
        return body;
    }
}
