/*
 * Serializable description of one placeable object: up to twelve name slots, its object type,
 * position, rotation, scale, asset path, a model flag and shadow settings. Slots 1–11 default to
 * empty strings, Object0Name has no initializer, and shadows default to cast on and received.
 */
using UnityEngine;
using UnityEngine.Rendering;

[System.Serializable]
public class CRandomObject
{
    public string Object0Name;
    public string Object1Name = string.Empty;
    public string Object2Name = string.Empty;
    public string Object3Name = string.Empty;
    public string Object4Name = string.Empty;
    public string Object5Name = string.Empty;
    public string Object6Name = string.Empty;
    public string Object7Name = string.Empty;
    public string Object8Name = string.Empty;
    public string Object9Name = string.Empty;
    public string Object10Name = string.Empty;
    public string Object11Name = string.Empty;
    [ HideInInspector ]
    public CContainer.eObjectType ObjectType;
    public Vector3 Position;
    [ HideInInspector ]
    public Quaternion Rotation;
    [ HideInInspector ]
    public Vector3 Scale;
    [ HideInInspector ]
    public string Path;
    [ HideInInspector ]
    public bool IsModel;
    [ HideInInspector ]
    public UnityEngine.Rendering.ShadowCastingMode CastShadows = ShadowCastingMode.On;
    [ HideInInspector ]
    public bool ReceiveShadows = true;
}
