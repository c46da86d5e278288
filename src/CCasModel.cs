/*
 * Builds a customizable skater, and optionally a board, from prefabs placed under fixed anchor
 * transforms, then indexes their skinned mesh renderers by looking up hard-coded child names. The
 * base body pieces go into an 11-slot array, with head slots 0–3 and body slots 4–10. Swappable
 * parts go into 12 category maps keyed by child name, and slots 8–11 are filled only when a board
 * root is set. Initialize must run first because Reset, ClearCategory and SetSkin all index those
 * arrays. It ends by calling Reset, so optional parts start hidden and the base body shown.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CCasCategoryMeshRenderers
{
    /// <summary>
    /// Maps a part's child object name to its renderer. Unity does not serialize Dictionary fields,
    /// so this map is only filled at runtime by CCasModel.Initialize.
    /// </summary>
    public Dictionary< string, SkinnedMeshRenderer > MeshRenderers;

    public CCasCategoryMeshRenderers()
    {
        MeshRenderers = new Dictionary< string, SkinnedMeshRenderer >();
    }
}

public class CCasModel : MonoBehaviour
{
    [ Header( "Skater" ) ]
    public Transform          SkaterRoot;
    public GameObject         SkaterPrefab;
    public RuntimeAnimatorController SkaterAnimatorController;

    [ Header( "Board" ) ]
    public Transform          BoardRoot;
    public GameObject         BoardPrefab;
    public RuntimeAnimatorController BoardAnimatorController;

    [ Header( "For Shadows Off" ) ]
    public Transform          BlobShadow;

    /// <summary>
    /// Base body renderers: SetSkin gives slots 0–3 the head texture and slots 4–10 the body
    /// texture.
    /// </summary>
    [ HideInInspector ]
    public SkinnedMeshRenderer[] SkinMeshRenderers;
    /// <summary>
    /// One category per slot 0–11. ClearCategory uses the integer value of its
    /// CCasManager.eCasParts argument as the slot, so the slot order set in Initialize has to agree
    /// with that enum.
    /// </summary>
    [ HideInInspector ]
    public CCasCategoryMeshRenderers[] CasCategoryMeshRenderers;

    [ HideInInspector ]
    public Animator SkaterAnimator;
    [ HideInInspector ]
    public Transform SkaterTransform;

    [ HideInInspector ]
    public Animator BoardAnimator;
    [ HideInInspector ]
    public Transform BoardTransform;

    /// <summary>
    /// Reassigns only when a controller is set. It expects SkaterAnimator to have been fetched
    /// already, which Initialize does only if a controller was set at that time.
    /// </summary>
    public void SetSkaterAnimator()
    {
        if ( SkaterAnimatorController != null )
        {
            SkaterAnimator.runtimeAnimatorController = SkaterAnimatorController;
        }
    }

    /// <summary>
    /// Needs BoardAnimator from Initialize, which exists only when BoardRoot is set. It assigns
    /// BoardAnimatorController even when that is null.
    /// </summary>
    public void SetBoardAnimator()
    {
        BoardAnimator.runtimeAnimatorController = BoardAnimatorController;
    }

    public void Initialize()
    {
        GameObject prefab;

        // Spawning at the root's world pose with it as parent, then forcing local position,
        // rotation and scale to identity, makes the skater sit exactly on SkaterRoot whatever
        // transform the prefab's own root carries.
        prefab      = Instantiate( SkaterPrefab, SkaterRoot.position, SkaterRoot.rotation, SkaterRoot );
        SkaterTransform = prefab.transform;
        SkaterTransform.localPosition = Vector3.zero;
        SkaterTransform.localRotation = Quaternion.identity;
        SkaterTransform.localScale = Vector3.one;

        if ( SkaterAnimatorController != null )
        {
            SkaterAnimator = SkaterTransform.gameObject.GetComponent< Animator >();
            // With root motion off, animation clips cannot move the spawned transform away from
            // its anchor.
            SkaterAnimator.applyRootMotion = false;
            SetSkaterAnimator();
        }

        // grab the default skins
        SkinMeshRenderers    = new SkinnedMeshRenderer[ 11 ];

        // Transform.Find returns null for a missing name, and the chained .gameObject then throws.
        // The prefab must therefore contain CAS_body, its head child and every child named below,
        // spelled exactly.
        Transform body_root = SkaterTransform.Find( "CAS_body" );
        Transform head_root = body_root.Find( "head" );

        SkinMeshRenderers[ 0 ] = head_root.Find( "Head_hat" ).gameObject.GetComponent< SkinnedMeshRenderer >();
        SkinMeshRenderers[ 1 ] = head_root.Find( "Head_face" ).gameObject.GetComponent< SkinnedMeshRenderer >();
        SkinMeshRenderers[ 2 ] = head_root.Find( "head_ears" ).gameObject.GetComponent< SkinnedMeshRenderer >();
        SkinMeshRenderers[ 3 ] = head_root.Find( "head_main" ).gameObject.GetComponent< SkinnedMeshRenderer >();

        SkinMeshRenderers[ 4 ] = body_root.Find( "arms" ).gameObject.GetComponent< SkinnedMeshRenderer >();
        SkinMeshRenderers[ 5 ] = body_root.Find( "hands" ).gameObject.GetComponent< SkinnedMeshRenderer >();
        SkinMeshRenderers[ 6 ] = body_root.Find( "chest" ).gameObject.GetComponent< SkinnedMeshRenderer >();
        SkinMeshRenderers[ 7 ] = body_root.Find( "thighs" ).gameObject.GetComponent< SkinnedMeshRenderer >();
        SkinMeshRenderers[ 8 ] = body_root.Find( "knees" ).gameObject.GetComponent< SkinnedMeshRenderer >();
        SkinMeshRenderers[ 9 ] = body_root.Find( "ankles" ).gameObject.GetComponent< SkinnedMeshRenderer >();
        SkinMeshRenderers[ 10 ] = body_root.Find( "feet" ).gameObject.GetComponent< SkinnedMeshRenderer >();

        // grab all the cas parts
        CasCategoryMeshRenderers = new CCasCategoryMeshRenderers[ 12 ];

        // Each category folder below is read in child order. Dictionary.Add throws on a repeated
        // key, so two children with the same name in one folder stop Initialize.
        Transform parts_root = SkaterTransform.Find( "CAS_parts" );

        Transform part_root;

        // face
        CCasCategoryMeshRenderers category = new CCasCategoryMeshRenderers();
        // The face category holds the same renderer as skin slot 1, so it is both a base piece and
        // a switchable part; Reset relies on its step order to leave it shown.
        category.MeshRenderers.Add( "Head_face",     head_root.Find( "Head_face" ).gameObject.GetComponent< SkinnedMeshRenderer >() );

        CasCategoryMeshRenderers[ 0 ] = category;

        // hats
        part_root  = parts_root.Find( "hats" );
        category = new CCasCategoryMeshRenderers();

        Transform meshXForm;
        // Every direct child becomes one entry keyed by its name; an empty folder yields an empty
        // category.
        for ( int i = 0; i < part_root.childCount; ++i )
        {
            meshXForm  = part_root.GetChild( i );
            category.MeshRenderers.Add( meshXForm.name,     meshXForm.gameObject.GetComponent< SkinnedMeshRenderer >() );
        }

        CasCategoryMeshRenderers[ 1 ] = category;

        // hair
        part_root  = parts_root.Find( "hair" );
        category = new CCasCategoryMeshRenderers();

        for ( int i = 0; i < part_root.childCount; ++i )
        {
            meshXForm  = part_root.GetChild( i );
            category.MeshRenderers.Add( meshXForm.name,     meshXForm.gameObject.GetComponent< SkinnedMeshRenderer >() );
        }

        CasCategoryMeshRenderers[ 2 ] = category;

        // facehair
        part_root  = parts_root.Find( "facehair" );
        category = new CCasCategoryMeshRenderers();

        for ( int i = 0; i < part_root.childCount; ++i )
        {
            meshXForm  = part_root.GetChild( i );
            category.MeshRenderers.Add( meshXForm.name,     meshXForm.gameObject.GetComponent< SkinnedMeshRenderer >() );
        }

        CasCategoryMeshRenderers[ 3 ] = category;

        // glasses
        part_root  = parts_root.Find( "glasses" );
        category = new CCasCategoryMeshRenderers();

        for ( int i = 0; i < part_root.childCount; ++i )
        {
            meshXForm  = part_root.GetChild( i );
            category.MeshRenderers.Add( meshXForm.name,     meshXForm.gameObject.GetComponent< SkinnedMeshRenderer >() );
        }

        CasCategoryMeshRenderers[ 4 ] = category;

        // shirts
        part_root  = parts_root.Find( "shirts" );
        category = new CCasCategoryMeshRenderers();

        for ( int i = 0; i < part_root.childCount; ++i )
        {
            meshXForm  = part_root.GetChild( i );
            category.MeshRenderers.Add( meshXForm.name,     meshXForm.gameObject.GetComponent< SkinnedMeshRenderer >() );
        }

        CasCategoryMeshRenderers[ 5 ] = category;

        // legs
        part_root  = parts_root.Find( "legs" );
        category = new CCasCategoryMeshRenderers();

        for ( int i = 0; i < part_root.childCount; ++i )
        {
            meshXForm  = part_root.GetChild( i );
            category.MeshRenderers.Add( meshXForm.name,     meshXForm.gameObject.GetComponent< SkinnedMeshRenderer >() );
        }

        CasCategoryMeshRenderers[ 6 ] = category;

        // shoes
        part_root  = parts_root.Find( "shoes" );
        category = new CCasCategoryMeshRenderers();

        for ( int i = 0; i < part_root.childCount; ++i )
        {
            meshXForm  = part_root.GetChild( i );
            category.MeshRenderers.Add( meshXForm.name,     meshXForm.gameObject.GetComponent< SkinnedMeshRenderer >() );
        }

        CasCategoryMeshRenderers[ 7 ] = category;

        // boards
        if ( BoardRoot != null )
        {
            prefab      = Instantiate( BoardPrefab, BoardRoot.position, BoardRoot.rotation, BoardRoot );
            BoardTransform = prefab.transform;
            BoardTransform.localPosition = Vector3.zero;
            BoardTransform.localRotation = Quaternion.identity;
            BoardTransform.localScale = Vector3.one;

            BoardAnimator = BoardTransform.GetComponent< Animator >();
            BoardAnimator.applyRootMotion = false;
            SetBoardAnimator();

            // board skin
            Transform board_root = BoardTransform.Find( "epic_skateboard" );

            CCasCategoryMeshRenderers skin_category = new CCasCategoryMeshRenderers();
            skin_category.MeshRenderers.Add( "epic_skateboard",     board_root.gameObject.GetComponent< SkinnedMeshRenderer >() );

            CasCategoryMeshRenderers[ 8 ] = skin_category;

            // top
            Transform part_root_1 = board_root.Find( "Board_Top" );
            CCasCategoryMeshRenderers top_category = new CCasCategoryMeshRenderers();
            top_category.MeshRenderers.Add( "Board_Top",     part_root_1.gameObject.GetComponent< SkinnedMeshRenderer >() );

            CasCategoryMeshRenderers[ 9 ] = top_category;

            // trucks
            Transform part_root_2 = board_root.Find( "Board_Trucks" );
            CCasCategoryMeshRenderers trucks_category = new CCasCategoryMeshRenderers();
            trucks_category.MeshRenderers.Add( "Board_Trucks",     part_root_2.gameObject.GetComponent< SkinnedMeshRenderer >() );

            CasCategoryMeshRenderers[ 10 ] = trucks_category;

            // wheels
            Transform part_root_3 = board_root.Find( "Board_Wheels" );
            CCasCategoryMeshRenderers wheels_category = new CCasCategoryMeshRenderers();
            wheels_category.MeshRenderers.Add( "Board_Wheels",     part_root_3.gameObject.GetComponent< SkinnedMeshRenderer >() );

            CasCategoryMeshRenderers[ 11 ] = wheels_category;
        }

        Reset();
    }

    // turns off all parts back to their default state
    public void Reset()
    {
        // Reset the cas
        for ( int i = 0; i < CasCategoryMeshRenderers.Length; ++i )
        {
            // Null slots are the board categories when no board was spawned.
            if ( CasCategoryMeshRenderers[ i ] != null )
            {
                var enumerator = CasCategoryMeshRenderers[ i ].MeshRenderers.GetEnumerator();
                while ( enumerator.MoveNext() )
                {
                    enumerator.Current.Value.gameObject.SetActive( false );
                }
            }
        }

        // Showing the base body after hiding parts matters: Head_face is in both category 0 and
        // skin slot 1. This order leaves the face visible, while the reverse order would hide it.
        for ( int i = 0; i < SkinMeshRenderers.Length; ++i )
        {
            SkinMeshRenderers[ i ].gameObject.SetActive( true );
        }
    }

    // clears the mesh of that category
    public void ClearCategory( CCasManager.eCasParts eCasPart )
    {
        {
            // The enum's integer value is used directly as the slot index, so it must name a
            // filled slot between 0 and 11.
            var enumerator = CasCategoryMeshRenderers[ (int)eCasPart ].MeshRenderers.GetEnumerator();

            while ( enumerator.MoveNext() )
            {
                var mesh = enumerator.Current;

                // Reading Renderer.material gives this renderer its own material instance, so
                // clearing the texture affects only this part; the part is then hidden as well.
                mesh.Value.material.mainTexture = null;
                mesh.Value.gameObject.SetActive( false );
            }
        }
    }

    /// <summary>
    /// The head texture goes to the hat, face, ears and main head in slots 0–3, and the body
    /// texture to arms through feet in slots 4–10.
    /// </summary>
    public void SetSkin( Texture headTexture, Texture bodyTexture )
    {
        SkinMeshRenderers[ 0 ].material.mainTexture = headTexture;
        SkinMeshRenderers[ 1 ].material.mainTexture = headTexture;
        SkinMeshRenderers[ 2 ].material.mainTexture = headTexture;
        SkinMeshRenderers[ 3 ].material.mainTexture = headTexture;

        SkinMeshRenderers[ 4 ].material.mainTexture = bodyTexture;
        SkinMeshRenderers[ 5 ].material.mainTexture = bodyTexture;
        SkinMeshRenderers[ 6 ].material.mainTexture = bodyTexture;
        SkinMeshRenderers[ 7 ].material.mainTexture = bodyTexture;
        SkinMeshRenderers[ 8 ].material.mainTexture = bodyTexture;
        SkinMeshRenderers[ 9 ].material.mainTexture = bodyTexture;
        SkinMeshRenderers[ 10 ].material.mainTexture = bodyTexture;
    }
}
