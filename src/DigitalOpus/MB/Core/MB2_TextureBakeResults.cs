/*
 * Shared option enums and a progress callback for mesh and texture baking: atlas packing
 * algorithm, validation depth, log verbosity from none up to trace, how lightmap UV2 channels are
 * handled, where baked output goes and which source objects may be combined.
 * ProgressUpdateDelegate reports a status message together with a progress value.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace DigitalOpus.MB.Core
{
    public enum MB2_PackingAlgorithmEnum
    {
        UnitysPackTextures,
        MeshBakerTexturePacker,
        MeshBakerTexturePacker_Fast
    }

    public enum MB2_ValidationLevel
    {
        none,
        quick,
        robust
    }

    public enum MB2_LogLevel
    {
        none,
        error,
        warn,
        info,
        debug,
        trace
    }

    public enum MB2_LightmapOptions
    {
        preserve_current_lightmapping,
        ignore_UV2,
        copy_UV2_unchanged,
        generate_new_UV2_layout,
        copy_UV2_unchanged_to_separate_rects
    }

    public enum MB2_OutputOptions
    {
        bakeIntoSceneObject,
        bakeMeshAssetsInPlace,
        bakeIntoPrefab
    }

    public enum MB_OutputOptions
    {
        bakeIntoPrefab,
        bakeMeshsInPlace,
        bakeTextureAtlasesOnly,
        bakeIntoSceneObject
    }

    public enum MB_ObjsToCombineTypes
    {
        prefabOnly,
        sceneObjOnly,
        dontCare
    }

    public delegate void ProgressUpdateDelegate(string msg, float progress);
}
