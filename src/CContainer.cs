/*
 * Rebuilds a node's children from serialized lists. Load finds a "static" and a "random" child,
 * then loadStaticObject and loadRandomObject load each prefab from Resources using Path plus name,
 * instantiate it under a category child (buildings, ground, items, props, endless, sk8), apply the
 * stored transform, shadows and tag, and recurse into nested containers. Each successfully
 * instantiated object is recorded in spawnedObjects so Unload can destroy it before the next load,
 * while getAll walks the same category children to find everything present. In play mode the
 * DeleteIf filter, checked against CGame settings, can destroy the whole node instead.
 * endlessPiece is handed down through the recursion, so nested loads report to one piece.
 */
using Dreamteck.Splines;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class CContainer : MonoBehaviour 
{
	// =============================================================================================================================================
	// Static Variables ============================================================================================================================
	// =============================================================================================================================================

	public enum eFilterCategory
	{
		NEVER,
		HIDING_BUILDINGS,
		/// <summary>
		/// Acted on by Load in play mode: the container is destroyed when CGame.CreateProps is
		/// false.
		/// </summary>
		HIDING_PROPS,
		/// <summary>
		/// Acted on by Load in play mode: the container is destroyed when CGame.CreateVehicles is
		/// false.
		/// </summary>
		HIDING_VEHICLES
	}

	// Enum for different obejct types.
	public enum eObjectType
	{
		/// <summary>
		/// With NONE the loaders choose the parent by searching Path for a folder segment such as
		/// "Props/" instead of mapping the type.
		/// </summary>
		NONE,
	    BUILDINGS,
		GROUND,
		ITEMS,
		PROPS,
		ENDLESS,
		SK8
    }

	// =============================================================================================================================================
	// Public Variables ============================================================================================================================
	// =============================================================================================================================================

	// The delete-if variable for this container.
	public eFilterCategory DeleteIf = eFilterCategory.NEVER;

	// This is the list that holds the static object data.
	public List<CStaticObject> StaticData;

	// This is the list that holds the random object data.
	public List<CRandomObject> RandomData;

	// =============================================================================================================================================
	// Private Variables ===========================================================================================================================
	// =============================================================================================================================================

	private Transform staticLoadRoot = null;
	/// <summary>
	/// Set by Load before any random object loads; loadRandomObject uses it as the root for parent
	/// lookup.
	/// </summary>
	private Transform randomLoadRoot = null;
	/// <summary>
	/// Copied from Load's argument and passed unchanged to nested containers; it receives
	/// TotalSubObjects increments and special pickups.
	/// </summary>
	private CEndlessPiece endlessPiece = null;
	/// <summary>
	/// Instances created by the most recent Load. It is null until the first Load, which Unload
	/// handles by doing nothing.
	/// </summary>
	private List<GameObject> spawnedObjects = null;
	private List<GameObject> tempObjects = null;
	/// <summary>
	/// Assigned only by Load in play mode; loadStaticObject reads it only when playing.
	/// </summary>
	private CGame game = null;
	/// <summary>
	/// Scratch list reused by getRandomObjectName, cleared on every call.
	/// </summary>
	private List<string> tempRandomObjectNames = null;

	// =============================================================================================================================================
	// Private Methods =============================================================================================================================
	// =============================================================================================================================================

	// Method strips all the path and unity appended characters from the object name.
	private string stripName(string name)
	{
		// Example: "House (3)" keeps "House" after the space split, and "House(Clone)" keeps
		// "House" after the '(' split.
		string[] pathSplit = name.Split(' ');
		string[] strippedName = pathSplit[0].Split('(');
		return strippedName[0];
	}

	// =============================================================================================================================================

	// Method checks to see if the node is a reserved name.
	private bool isReservedNodeName(string name)
	{
		// Matches only the all-lowercase and capitalized forms of four category names; "endless"
		// and "sk8" are not matched.
		if (string.Equals(name, "Buildings") ||
			string.Equals(name, "buildings") ||
			string.Equals(name, "Ground") ||
			string.Equals(name, "ground") ||
			string.Equals(name, "Items") ||
			string.Equals(name, "items") ||
			string.Equals(name, "Props") ||
			string.Equals(name, "props"))
		{
			return true;
		}

		return false;
	}

	// =============================================================================================================================================

	private bool isTreeEmpty()
	{
		// Counts only the children of the category nodes, so a container whose category nodes
		// exist but hold nothing is empty.
		return (getAll().Count == 0);
	}

	// =============================================================================================================================================

	private List<Transform> getAll()
	{
		// Collects only the direct children of each category node under both roots. A missing root
		// or category is skipped, and deeper descendants are not included.
		List<Transform> all = new List<Transform>();
		// Transform.Find is case-sensitive, so the lowercase name is tried first and the
		// capitalized one second.
		Transform staticData = gameObject.transform.Find("static");
		if (staticData == null)
		{
			staticData = gameObject.transform.Find("Static");
		}
		if (staticData != null)
		{
			// Add all the child objects.
			Transform buildings = staticData.Find("buildings");
			if (buildings == null)
			{
				buildings = staticData.Find("Buildings");
			}
			if (buildings != null)
			{
				foreach (Transform child in buildings)
				{
					all.Add(child);
				}
			}
			Transform ground = staticData.Find("ground");
			if (ground == null)
			{
				ground = staticData.Find("Ground");
			}
			if (ground != null)
			{
				foreach (Transform child in ground)
				{
					all.Add(child);
				}
			}
			Transform items = staticData.Find("items");
			if (items == null)
			{
				items = staticData.Find("Items");
			}
			if (items != null)
			{
				foreach (Transform child in items)
				{
					all.Add(child);
				}
			}
			Transform props = staticData.Find("props");
			if (props == null)
			{
				props = staticData.Find("Props");
			}
			if (props != null)
			{
				foreach (Transform child in props)
				{
					all.Add(child);
				}
			}
			Transform endless = staticData.Find("endless");
			if (endless == null)
			{
				endless = staticData.Find("Endless");
			}
			if (endless != null)
			{
				foreach (Transform child in endless)
				{
					all.Add(child);
				}
			}
			Transform sk8 = staticData.Find("sk8");
			if (sk8 == null)
			{
				sk8 = staticData.Find("Sk8");
			}
			if (sk8 != null)
			{
				foreach (Transform child in sk8)
				{
					all.Add(child);
				}
			}
		}
		// The same six categories are read for the random root, and their children are appended
		// after the static ones.
		Transform randomData = gameObject.transform.Find("random");
		if (randomData == null)
		{
			randomData = gameObject.transform.Find("Random");
		}
		if (randomData != null)
		{
			// Add all the child objects.
			Transform buildings = randomData.Find("buildings");
			if (buildings == null)
			{
				buildings = randomData.Find("Buildings");
			}
			if (buildings != null)
			{
				foreach (Transform child in buildings)
				{
					all.Add(child);
				}
			}
			Transform ground = randomData.Find("ground");
			if (ground == null)
			{
				ground = randomData.Find("Ground");
			}
			if (ground != null)
			{
				foreach (Transform child in ground)
				{
					all.Add(child);
				}
			}
			Transform items = randomData.Find("items");
			if (items == null)
			{
				items = randomData.Find("Items");
			}
			if (items != null)
			{
				foreach (Transform child in items)
				{
					all.Add(child);
				}
			}
			Transform props = randomData.Find("props");
			if (props == null)
			{
				props = randomData.Find("Props");
			}
			if (props != null)
			{
				foreach (Transform child in props)
				{
					all.Add(child);
				}
			}
			Transform endless = randomData.Find("endless");
			if (endless == null)
			{
				endless = randomData.Find("Endless");
			}
			if (endless != null)
			{
				foreach (Transform child in endless)
				{
					all.Add(child);
				}
			}
			Transform sk8 = randomData.Find("sk8");
			if (sk8 == null)
			{
				sk8 = randomData.Find("Sk8");
			}
			if (sk8 != null)
			{
				foreach (Transform child in sk8)
				{
					all.Add(child);
				}
			}
		}

		return all;
	}

	// =============================================================================================================================================

	private string getRandomObjectName(CRandomObject randomObject)
    {
		if (tempRandomObjectNames == null)
		{
			tempRandomObjectNames = new List<string>();
		}
		else
		{
			tempRandomObjectNames.Clear();
		}

		// Object0Name is always added. Each of the eleven other slots is added only when it is not
		// string.Empty.
		tempRandomObjectNames.Add(randomObject.Object0Name);

		if (!string.Equals(randomObject.Object1Name, string.Empty))
		{
			tempRandomObjectNames.Add(randomObject.Object1Name);
		}
		if (!string.Equals(randomObject.Object2Name, string.Empty))
		{
			tempRandomObjectNames.Add(randomObject.Object2Name);
		}
		if (!string.Equals(randomObject.Object3Name, string.Empty))
		{
			tempRandomObjectNames.Add(randomObject.Object3Name);
		}
		if (!string.Equals(randomObject.Object4Name, string.Empty))
		{
			tempRandomObjectNames.Add(randomObject.Object4Name);
		}
		if (!string.Equals(randomObject.Object5Name, string.Empty))
		{
			tempRandomObjectNames.Add(randomObject.Object5Name);
		}
		if (!string.Equals(randomObject.Object6Name, string.Empty))
		{
			tempRandomObjectNames.Add(randomObject.Object6Name);
		}
		if (!string.Equals(randomObject.Object7Name, string.Empty))
		{
			tempRandomObjectNames.Add(randomObject.Object7Name);
		}
		if (!string.Equals(randomObject.Object8Name, string.Empty))
		{
			tempRandomObjectNames.Add(randomObject.Object8Name);
		}
		if (!string.Equals(randomObject.Object9Name, string.Empty))
		{
			tempRandomObjectNames.Add(randomObject.Object9Name);
		}
		if (!string.Equals(randomObject.Object10Name, string.Empty))
		{
			tempRandomObjectNames.Add(randomObject.Object10Name);
		}
		if (!string.Equals(randomObject.Object11Name, string.Empty))
		{
			tempRandomObjectNames.Add(randomObject.Object11Name);
		}

		// Integer Random.Range excludes its upper bound, so with three names the index is 0, 1 or
		// 2.
		return tempRandomObjectNames[Random.Range(0, tempRandomObjectNames.Count)];
    }

	// =============================================================================================================================================

	private Transform getObjectParent(Transform rootXform, eObjectType objectType)
	{
		// Returns null for NONE or any unlisted type, and the caller passes that result straight
		// to Instantiate as the parent.
		if (objectType == eObjectType.BUILDINGS)
		{
			Transform parent = rootXform.Find("buildings");
			if (parent == null)
			{
				parent = rootXform.Find("Buildings");
			}
			return parent;
		}
		else if (objectType == eObjectType.GROUND)
		{
			Transform parent = rootXform.Find("ground");
			if (parent == null)
			{
				parent = rootXform.Find("Ground");
			}
			return parent;
		}
		else if (objectType == eObjectType.ITEMS)
		{
			Transform parent = rootXform.Find("items");
			if (parent == null)
			{
				parent = rootXform.Find("Items");
			}
			return parent;
		}
		else if (objectType == eObjectType.PROPS)
		{
			Transform parent = rootXform.Find("props");
			if (parent == null)
			{
				parent = rootXform.Find("Props");
			}
			return parent;
		}
		else if (objectType == eObjectType.ENDLESS)
		{
			Transform parent = rootXform.Find("endless");
			if (parent == null)
			{
				parent = rootXform.Find("Endless");
			}
			return parent;
		}
		else if (objectType == eObjectType.SK8)
		{
			Transform parent = rootXform.Find("sk8");
			if (parent == null)
			{
				parent = rootXform.Find("Sk8");
			}
			return parent;
		}

		return null;
	}

	// =============================================================================================================================================

	// Method gets the object's parent.
	private Transform getObjectParent(Transform rootXform, string path)
	{
		// Checks run in order and are case-sensitive. A path holding both "Items/" and "Props/"
		// resolves to items, and a lowercase "props/" matches nothing and returns null.
		if (path.Contains("Buildings/"))
		{
			Transform parent = rootXform.Find("buildings");
			if (parent == null)
			{
				parent = rootXform.Find("Buildings");
			}
			return parent;
		}
		else if (path.Contains("Ground/"))
		{
			Transform parent = rootXform.Find("ground");
			if (parent == null)
			{
				parent = rootXform.Find("Ground");
			}
			return parent;
		}
		else if (path.Contains("Items/"))
		{
			Transform parent = rootXform.Find("items");
			if (parent == null)
			{
				parent = rootXform.Find("Items");
			}
			return parent;
		}
		else if (path.Contains("Props/"))
		{
			Transform parent = rootXform.Find("props");
			if (parent == null)
			{
				parent = rootXform.Find("Props");
			}
			return parent;
		}
		else if (path.Contains("Endless/"))
		{
			Transform parent = rootXform.Find("endless");
			if (parent == null)
			{
				parent = rootXform.Find("Endless");
			}
			return parent;
		}
		else if (path.Contains("Sk8/"))
		{
			Transform parent = rootXform.Find("sk8");
			if (parent == null)
			{
				parent = rootXform.Find("Sk8");
			}
			return parent;
		}

		return null;
	}

	// =============================================================================================================================================
	// Public Methods ==============================================================================================================================
	// =============================================================================================================================================

	// Debug load call for the button.
	public void BtnLoad()
    {
		CEndlessPiece endlessPiece = gameObject.GetComponent<CEndlessPiece>();
		if (endlessPiece != null)
		{
			// Reset so the logged count covers only this load, including nested containers that
			// share the same piece.
			endlessPiece.TotalSubObjects = 0;
        }
		
		// Passing true also destroys untracked children, but only when running in the editor.
		Load(true, endlessPiece);

		if (endlessPiece != null)
		{
			string name = stripName(gameObject.name);
			Debug.Log("Loading: " + name + " - num objects : " + endlessPiece.TotalSubObjects);
		}
    }

	// =============================================================================================================================================

	// Method instantiates all the container's objects.
	public void Load(bool unloadUntracked, CEndlessPiece _endlessPiece = null)
	{
		bool deleteThis = false;
		// The delete filter is evaluated only in play mode; outside it the container always loads.
		if (Application.isPlaying == true)
		{
			game = CGame.Instance;
			if (DeleteIf != eFilterCategory.NEVER)
			{
				if (game.CreateProps == false && DeleteIf == eFilterCategory.HIDING_PROPS)
				{
					deleteThis = true;
				}
				else if (game.CreateVehicles == false && DeleteIf == eFilterCategory.HIDING_VEHICLES)
				{
					deleteThis = true;
				}
			}
		}

		endlessPiece = _endlessPiece;

		// Unload the container.
		Unload();
		// A fresh list after Unload, so only this load's instances are tracked.
		spawnedObjects = new List<GameObject>();

		// If we want to unload untracked children unload untracked children.
		if (unloadUntracked == true && Application.isEditor == true)
		{
			// Runs after Unload and destroys every remaining child of the category nodes. Outside
			// the editor this step is skipped.
			unloadUntrackedObjects();
		}

		// The node is destroyed only after unloading. Destroy is deferred to the end of the frame,
		// and the method returns before anything is instantiated.
		if (deleteThis == true)
		{
			Destroy(gameObject);
			return;
		}

		staticLoadRoot = gameObject.transform.Find("static");
		if (staticLoadRoot == null)
		{
			staticLoadRoot = gameObject.transform.Find("Static");
		}
		// The error is logged only when there is static data to place. With no data the else
		// branch runs a loop of zero iterations.
		if (staticLoadRoot == null && StaticData != null && StaticData.Count > 0)
		{
			Debug.Log("Load ERROR: 'Static' child object not found.");
		}
		else if (StaticData != null)
		{
			// Instantiate all our loaded objects.
			for (int i = 0; i < StaticData.Count; ++i)
			{
				// loadStaticObject depends on staticLoadRoot, which must be assigned above before
				// this loop.
				loadStaticObject(i, unloadUntracked);
			}
		}

		// Resolved just like the static root and read by loadRandomObject.
		randomLoadRoot = gameObject.transform.Find("random");
		if (randomLoadRoot == null)
		{
			randomLoadRoot = gameObject.transform.Find("Random");
		}
		if (randomLoadRoot == null && RandomData != null && RandomData.Count > 0)
		{
			Debug.Log("Load ERROR: 'Random' child object not found.");
		}
		else if (RandomData != null)
		{
			// Instantiate all our loaded objects.
			for (int i = 0; i < RandomData.Count; ++i)
			{
				loadRandomObject(i, unloadUntracked);
			}
		}
	}

	// =============================================================================================================================================

	private void loadStaticObject(int staticObjectIndex, bool unloadUntracked)
    {
		GameObject spawnedObject = null;
		bool inPlayMode = Application.isPlaying;
		CStaticObject staticObjectData = StaticData[staticObjectIndex];

		// Path and name are joined with nothing between them, so Path must end in '/'; for example
		// "Props/" plus "Bench" gives "Props/Bench".
		StringBuilder fullPath = new StringBuilder();
		fullPath.Append(staticObjectData.Path);
		fullPath.Append(staticObjectData.ObjectName);
		string fullPathStr = fullPath.ToString();
		// When no GameObject asset exists at that Resources path, the entry is skipped without
		// being counted or tracked.
		Object load = Resources.Load(fullPathStr, typeof(GameObject));
		if (load == null)
		{
			Debug.Log("# # # CAN'T FIND: " + fullPathStr + " in container: " + stripName(gameObject.name) + " !!!");
			return;
		}

		Transform parent;
		// With NONE the parent comes from folder text in Path; any other type maps to its fixed
		// category child.
		if (staticObjectData.ObjectType == eObjectType.NONE)
		{
			parent = getObjectParent(staticLoadRoot, staticObjectData.Path);
		}
		else
		{
			parent = getObjectParent(staticLoadRoot, staticObjectData.ObjectType);
		}
		spawnedObject = Instantiate(load, parent) as GameObject;
		if (spawnedObject == null)
		{
			Debug.Log("# # # CAN'T INSTANTIATE: " + fullPathStr + " in container: " + stripName(gameObject.name) + " !!!");
			return;
		}

		// Ensure special drinks are contained.
		if (staticObjectData.ObjectType == eObjectType.ITEMS || staticObjectData.Path.Contains("tems"))
		{
			CSpecialPickup specialPickup = spawnedObject.GetComponent<CSpecialPickup>();
			if (specialPickup != null)
			{
                if (inPlayMode == true)
                {
                    // In play mode the order is: initialize directly when testing, otherwise
                    // register with the endless piece, otherwise register with the current level.
                    // If none applies, the pickup is left alone.
                    if (game.CareerManager.IsTesting())
                    {
                        specialPickup.Initialize(CTriggerPickup.ePickupType.DRINK, false);
                    }
                    else if (endlessPiece != null)
                    {
                        endlessPiece.AddSpecialPickup(spawnedObject.transform);
                    }
                    else if (game.CareerManager.currentCLevel != null)
                    {
                        game.CareerManager.currentCLevel.AddSpecialPickup(specialPickup);
                    }
                }
                else
                {
                    // Outside play mode no game state is read, so special pickups are initialized
                    // directly as drinks.
                    specialPickup.Initialize(CTriggerPickup.ePickupType.DRINK, false);
                }
			}
            // Otherwise set up powerups.
            else if (inPlayMode == false)
			{
				CTriggerPickup pickup = spawnedObject.GetComponent<CTriggerPickup>();
				if (pickup != null)
				{
					pickup.Initialize();
					pickup.Activate();
				}
			}
		}

		if (endlessPiece != null)
		{
			// Incremented only after a successful instantiate, so assets that are missing or fail
			// to instantiate do not raise the count.
			endlessPiece.TotalSubObjects++;
		}

		load = null;

		spawnedObject.SetActive(true);

		spawnedObject.transform.localPosition = staticObjectData.Position;
		spawnedObject.transform.localRotation = staticObjectData.Rotation;

		// Set scale.
		// If scale is too small.
		if (staticObjectData.Scale.x < 0.001f)
		{
			staticObjectData.Scale = Vector3.one;
		}
		spawnedObject.transform.localScale = staticObjectData.Scale;

		// Set shadows.
		MeshRenderer meshRenderer = spawnedObject.GetComponent<MeshRenderer>();
		if (meshRenderer != null)
		{
			// Only a MeshRenderer on the spawned root is changed; renderers on its children keep
			// their prefab settings.
			meshRenderer.shadowCastingMode = staticObjectData.CastShadows;
			meshRenderer.receiveShadows = staticObjectData.ReceiveShadows;
		}

		// Checkpoint state
		CCheckpoint checkpoint = spawnedObject.gameObject.GetComponent<CCheckpoint>();
		// Checkpoint fields come from the stored data and override whatever the prefab holds.
		if (checkpoint != null)
		{
			checkpoint.Location = staticObjectData.CheckpointLocation;
			checkpoint.TerrainSound = staticObjectData.CheckpointTerrainSound;
			checkpoint.AmbienceSound = staticObjectData.CheckpointAmbienceSound;
		}

		// If it's marked as a model.
		if (staticObjectData.IsModel == true || staticObjectData.Path.Contains("Models/"))
		{
			spawnedObject.tag = "model";
		}

		// Tracked only after setup; entries that returned early are never added and so are never
		// destroyed by Unload.
		spawnedObjects.Add(spawnedObject);

		// Check for embedded containers and load.
		CContainer container = spawnedObject.GetComponent<CContainer>();
		if (container != null)
		{
			// A nested container loads with the same flag and endless piece, so its objects count
			// toward the same TotalSubObjects.
			container.Load(unloadUntracked, endlessPiece);
		}
	}

	// =============================================================================================================================================

	private void loadRandomObject(int randomObjectIndex, bool unloadUntracked)
    {
		CRandomObject randomObjectData = RandomData[randomObjectIndex];
		GameObject spawnedObject = null;
		// A name is drawn on every load, so reloading the same entry can pick a different prefab
		// from its list.
		string finalName = getRandomObjectName(randomObjectData);

		StringBuilder fullPath = new StringBuilder();
		fullPath.Append(randomObjectData.Path);
		fullPath.Append(finalName);
		string fullPathStr = fullPath.ToString();
		Object load = Resources.Load(fullPathStr, typeof(GameObject));
		if (load == null)
		{
			Debug.Log("# # # CAN'T FIND: " + fullPathStr + " in container: " + stripName(gameObject.name) + " !!!");
			return;
		}

		Transform parent;
		// Parent selection follows the same rule as static objects, using randomLoadRoot.
		if (randomObjectData.ObjectType == eObjectType.NONE)
		{
			parent = getObjectParent(randomLoadRoot, randomObjectData.Path);
		}
		else
		{
			parent = getObjectParent(randomLoadRoot, randomObjectData.ObjectType);
		}
		spawnedObject = Instantiate(load, parent) as GameObject;
		if (spawnedObject == null)
		{
			Debug.Log("# # # CAN'T INSTANTIATE: " + fullPathStr + " in container: " + stripName(gameObject.name) + " !!!");
			return;
		}

		load = null;

		spawnedObject.SetActive(true);

		spawnedObject.transform.localPosition = randomObjectData.Position;
		spawnedObject.transform.localRotation = randomObjectData.Rotation;

		// Set scale.
		// If scale is too small.
		if (randomObjectData.Scale.x < 0.001f)
		{
			randomObjectData.Scale = Vector3.one;
		}
		spawnedObject.transform.localScale = randomObjectData.Scale;

		// Set shadows.
		MeshRenderer meshRenderer = spawnedObject.GetComponent<MeshRenderer>();
		if (meshRenderer != null)
		{
			meshRenderer.shadowCastingMode = randomObjectData.CastShadows;
			meshRenderer.receiveShadows = randomObjectData.ReceiveShadows;
		}

		// If it's marked as a model.
		if (randomObjectData.IsModel == true || randomObjectData.Path.Contains("Models/"))
		{
			spawnedObject.tag = "model";
		}

		// Random objects skip pickup and checkpoint setup and are not counted in TotalSubObjects.
		spawnedObjects.Add(spawnedObject);

		// Check for embedded containers and load.
		CContainer container = spawnedObject.GetComponent<CContainer>();
		if (container != null)
		{
			container.Load(unloadUntracked, endlessPiece);
		}
	}

	// =============================================================================================================================================

	// Method unloads all our instantiated game objects.
	public void BtnUnload()
	{
		// Tracked instances are cleared first, then every child still under the category nodes is
		// destroyed, in edit mode and play mode alike.
		Unload();
		unloadUntrackedObjects();
	}

	// =============================================================================================================================================

	public void Unload()
	{
		if (spawnedObjects != null)
		{
			// Iterates backwards. Entries whose objects were already destroyed compare equal to
			// null in Unity and are skipped.
			for (int i = spawnedObjects.Count - 1; i > -1; --i)
			{
				GameObject go = spawnedObjects[i];
				if (go != null)
				{
					// Deactivated first so the object stops being active at once, even though
					// Destroy takes effect only at the end of the frame.
					go.SetActive(false);

					if (Application.isPlaying == true)
					{
						// Destroy is for play mode; in edit mode DestroyImmediate is used because
						// deferred destruction is not processed there.
						Destroy(go);
					}
					else
					{
						DestroyImmediate(go);
					}
				}
			}

			spawnedObjects.Clear();
		}
	}

	// =============================================================================================================================================

	private void unloadUntrackedObjects()
	{
		// Removes and logs every child of the category nodes, whether or not it is tracked in
		// spawnedObjects.
		List<Transform> all = getAll();
		for (int i = all.Count - 1; i > -1; --i)
		{
			if (all[i] != null)
			{
				Debug.Log("REMOVING UNTRACKED OBJECT: " + all[i].gameObject.name + ", FROM CONTAINER: " + gameObject.name);
				all[i].gameObject.SetActive(false);

				if (Application.isPlaying == true)
				{
					Destroy(all[i].gameObject);
				}
				else
				{
					DestroyImmediate(all[i].gameObject);
				}
			}
		}

		all.Clear();
	}

	// =============================================================================================================================================

	// Method checks for if the container is loaded.
	public bool IsLoaded()
	{
		// Checks the hierarchy rather than spawnedObjects, so children placed in the scene without
		// Load also count as loaded.
		return (getAll().Count > 0);
    }
}
