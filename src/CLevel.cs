/*
 * Builds a level at runtime from serialized data. Load instantiates checkpoint prefabs under a
 * child named "checkpoints" or "Checkpoints", and Unload destroys them again. Initialize must run
 * first: it stores the game, loads checkpoints, rails and ramps, and in play mode turns the
 * children of a "peds" holder into one pedestrian group per child. Groups are matched to
 * checkpoints by index, so OnEnterCheckpoint respawns the group tied to the checkpoint just
 * reached. Special pickup spots are collected through AddSpecialPickup, and OnLevelLoad then
 * consumes them at random for one drink and a limited number of crates.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Rendering;

public class CLevel : MonoBehaviour
{
    public CEndlessManager.eLayer StartLayer;

    // Objects - - - - - - - - - - - - - - - - - - - - - - - - - - - - 

    [HideInInspector] public List<CCheckpoint> checkpoints;     // Checkpoints
    /// <summary>
    /// Each entry's order sets the order of the checkpoints list; an entry whose prefab fails to
    /// load is skipped, which shifts the indices of later checkpoints.
    /// </summary>
    public List<CStaticObject> CheckpointsData;                 // Checkpoint Definitions

    // Containers
    private List<GameObject> spawnedObjects;                    // currently spawned objects (all checkpoints in 'checkpoints')
    /// <summary>
    /// Holds every checkpoint object instantiated by Load, so that Unload can destroy exactly those
    /// objects.
    /// </summary>
    private List<GameObject> tempObjects;                       // temporarily spawned objects (not checkpoint related)

    // Pedestrians
    private List<CPedGroup> pedGroups;                          // pedestrian group (that all spawn/despawn at the same time) 

    // Special pickups
    private List<CSpecialPickup> specialPickups;                // Level's special pickups (to spawn 1 of each kind at level start);

    // Rails-Ramps - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
    public CContainer trainingRails;                            // has all rails
    /// <summary>
    /// Both containers are loaded in Initialize and then deactivated, so their objects exist but
    /// stay hidden until something re-enables the container.
    /// </summary>
    public CContainer trainingRamps;                            // has all ramps



    /// <summary>
    /// Null until Initialize runs, so checkpoints loaded through BtnLoad before that receive a null
    /// game.
    /// </summary>
    private CGame game;


    // Functions - - - - - - - - - - - - - - - - - - - - - - - - - - - - 

    public void Initialize(CGame _game)
    {
        // AddSpecialPickup and OnLevelLoad both use specialPickups, so neither may run before this
        // method.
        game = _game;
        specialPickups = new List<CSpecialPickup>();

        Load(true);                         // spawn checkpoints

        // Load rails/ramps
        if (trainingRails != null)
        {
            trainingRails.Load(true);                       // spawn all grind rail objects
            trainingRails.gameObject.SetActive(false);      // disable rails container
        }
        if (trainingRamps != null)
        {
            trainingRamps.Load(true);                       // spawn all ramp objects
            trainingRamps.gameObject.SetActive(false);      // disable ramps container
        }


        // Initialize pedestrians
        if (Application.isPlaying)          // initialize only if playing
        {
            // Initialize pedestrian group data (to respawn peds after going back to a previous level)
            pedGroups = new List<CPedGroup>();
            // The lower-case name is tried first, then the capitalised one; a level with neither
            // gets an empty group list and never spawns pedestrians.
            Transform lvlPeds = gameObject.transform.Find("peds");
            if (lvlPeds == null) lvlPeds = gameObject.transform.Find("Peds");
            if (lvlPeds != null)
            {            
                for (int a = 0; a < lvlPeds.childCount; a++)            // For all peds groups
                {
                    Transform group = lvlPeds.GetChild(a);
                    // Counts are kept per group, so the HUMAN and BIRD limits apply to each group
                    // separately; indexing relies on every pedestrian type value being below
                    // NumPedTypes.
                    int[] numPeds = new int[game.CasManager.NumPedTypes];      // store number of peds per type self-imposed limit
                    for (int pt = 0; pt < numPeds.Length; pt++) numPeds[pt] = 0;    // initialize

                    CPedGroup pedGroup = new CPedGroup();                   // create new ped group
                    pedGroup.PedestrianPaths = new List<CPedPath>();
                    pedGroup.PedestrianNodes = new List<CPedNode>();

                    for (int b = 0; b < group.childCount; b++)              // For all peds in group
                    {
                        Transform t = group.GetChild(b);
                        // Inactive children are ignored entirely. Active ones are deactivated
                        // before any limit check, so a skipped ped also stays hidden.
                        if (t.gameObject.activeSelf)                        
                        {
                            t.gameObject.SetActive(false);                  // deactivate object
                            CPedestrianPath path = t.gameObject.GetComponent<CPedestrianPath>();

                            // Check object type limits (some levels have too many peds)
                            if (path != null && ((path.PedestrianType == CCasManager.ePedestrianType.HUMAN && numPeds[(int)CCasManager.ePedestrianType.HUMAN] >= game.CasManager.MaxPedestrians) ||
                                                 (path.PedestrianType == CCasManager.ePedestrianType.BIRD && numPeds[(int)CCasManager.ePedestrianType.BIRD] >= game.CasManager.MaxBirds)))
                            {
                                continue;                       // skip ped
                            }
                            CPedestrianNode node = t.gameObject.GetComponent<CPedestrianNode>();
                            if (node != null && ((node.PedestrianType == CCasManager.ePedestrianType.HUMAN && numPeds[(int)CCasManager.ePedestrianType.HUMAN] >= game.CasManager.MaxPedestrians) ||
                                                 (node.PedestrianType == CCasManager.ePedestrianType.BIRD && numPeds[(int)CCasManager.ePedestrianType.BIRD] >= game.CasManager.MaxBirds)))
                            {
                                continue;                       // skip ped
                            }
                            // An object with neither component counts as HUMAN, so it is held to
                            // the pedestrian limit as well.
                            if (path == null && node == null && numPeds[(int)CCasManager.ePedestrianType.HUMAN] >= game.CasManager.MaxPedestrians)
                            {
                                continue;                       // default to pedestrian (no path and node)
                            }

                            // Only a path with exactly two waypoints is stored as a rect-to-rect
                            // path; every other active child, including a path with one or three
                            // waypoints, becomes a navmesh node.
                            if (path != null && path.Waypoints != null && path.Waypoints.Length == 2)       // rect-to-rect path
                            {
                                CPedPath pedPath = new CPedPath();                      // store ped group info
                                pedPath.PedestrianPath = path;
                                pedPath.PedestrianType = path.PedestrianType;
                                pedGroup.PedestrianPaths.Add(pedPath);

                                numPeds[(int)pedPath.PedestrianType]++;                 // increase ped counter of this type
                            }
                            else                                                // navmesh path
                            {
                                CPedNode pedNode = new CPedNode();
                                pedNode.PedestrianNode = t;
                                if (path != null)
                                {
                                    pedNode.PedestrianType = path.PedestrianType;
                                }
                                else if (node != null)
                                {
                                    pedNode.PedestrianType = node.PedestrianType;
                                }
                                else
                                {
                                    pedNode.PedestrianType = CCasManager.ePedestrianType.HUMAN;           // default to HUMAN type
                                }
                                pedGroup.PedestrianNodes.Add(pedNode);

                                numPeds[(int)pedNode.PedestrianType]++;                 // increase ped counter of this type
                            }
                        }
                    }
                    // A group is added even when every ped in it was skipped, so group indices
                    // keep matching the order of children under the peds holder.
                    pedGroups.Add(pedGroup);
                }
            }
        }
    }

    public void OnLevelLoad()
    {
        // Spawn level special pickups (if any)
        if (specialPickups.Count > 0)
        {
            // drinks
            game.RewardManager.NumDrinksSpawned = 0;
            // TryGetCareerSpecialPickup returns the requested type only if it is still
            // uncollected, and only then is a drink spawned.
            CTriggerPickup.ePickupType type = game.RewardManager.TryGetCareerSpecialPickup(CTriggerPickup.ePickupType.DRINK);
            if (type == CTriggerPickup.ePickupType.DRINK)       // uncollected
            {
                spawnSpecialPickup(type);
                game.RewardManager.NumDrinksSpawned++;
            }
            game.InventoryManager.updateDrinkHud();

            
            // crates
            game.RewardManager.NumCratesSpawned = 0;
            // The loop runs at most MaxCratePickupsThisRun times and stops early once no pickup
            // spots remain; each attempt may return NONE and spawn nothing.
            for (int n = 0; n < game.RewardManager.MaxCratePickupsThisRun && specialPickups.Count > 0; n++)
            {   
                type = game.RewardManager.TryGetCareerSpecialPickup(CTriggerPickup.ePickupType.CRATE_COMMON);
                if (type != CTriggerPickup.ePickupType.NONE)    // uncollected
                {
                    spawnSpecialPickup(type);
                    game.RewardManager.NumCratesSpawned++;
                }
            }

            // Force crates to spawn (if none spawned)
            if (specialPickups.Count > 0)
            {
                // Example: with MaxCratePickupsThisRun at 5, zero spawned crates force two more
                // and one spawned crate forces one more. With a maximum of 3 or 4, one crate is
                // forced only when none spawned.
                if (game.RewardManager.MaxCratePickupsThisRun == 5 && game.RewardManager.NumCratesSpawned < 2)
                {
                    int remaining = (game.RewardManager.NumCratesSpawned == 0) ? 2 : 1;     // spawn x remaining crates (at least 2 if none are spawned)
                    for (int n = 0; n < remaining && specialPickups.Count > 0; n++)
                    {
                        spawnSpecialPickup(CTriggerPickup.ePickupType.CRATE_COMMON);
                        game.RewardManager.NumCratesSpawned++;
                    }
                }
                else if (game.RewardManager.MaxCratePickupsThisRun >= 3 && game.RewardManager.NumCratesSpawned == 0)
                {
                    spawnSpecialPickup(CTriggerPickup.ePickupType.CRATE_COMMON);
                    game.RewardManager.NumCratesSpawned++;
                }
            }
            
            game.MenuManager.menuHud.UpdateCrateAmount();
        }
    }

    /// <summary>
    /// Callers check specialPickups.Count &gt; 0 before calling, because the random index must
    /// address an existing spot. Removing the chosen spot means each spot is used at most once per
    /// level load.
    /// </summary>
    private void spawnSpecialPickup(CTriggerPickup.ePickupType pickupType)
    {
        int r = Random.Range(0, specialPickups.Count);
        specialPickups[r].Initialize(pickupType, false);
        specialPickups.RemoveAt(r);
    }


    public void AddSpecialPickup(CSpecialPickup specialPickup)
    {
        specialPickups.Add(specialPickup);
    }


    // Get the starting checkpoint
    public CCheckpoint GetSpawnCheckpoint()
    {
        // The first checkpoint that loaded successfully from CheckpointsData; this throws if the
        // list is empty.
        return checkpoints[0];
    }



    // Checkpoint Manipulation - - - - - - - - - - - - - - - - - - - - - - - - - - - - 
    public bool IsFinalCheckpoint(CCheckpoint checkpoint)
    {
        // With a single checkpoint the start is never treated as final. With three, only
        // checkpoints[2] returns true.
        return (checkpoints.Count > 1 && checkpoint == checkpoints[checkpoints.Count-1]);       // final checkpoint (that isn't also the starting checkpoint) 
    }

    public void OnEnterCheckpoint(CCheckpoint checkpoint)
    {
        // Remove pedestrians (that are not needed anymore)
        if (game.CasManager.SpawnPedestrians)
        {
            // All current pedestrians are cleared before any respawn, so at most one group is
            // active after entering a checkpoint.
            game.CasManager.ClearPedestrians();

            // Spawn pedestrian group (from behind) once player passes their checkpoint (if the ped-group's checkpoint matches the starting checkpoint)
            int pedGroupIndex = -1;
            for (int a = 0; a < checkpoints.Count; a++)
            {
                if (checkpoint == checkpoints[a])
                {
                    // Moving with a positive HorizontalDirection selects the group at this
                    // checkpoint's index, otherwise the previous one. Example: entering
                    // checkpoints[3] with a direction of -1 selects group 2. Entering
                    // checkpoints[0] that way leaves the index at -1, so nothing spawns.
                    if (game.skater.HorizontalDirection > 0)
                    {
                        pedGroupIndex = a;
                        break;
                    }
                    else if (a > 0)     // Check Previous group, if not first in list 
                    {
                        pedGroupIndex = a-1;
                        break;
                    }
                }
            }

            // Groups come from children of the peds holder and checkpoints from CheckpointsData,
            // so the two counts can differ; indices past the last group are ignored.
            if (pedGroupIndex != -1 && pedGroupIndex < pedGroups.Count)
            {
                CPedGroup pedGroup = pedGroups[pedGroupIndex];

                // Rect-to-Rect paths
                int count = pedGroup.PedestrianPaths.Count;
                for (int a = 0; a < count; a++)
                {
                    CPedestrianPath path = pedGroup.PedestrianPaths[a].PedestrianPath;
                    // The waypoint count is tested again here, because the stored path component
                    // may have changed since Initialize.
                    if (path.Waypoints != null && path.Waypoints.Length == 2)       // rect-to-rect path
                    {
                        CPedestrian ped = game.CasManager.GetPedestrian(path.PedestrianType);
                        ped.Reset(path.Waypoints, null);
                    }
                }

                // NavMesh paths
                count = pedGroup.PedestrianNodes.Count;
                for (int a = 0; a < count; a++)
                {
                    CPedestrian ped = game.CasManager.GetPedestrian(pedGroup.PedestrianNodes[a].PedestrianType);
                    ped.Reset(null, pedGroup.PedestrianNodes[a].PedestrianNode);
                }
            }
        }
    }


 

    /// <summary>
    /// Keeps the text before the first space and then before the first '('. For example "Level
    /// (Clone)" gives "Level" and "Box(2)" gives "Box"; a name with neither is returned whole.
    /// </summary>
    string stripName(string name)
    {
        string[] s = name.Split(' ');
        string[] s2 = s[0].Split('(');
        return s2[0];
    }



    /*  CHECK TREE
     *  Goes through all child game objects of the checkpoints holder. */
    bool isTreeEmpty()
    {
        return (getAll().Count == 0);
    }

    List<Transform> getAll()
    {
        // Only direct children of the checkpoint holder are collected, not deeper descendants;
        // with no holder the list is empty.
        List<Transform> all = new List<Transform>();

        Transform lvlProp = gameObject.transform.Find("checkpoints");       // check lower case
        if (lvlProp == null) lvlProp = gameObject.transform.Find("Checkpoints");        // check if using upper case. 

        if (lvlProp != null)
        {
            foreach (Transform t in lvlProp)
            {
                all.Add(t);
            }
        }

        return all;
    }
    


    /*  LOAD
        Loads the collection of checkpoints described in the checkpoint data. */
    public void BtnLoad()
    {
        Load(true);
    }

    public void Load(bool unloadUntracked)
    {
        // Unload runs before the lists are replaced, because it needs the previous spawnedObjects
        // to find the old instances.
        Unload();
        spawnedObjects = new List<GameObject>();
        checkpoints = new List<CCheckpoint>();

        // Unload any untracked objects already loaded.
        if (unloadUntracked && Application.isEditor)
        {
            // Application.isEditor is true in play mode inside the editor too, so Initialize also
            // clears existing holder children there, but not in a built player.
            unloadUntrackedObjects();
        }

        // Repopulate with objects described in object data.        
        Transform checkpointsHolder = gameObject.transform.Find("checkpoints");     // check lower case
        if (checkpointsHolder == null) checkpointsHolder = gameObject.transform.Find("Checkpoints");        // check if using upper case. 
        // A missing holder aborts only when there is data to place; with no data the method
        // returns with empty lists and no error.
        if (checkpointsHolder == null && CheckpointsData != null && CheckpointsData.Count > 0)
        {
            Debug.Log("Load ERROR: 'checkpoints' child object not found.");
            return;
        }

        if (CheckpointsData != null)
        {
            for (int a = 0; a < CheckpointsData.Count; a++)
            {
                CStaticObject staticData = CheckpointsData[a];
                GameObject newGameObject = null;

                StringBuilder sb = new StringBuilder();
                // Path and ObjectName are joined with no separator, so Path must already end with
                // '/'. The result is a path relative to a Resources folder.
                sb.Append(staticData.Path);
                sb.Append(staticData.ObjectName);
                string fileAtPath = sb.ToString();

                KeyValuePair<string, UnityEngine.Object> result = new KeyValuePair<string, UnityEngine.Object>(fileAtPath, Resources.Load(fileAtPath, typeof(GameObject)));

                if (result.Value == null)
                {
                    Debug.Log("# # # CAN'T FIND: " + result.Key + " in container: " + stripName(gameObject.name) + " !!!");        // object not found
                }
                else                                                        // Found!
                {
                    newGameObject = Instantiate(result.Value, checkpointsHolder) as GameObject;
                    if (newGameObject == null)
                    {
                        Debug.Log("# # # CAN'T INSTANTIATE: " + result.Key + " in container: " + stripName(gameObject.name) + " !!!");        // object not instantiated
                    }
                    else
                    {
                        // Transform Properties
                        result = new KeyValuePair<string, UnityEngine.Object>("", null);
                        newGameObject.SetActive(true);
                        newGameObject.transform.localPosition = staticData.Position;
                        newGameObject.transform.localRotation = staticData.Rotation;
                        // Only the x component is checked: a saved scale of (0, 1, 1) becomes (1,
                        // 1, 1), while (1, 0, 1) is applied as stored.
                        if (staticData.Scale.x < 0.001f) staticData.Scale = Vector3.one;        // make sure scale is not zero ~ start as one if it is
                        newGameObject.transform.localScale = staticData.Scale;

                        // Prefabs loaded from a path containing "Models/" are tagged "model"; the
                        // tag must exist in the project's tag list.
                        if (staticData.Path.Contains("Models/"))
                            newGameObject.tag = "model";

                        // Add to loaded list.
                        spawnedObjects.Add(newGameObject);
                        // Each prefab is expected to carry a CCheckpoint component, because
                        // Initialize is called on the result with no null check.
                        CCheckpoint checkpoint = newGameObject.GetComponent<CCheckpoint>();
                        checkpoint.Initialize(game, null, staticData.CheckpointLocation, staticData.CheckpointTerrainSound, staticData.CheckpointAmbienceSound);
                        checkpoints.Add(checkpoint);



                        // Load any container on the spawned object.
                        CContainer container = newGameObject.GetComponent<CContainer>();
                        if (container != null)
                        {
                            // A nested container is loaded with unloadUntracked set, so it
                            // rebuilds its own contents as well.
                            container.Load(true);
                        }
                    }
                }
            }
        }
    }

    public void BtnUnload()
    {
        Unload();
        // Unlike Load, this clears untracked holder children whether or not the editor is running.
        unloadUntrackedObjects();
    }

    public void Unload()
    {
        // Remove loaded.
        if (spawnedObjects != null)
        {
            // SetActive(false) hides each object at once, because Destroy in play mode takes
            // effect only at the end of the frame. In edit mode DestroyImmediate is required
            // instead.
            for (int a = spawnedObjects.Count - 1; a > -1; a--)
            {
                GameObject go = spawnedObjects[a];
                if (go != null)
                {
                    go.SetActive(false);
                    if (Application.isPlaying)
                    {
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

    private void unloadUntrackedObjects()
    {
        // Remove untracked loaded objects.
        List<Transform> untracked = getAll();
        for (int a = untracked.Count - 1; a > -1; a--)
        {
            if (untracked[a] != null)
            {
                Debug.Log("REMOVING UNTRACKED OBJECT: " + untracked[a].gameObject.name + ", FROM CONTAINER: " + gameObject.name);
                untracked[a].gameObject.SetActive(false);
                if (Application.isPlaying)
                {
                    Destroy(untracked[a].gameObject);
                }
                else
                {
                    DestroyImmediate(untracked[a].gameObject);
                }
            }
        }
        untracked.Clear();
    }

}
