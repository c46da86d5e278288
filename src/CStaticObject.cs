/*
 * Serializable description of one fixed placed object: a single name, type, transform values,
 * asset path, model flag and shadow settings. It also holds checkpoint location, terrain sound and
 * ambience sound fields of the same types that CCheckpoint.Initialize takes, and Scale defaults to
 * Vector3.one.
 */
using UnityEngine;
using UnityEngine.Rendering;

[System.Serializable]
public class CStaticObject
{
    public string ObjectName;
    [ HideInInspector ]
    public CContainer.eObjectType ObjectType;
    [ HideInInspector ]
    public Vector3 Scale = Vector3.one;
    public Vector3 Position;
    [ HideInInspector ]
    public Quaternion Rotation;
    [ HideInInspector ]
    public string Path;
    [ HideInInspector ]
    public CCheckpoint.eLocation CheckpointLocation;
    [ HideInInspector ]
    public CSoundManager.eTerrainSound CheckpointTerrainSound;
    [ HideInInspector ]
    public CSoundManager.eAmbienceSound CheckpointAmbienceSound;
    [ HideInInspector ]
    public bool IsModel;
    [ HideInInspector ]
    public UnityEngine.Rendering.ShadowCastingMode CastShadows = ShadowCastingMode.On;
    [ HideInInspector ]
    public bool ReceiveShadows = true;
}
