/*
 * Enumerations with fixed integer values, plus a callback type that takes a status message and a
 * float progress value. None of these types has any behaviour of its own.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.Rendering;

namespace DigitalOpus.MB.Core
{
    public enum MB2_LogLevel
    {
        none = 0,
        error = 1,
        warn = 2,
        info = 3,
        debug = 4,
        trace = 5
    }

    public enum MB2_ValidationLevel
    {
        none = 0,
        quick = 1,
        robust = 2
    }

    public enum MB_ObjsToCombineTypes
    {
        prefabOnly = 0,
        sceneObjOnly = 1,
        dontCare = 2
    }

    public enum MB2_OutputOptions
    {
        bakeIntoSceneObject = 0,
        bakeMeshAssetsInPlace = 1,
        bakeIntoPrefab = 2
    }

    public enum MB2_PackingAlgorithmEnum
    {
        UnitysPackTextures = 0,
        MeshBakerTexturePacker = 1
    }

    /// <summary>
    /// Every member is marked Obsolete, and the numbering differs from MB2_OutputOptions:
    /// bakeIntoPrefab is 0 here but 2 there, so casting the integer value from one enum to the
    /// other gives a different member.
    /// </summary>
    public enum MB_OutputOptions
    {
        [System.Obsolete]
        bakeIntoPrefab = 0,
        [System.Obsolete]
        bakeMeshsInPlace = 1,
        [System.Obsolete]
        bakeTextureAtlasesOnly = 2,
        [System.Obsolete]
        bakeIntoSceneObject = 3,
    }

    public enum MB_RenderType
    {
        meshRenderer = 0,
        skinnedMeshRenderer = 1
    }

    public delegate void ProgressUpdateDelegate(string msg, float progress);
}
