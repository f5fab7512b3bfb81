// Starts the plugin as the host does, then prints what its code made of DroneTechBody.
using RoR2;
using System;
using System.Linq;
using UnityEngine;

// Host.Start only runs the first time in a process, so the body, the plugin and its hooks are
// shared by everything below.
Host.Start();
var model = Host.Body.GetComponent<ModelLocator>().modelTransform.gameObject;
var controller = model.GetComponent<ModelSkinController>();
Console.WriteLine("DroneTechBody skins:");
for (var i = 0; i < controller.skins.Length; i++)
    Console.WriteLine($"  {i}: {controller.skins[i].name}");
// The body's own default skin comes first and the plugin's skin is added after it, so the last
// index picks the new skin.
var skinIndex = controller.skins.Length - 1;
var skin = controller.skins[skinIndex];
// The stub Language gives back the token itself when it has no string for it.
Console.WriteLine($"Name of {skin.name} in \"{Host.English.name}\": {Host.English.GetLocalizedStringByToken(skin.nameToken)}");

// ApplySkin goes through the hook on SkinDef.Apply, so the skin's accessories are hung on bones
// and get DynamicBones as well as new materials and meshes.
controller.ApplySkin(skinIndex);
Console.WriteLine($"After ApplySkin({skinIndex}):");
foreach (var renderer in model.GetComponentsInChildren<SkinnedMeshRenderer>(true))
    Console.WriteLine($"  {renderer.name}: material {renderer.sharedMaterial.name}, mesh {renderer.sharedMesh.name}, {(renderer.gameObject.activeSelf ? "active" : "inactive")}");
PrintAccessories();

// Applying another skin to the same model destroys the accessories attached before, so the list
// below should be empty.
controller.ApplySkin(0);
Console.WriteLine("After ApplySkin(0):");
PrintAccessories();

void PrintAccessories()
{
    // Inactive objects are searched too, so an accessory copied from an inactive prefab is still
    // listed.
    var dynamicBones = model.GetComponentsInChildren<DynamicBone>(true);
    if (dynamicBones.Length == 0)
        Console.WriteLine("  no accessories attached");
    foreach (var bone in dynamicBones)
        Console.WriteLine($"  {bone.name} on {bone.transform.parent.name}: root {bone.m_Root.name}, damping {bone.m_Damping}, elasticity {bone.m_Elasticity}, "
            + $"stiffness {bone.m_Stiffness}, inert {bone.m_Inert}, radius {bone.m_Radius}, end length {bone.m_EndLength}, "
            + $"excluded [{string.Join(", ", bone.m_Exclusions.Select(t => t.name))}], freeze axis {bone.m_FreezeAxis}");
}
