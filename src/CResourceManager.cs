/*
 * Exposes a singleton set in Awake and sorts the endless-mode piece prefabs under Resources into
 * the EndlessManager's layer and tier lists by parsing their asset names. Initialize only creates
 * an empty ResourceDatabase and flags the manager ready, and PostInitialize starts the
 * parseEndless coroutine. That coroutine registers names rather than objects, consumes the career
 * manager's purchased spot rewards, then drops its references and unloads unused assets one frame
 * later. loadResourceFolder instead instantiates each prefab in a folder as a hidden, parked child
 * and stores it in ResourceDatabase by name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CResourceManager : MonoBehaviour
{
	public static CResourceManager Instance { get; private set;}

    /// <summary>
    /// Maps asset name to an inactive instance parented under this manager.
    /// </summary>
    [HideInInspector] public Dictionary<string, GameObject> ResourceDatabase; // prefabs loaded
    /// <summary>
    /// Position (0, -1000, 0) where stored copies are placed.
    /// </summary>
    private Vector3 pieceDepotPos;
    [HideInInspector] public bool Initialized;

	private IEnumerator parseEnumerator;

    /// <summary>
    /// Highest numbered tier parseEndless looks for; names tagged only with a higher tier are not
    /// registered.
    /// </summary>
    private int currentMaxTier = 3;

	void Awake()
	{
		// If several instances wake, the last one to run Awake is the one Instance holds.
		Instance = this;
		Initialized = false;
	}
	
    public void Initialize() // sets up resource manager for run
    {
        pieceDepotPos = new Vector3(0, -1000, 0);

        loadResources();

		Initialized = true;
	}

    public void PostInitialize()
    {
		StartCoroutine(parseEndless());
	}

    private void loadResources()
    {
    	ResourceDatabase = new Dictionary<string,GameObject>();
    }

    private void loadResourceFolder(string path)
    {
        Object[] objects = Resources.LoadAll(path, typeof(GameObject));

        if(objects == null || objects.Length == 0)
        {
            Debug.Log("# # # CResourceManager loaded nothing from " + path);
            return;
        }

        for (int i = 0; i < objects.Length; i++)
        {
            Object o = objects[i];
            GameObject copy;
            // Each copy becomes a child of this object, so it is destroyed along with it.
            copy = Instantiate(o, gameObject.transform) as GameObject;
            if (copy != null)
            {
            	//HACK CANT RELEASE IN EDITOR: work around for Unity prefab duplicate names error
            	if(ResourceDatabase.ContainsKey(o.name)){
            		Debug.Log("!!! RESOURE: " + o.name + " already exists in Resource Database");
            	}

                copy.SetActive(false);
                copy.transform.position = pieceDepotPos;
                copy.transform.rotation = Quaternion.identity;
                // Keyed by the source asset's name; Dictionary.Add throws ArgumentException on a
                // duplicate key.
                ResourceDatabase.Add(o.name, copy); // we'll load resources as prefab models to make instantiation easier.
            }

            else
            {
                Debug.Log("# # # CResourceManager Couldn't instantiate: " + o.name);
            }
        }
    }

    private IEnumerator parseEndless()
    {
        var path = "Prefabs/Endless";
        // Read before the loop because locked pieces check it; it is cleared once classification
        // ends.
        var purchasedSpotRewards = CGame.Instance.CareerManager.PurchasedSpotRewards;
		Object[] allResources = Resources.LoadAll(path, typeof(GameObject));
        if (allResources == null || allResources.Length == 0)
        {
            Debug.Log("# # # CResourceManager loaded nothing from " + path);
            yield return null;
        }

		var piecePrefabLayers = CGame.Instance.EndlessManager.PiecePrefabLayers;
        for (int i = 0; i < allResources.Length; i++)
        {
            Object o = allResources[i];
            // Only assets whose names contain "endless_" are classified; the rest are ignored.
            if (o.name.Contains("endless_"))
            {
                var layerSet = false;
                var layerEnum = CEndlessManager.eLayer.STREETS;
                
                var tierSet = false;
                var tierEnum = CEndlessManager.ePieceTier.TIER_01;

                var typeEnum = CEndlessManager.ePieceType.NORMAL;

                var lockedResource = false;

                // Layer is the first match in the order Space, Clouds, Rooftops, Streets, Subways,
                // Mines.
                if (o.name.Contains("_Space_"))
                {
					layerEnum = CEndlessManager.eLayer.SPACE;
                    layerSet = true;
				}
                else if (o.name.Contains("_Clouds_"))
                {
                    layerEnum = CEndlessManager.eLayer.CLOUDS;
                    layerSet = true;
				}
                else if (o.name.Contains("_Rooftops_"))
                {
                    layerEnum = CEndlessManager.eLayer.ROOFTOPS;
                    layerSet = true;
                }
                else if (o.name.Contains("_Streets_"))
                {
                    layerEnum = CEndlessManager.eLayer.STREETS;
                    layerSet = true;
				}
				else if (o.name.Contains("_Subways_"))
				{
					layerEnum = CEndlessManager.eLayer.SUBWAYS;
					layerSet = true;
				}
				else if (o.name.Contains("_Mines_"))
				{
					layerEnum = CEndlessManager.eLayer.MINES;
                    layerSet = true;
				}

                //Skater Shop
                if (o.name.Contains("_T0"))
                {
                    tierEnum = CEndlessManager.ePieceTier.TIER_01;
                    typeEnum = CEndlessManager.ePieceType.SKATESHOP;
                    tierSet = true;
                }
                else
                {
					// Tries tiers 1 to currentMaxTier, mapping tier N to enum value N - 1; e.g.
					// "endless_Rooftops_T2LU_x" matches "_T2LU_" at tier 2, giving ROOFTOPS, tier
					// index 1 and LAYER_UP, while "_T1-2_" would make a tier-1 transition.
					for (int tier = 1; tier <= currentMaxTier; tier++)
	                {
	                    lockedResource = o.name.Contains("_Locked");
	                    if (o.name.Contains("_T" + tier + "_"))
	                    {
	                        tierEnum = (CEndlessManager.ePieceTier)(tier - 1);
							typeEnum = CEndlessManager.ePieceType.NORMAL;
							tierSet = true;
						}
						else if (o.name.Contains("_T" + tier + "LU_"))
						{
							tierEnum = (CEndlessManager.ePieceTier)(tier - 1);
							typeEnum = CEndlessManager.ePieceType.LAYER_UP;
							tierSet = true;
						}
						else if (o.name.Contains("_T" + tier + "LD_"))
						{
							tierEnum = (CEndlessManager.ePieceTier)(tier - 1);
							typeEnum = CEndlessManager.ePieceType.LAYER_DOWN;
							tierSet = true;
						}
						else if (o.name.Contains("_T" + tier + "-" + (tier + 1) + "_"))
						{
							tierEnum = (CEndlessManager.ePieceTier)(tier - 1);
							typeEnum = CEndlessManager.ePieceType.TIER_TRANSITION;
							tierSet = true;
						}
					}
                }

				//HACK - the pieces are flat in folder, should be in layer and tier directories
				if (layerSet == true && tierSet == true)
                {
                    // A locked piece already listed among the purchased spot rewards is registered
                    // as unlocked.
                    if (lockedResource && purchasedSpotRewards.ContainsKey(o.name))
                    {
						//backwards compatibility for spot rewards
						lockedResource = false;
					}

					if (lockedResource)
                    {
                        piecePrefabLayers[(int)layerEnum].Tiers[(int)tierEnum].LockedPieces.Add(o.name);
                    }
                    else 
					{
						// Unlocked pieces are listed under their type; locked ones go only to
						// LockedPieces.
						piecePrefabLayers[(int)layerEnum].Tiers[(int)tierEnum].Types[(int)typeEnum].Add(o.name);
					}
				}
            }
            o = null;
        }
		
		// Empties the career manager's purchased spot rewards, so anything reading it afterwards
		// sees no entries.
		purchasedSpotRewards.Clear();

		for (int i = 0; i < allResources.Length; i++)
		{
			allResources[i] = null;
		}

		// Dropping every reference to the loaded prefabs lets UnloadUnusedAssets free them after
		// the frame yield.
		System.Array.Clear(allResources, 0, allResources.Length);
		allResources = null;

		yield return null;
		
		Resources.UnloadUnusedAssets();
	}
}
