/*
 * Holds camera settings for being inside or outside a volume. At Start it turns the optional
 * override position and rotation strings into hidden Vector3 and Quaternion fields. Strings are
 * split on commas and parsed with the invariant culture, so "0,4.5,-10" becomes (0, 4.5, -10)
 * whatever the device's locale.
 */
using System;
using System.Globalization;
using UnityEngine;

public class CTriggerCameraVolume : MonoBehaviour 
{
    [Header ("INSIDE:")]
	public float 
		EnterTransitionTime;
    [Header ("OR Override Cam:")]
    public string
        InsidePosition;
    public string
        InsideRotation;
    public bool
        InsideLookAtSkater;

    [Header ("OUTSIDE:")]
	public	float
		ExitTransitionTime;
    [Header ("OR Override Cam:")]
    public string
		OutsidePosition;
    public string
        OutsideRotation;
    public bool
        OutsideLookAtSkater;

    /// <summary>
    /// Set only by Start, so they hold default values until it runs.
    /// </summary>
    [HideInInspector]
	public Vector3
		InsidePos;
	[HideInInspector]
	public Quaternion
		InsideRot;
	
	[HideInInspector]
	public Vector3
		OutsidePos;
	[HideInInspector]
	public Quaternion
		OutsideRot;

    // Camera to Follow while Inside and Outside Volume
    [Header( "Follow Cam:" )]
    public CCameraManager.eCameraProfile
        InsideFollowCam = CCameraManager.eCameraProfile.OVERRIDE;

    [Header( "Follow Cam:" )]
    public CCameraManager.eCameraProfile
        OutsideFollowCam = CCameraManager.eCameraProfile.OVERRIDE;

    void Start()
    {
        InsidePos = Vector3.zero;
        if ( string.Equals( InsidePosition, string.Empty ) == false )
        {
            string[] pos = InsidePosition.Split(',');
            // Exactly three parts are required, so "1,2" is ignored and InsidePos stays zero.
            if ( pos.Length == 3 )
            {
                InsidePos = new Vector3(
                    (float)Convert.ToDouble( pos[ 0 ], CultureInfo.InvariantCulture ),
                    (float)Convert.ToDouble( pos[ 1 ], CultureInfo.InvariantCulture ),
                    (float)Convert.ToDouble( pos[ 2 ], CultureInfo.InvariantCulture ) );
            }
        }

        InsideRot = Quaternion.identity;
        if ( string.Equals( InsideRotation, string.Empty ) == false )
        {
            string[] rot = InsideRotation.Split(',');
            // The four parts map to x, y, z and w in order and are used as given, without
            // normalizing.
            if ( rot.Length == 4 )
            {
                InsideRot = new Quaternion(
                    (float)Convert.ToDouble( rot[ 0 ], CultureInfo.InvariantCulture ),
                    (float)Convert.ToDouble( rot[ 1 ], CultureInfo.InvariantCulture ),
                    (float)Convert.ToDouble( rot[ 2 ], CultureInfo.InvariantCulture ),
                    (float)Convert.ToDouble( rot[ 3 ], CultureInfo.InvariantCulture ) );
            }
        }

        // The outside values follow the same rules as the inside ones.
        OutsidePos = Vector3.zero;
        if ( string.Equals( OutsidePosition, string.Empty ) == false )
        {
            string[] pos = OutsidePosition.Split(',');
            if ( pos.Length == 3 )
            {
                OutsidePos = new Vector3(
                    (float)Convert.ToDouble( pos[ 0 ], CultureInfo.InvariantCulture ),
                    (float)Convert.ToDouble( pos[ 1 ], CultureInfo.InvariantCulture ),
                    (float)Convert.ToDouble( pos[ 2 ], CultureInfo.InvariantCulture ) );
            }
        }

        OutsideRot = Quaternion.identity;
        if ( string.Equals( OutsideRotation, string.Empty ) == false )
        {
            string[] rot = OutsideRotation.Split(',');
            if ( rot.Length == 4 )
            {
                OutsideRot = new Quaternion(
                    (float)Convert.ToDouble( rot[ 0 ], CultureInfo.InvariantCulture ),
                    (float)Convert.ToDouble( rot[ 1 ], CultureInfo.InvariantCulture ),
                    (float)Convert.ToDouble( rot[ 2 ], CultureInfo.InvariantCulture ),
                    (float)Convert.ToDouble( rot[ 3 ], CultureInfo.InvariantCulture ) );
            }
        }
    }
}
