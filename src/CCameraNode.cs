using UnityEngine;

/// <summary>
/// A stored camera pose, parsed from the camera XML.
/// </summary>
public class CCameraNode
{
	public Vector3 Position;
	public Quaternion Rotation;
}
