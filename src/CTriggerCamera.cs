/*
 * Holds left and right camera settings for a trigger. At Start it parses the optional override
 * position and rotation strings into the hidden vector and quaternion fields. Each string is split
 * on commas and read with the invariant culture, so decimals use a dot and "1.5,2,-3" gives (1.5,
 * 2, -3).
 */
using System;
using System.Globalization;
using UnityEngine;

public class CTriggerCamera : MonoBehaviour
{
	[Header( "LEFT:" )]
	public float
		LeftTransitionTime;
    [Header( "OR Override Cam:" )]
    public string
        LeftPosition;
    public string
        LeftRotation;
    public bool
        LeftLookAtSkater;

    [Header( "RIGHT:" )]
	public float
		RightTransitionTime;
    [Header( "OR Override Cam:" )]
    public string
        RightPosition;
    public string
        RightRotation;
    public bool
        RightLookAtSkater;

    /// <summary>
    /// Filled only in Start, so code that reads these earlier sees default values.
    /// </summary>
    [HideInInspector]
    public Vector3
        LeftPos;
    [HideInInspector]
    public Quaternion
        LeftRot;

    [HideInInspector]
    public Vector3
        RightPos;
    [HideInInspector]
    public Quaternion
        RightRot;

    // Camera to Follow while walking
    [Header( "Follow Cam:" )]
    public CCameraManager.eCameraProfile
        LeftFollowCam = CCameraManager.eCameraProfile.OVERRIDE;

    [Header( "Follow Cam:" )]
    public CCameraManager.eCameraProfile
        RightFollowCam = CCameraManager.eCameraProfile.OVERRIDE;

    void Start()
    {
        LeftPos = Vector3.zero;
        if ( string.Equals( LeftPosition, string.Empty ) == false )
        {
            string[] pos = LeftPosition.Split( ',' );
            // A position needs exactly three parts, so "1,2" or "1,2,3,4" leaves LeftPos at zero.
            if ( pos.Length == 3 )
            {
                LeftPos = new Vector3(
                    (float)Convert.ToDouble(pos[0], CultureInfo.InvariantCulture),
                    (float)Convert.ToDouble(pos[1], CultureInfo.InvariantCulture),
                    (float)Convert.ToDouble(pos[2], CultureInfo.InvariantCulture) );
            }
        }

        LeftRot = Quaternion.identity;
        if ( string.Equals( LeftRotation, string.Empty ) == false )
        {
            string[] rot = LeftRotation.Split( ',' );
            // A rotation needs exactly four parts, used as the raw x, y, z and w components in
            // that order, without normalizing.
            if ( rot.Length == 4 )
            {
                LeftRot = new Quaternion(
                    (float)Convert.ToDouble(rot[0], CultureInfo.InvariantCulture),
                    (float)Convert.ToDouble(rot[1], CultureInfo.InvariantCulture),
                    (float)Convert.ToDouble(rot[2], CultureInfo.InvariantCulture),
                    (float)Convert.ToDouble(rot[3], CultureInfo.InvariantCulture) );
            }
        }

        // The right-side values follow the same rules as the left.
        RightPos = Vector3.zero;
        if ( string.Equals( RightPosition, string.Empty ) == false )
        {
            string[] pos = RightPosition.Split( ',' );
            if ( pos.Length == 3 )
            {
                RightPos = new Vector3(
                    (float)Convert.ToDouble(pos[0], CultureInfo.InvariantCulture),
                    (float)Convert.ToDouble(pos[1], CultureInfo.InvariantCulture),
                    (float)Convert.ToDouble(pos[2], CultureInfo.InvariantCulture) );
            }
        }

        RightRot = Quaternion.identity;
        if ( string.Equals( RightRotation, string.Empty ) == false )
        {
            string[] rot = RightRotation.Split( ',' );
            if ( rot.Length == 4 )
            {
                RightRot = new Quaternion(
                    (float)Convert.ToDouble(rot[0], CultureInfo.InvariantCulture),
                    (float)Convert.ToDouble(rot[1], CultureInfo.InvariantCulture),
                    (float)Convert.ToDouble(rot[2], CultureInfo.InvariantCulture),
                    (float)Convert.ToDouble(rot[3], CultureInfo.InvariantCulture) );
            }
        }
    }
}
