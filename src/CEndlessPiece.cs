/*
 * Builds and runs one segment of the endless level as a MonoBehaviour. Initialize stores the game,
 * marks tier transitions from the object's name, rebuilds checkpoint children through Load, and
 * gathers pedestrian spawn points under a "peds" or "Peds" child within per-type caps. Load
 * creates each prefab listed in CheckpointsData under the "checkpoints" or "Checkpoints" child,
 * records it in spawnedObjects so that Unload can destroy it, and assigns exit checkpoints by
 * location. OnEnter may place a special pickup on its first call, then spawns or hides pedestrians
 * depending on the current tier. Initialize must run before OnEnter or AddSpecialPickup, because
 * it creates the lists they use.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class CEndlessPiece : MonoBehaviour
{
    public CEndlessManager.eLayer layer = CEndlessManager.eLayer.STREETS;
    public float width;
    public CContainer UpperLayerContainer;
    public CContainer LowerLayerContainer;
    [HideInInspector]
    public int TotalSubObjects;
    [HideInInspector]
    public bool isStreetsSkateshop;
    [HideInInspector]
    public bool isLayerTransition;
    [HideInInspector]
    public bool isTierTransition;
    [HideInInspector]
    public CEndlessManager.ePieceType pieceType;
    [HideInInspector]
    public CCheckpoint leftExit;
    [HideInInspector]
    public CCheckpoint rightExit;
    [HideInInspector]
    public CCheckpoint upperLeftExit;
    [HideInInspector]
    public CCheckpoint upperRightExit;
    [HideInInspector]
    public CCheckpoint lowerLeftExit;
    [HideInInspector]
    public CCheckpoint lowerRightExit;
    [HideInInspector]
    public CEndlessPiece leftNeighbor;
    [HideInInspector]
    public CEndlessPiece rightNeighbor;
    [HideInInspector]
    public CEndlessPiece upperLeftNeighbor;
    [HideInInspector]
    public CEndlessPiece upperRightNeighbor;
    [HideInInspector]
    public CEndlessPiece lowerLeftNeighbor;
    [HideInInspector]
    public CEndlessPiece lowerRightNeighbor;
    
    /// <summary>
    /// One entry per prefab to create: Path plus ObjectName form the Resources path, followed by
    /// the local transform and the settings passed to CCheckpoint.Initialize.
    /// </summary>
    public List<CStaticObject> CheckpointsData;
    /// <summary>
    /// Filled by AddSpecialPickup; the list is null until Initialize creates it.
    /// </summary>
    private List<Transform> specialPickupsSpots;
    private List<CPedPath> pedestrianPaths;
    private List<CPedNode> pedestrianNodes;
    /// <summary>
    /// Only objects created by Load go in here, so Unload destroys exactly those.
    /// </summary>
    List<GameObject> spawnedObjects;
    List<GameObject> tempObjects;
    /// <summary>
    /// Anti-cheat obscured flag: Initialize sets it to false, and the first OnEnter sets it to
    /// true.
    /// </summary>
    ObscuredBool hasVisited;
    CGame game;

    public void Initialize(CGame _game)
    {
        game = _game;
        hasVisited = false;

        // Checks i from 1 to (int)MaxTiers inclusive. With a value of 3 it searches for "_T1-2_",
        // "_T2-3_" and "_T3-4_", so a name like "X_T2-3_A" matches at i = 2.
        for (int i = 1, cnt = (int)game.EndlessManager.MaxTiers + 1; i < cnt; i++)
        {
            if (name.Contains("_T" + i + "-" + (i + 1) + "_"))
            {
                isTierTransition = true;
                break;
            }
        }

        this.specialPickupsSpots = new List<Transform>();
        // Loads the checkpoints; in the editor this also removes any checkpoint children Load did
        // not track.
        Load(true);

        #region Populate Pedestrian Lists
        // Counts collected entries per pedestrian type, indexed by (int)ePedestrianType. Index 0
        // is checked against MaxPedestrians for HUMAN and index 1 against MaxBirds for BIRD.
        int[] spawned = new int[game.CasManager.NumPedTypes];
        for (int i = 0; i < spawned.Length; i++)
        {
            spawned[i] = 0;
        }

        this.pedestrianPaths = new List<CPedPath>();
        this.pedestrianNodes = new List<CPedNode>();

        Transform pedsTrans = transform.Find("peds");
        if (pedsTrans == null)
        {
            pedsTrans = transform.Find("Peds");
        }
        if (pedsTrans != null)
        {
            for (int i = 0; i < pedsTrans.childCount; i++)
            {
                Transform pedTrans = pedsTrans.GetChild(i);
                // Each active child is deactivated, including those skipped by the caps below, so
                // a second Initialize would find none of them active.
                if (pedTrans.gameObject.activeSelf)
                {
                    pedTrans.gameObject.SetActive(false);

                    CPedestrianPath pedPath = pedTrans.gameObject.GetComponent<CPedestrianPath>();
                    // Skips a child once its type has reached its cap. For example, with MaxBirds
                    // at 2 and two birds already collected, a third bird child is dropped.
                    if (pedPath != null && ((pedPath.PedestrianType == CCasManager.ePedestrianType.HUMAN && spawned[0] >= game.CasManager.MaxPedestrians) ||
                        (pedPath.PedestrianType == CCasManager.ePedestrianType.BIRD && spawned[1] >= game.CasManager.MaxBirds)))
                    {
                        continue;
                    }
                    CPedestrianNode pedNode = pedTrans.gameObject.GetComponent<CPedestrianNode>();
                    if (pedNode != null && ((pedNode.PedestrianType == CCasManager.ePedestrianType.HUMAN && spawned[0] >= game.CasManager.MaxPedestrians) ||
                        (pedNode.PedestrianType == CCasManager.ePedestrianType.BIRD && spawned[1] >= game.CasManager.MaxBirds)))
                    {
                        continue;
                    }
                    // A child with neither component counts as a human for the cap check.
                    if (pedPath == null && pedNode == null && spawned[0] >= game.CasManager.MaxPedestrians)
                    {
                        continue;
                    }
                    // Only a path with exactly two waypoints becomes a path entry. Any other
                    // child, including a path with a different waypoint count, becomes a node
                    // entry that keeps its own transform.
                    if (pedPath != null && pedPath.Waypoints != null && pedPath.Waypoints.Length == 2)
                    {
                        CPedPath p = new CPedPath();
                        p.PedestrianPath = pedPath;
                        p.PedestrianType = pedPath.PedestrianType;
                        this.pedestrianPaths.Add(p);
                        // The increment uses the type's value as the index, so NumPedTypes must
                        // cover every type value in use.
                        spawned[(int)p.PedestrianType]++;
                    }
                    else
                    {
                        CPedNode ped = new CPedNode();
                        ped.PedestrianNode = pedTrans;
                        if (pedPath != null)
                        {
                            ped.PedestrianType = pedPath.PedestrianType;
                        }
                        else if (pedNode != null)
                        {
                            ped.PedestrianType = pedNode.PedestrianType;
                        }
                        else
                        {
                            ped.PedestrianType = CCasManager.ePedestrianType.HUMAN;
                        }
                        this.pedestrianNodes.Add(ped);
                        spawned[(int)ped.PedestrianType]++;
                    }
                }
            }
        }
        #endregion
    }

    public void OnEnter()
    {
        // Special Pickup
        if (!hasVisited && specialPickupsSpots.Count > 0)
        {
            game.DeactivateEndlessSpecialPickups();
            CTriggerPickup.ePickupType specialType = game.RewardManager.GetNextSpecialPickupType();
            if (specialType != CTriggerPickup.ePickupType.NONE)
            {
                // The int overload of Random.Range excludes its upper bound, so with 3 spots the
                // index is 0, 1 or 2.
                game.ActivateEndlessSpecialPickup(specialType, specialPickupsSpots[Random.Range(0, specialPickupsSpots.Count)].gameObject.transform);
            }
        }

        // Set even when no pickup was placed, so later entries never try again.
        hasVisited = true;

        // Peds
        if (game.CasManager.SpawnPedestrians)
        {
            // From TIER_03 upward pedestrians are hidden, and the lists gathered in Initialize are
            // not used.
            if (game.EndlessManager.CurrentTier >= CEndlessManager.ePieceTier.TIER_03)
            {
                game.CasManager.HidePedestriansForHighEndlessTiers();
            }
            else
            {
                // Clears the current pedestrians first, then takes one from CasManager for each
                // stored entry.
                game.CasManager.ClearPedestrians();
                for (int i = 0; i < this.pedestrianPaths.Count; i++)
                {
                    CPedestrianPath pedestrianPath = this.pedestrianPaths[i].PedestrianPath;
                    // The waypoint count is checked again at spawn time, before Reset is given the
                    // waypoints.
                    if (pedestrianPath.Waypoints != null && pedestrianPath.Waypoints.Length == 2)
                    {
                        CPedestrian ped = game.CasManager.GetPedestrian(pedestrianPath.PedestrianType);
                        // Path pedestrians get waypoints and a null node; node pedestrians below
                        // get the reverse.
                        ped.Reset(pedestrianPath.Waypoints, null);
                    }
                }
                for (int i = 0; i < this.pedestrianNodes.Count; i++)
                {
                    CPedNode pedestrian = this.pedestrianNodes[i];
                    CPedestrian ped = game.CasManager.GetPedestrian(pedestrian.PedestrianType);
                    ped.Reset(null, pedestrian.PedestrianNode);
                }
            }
        }
    }

    /// <summary>
    /// Duplicate spots are allowed, which raises that spot's chance in OnEnter's random pick.
    /// </summary>
    public void AddSpecialPickup(Transform specialPickupSpot)
    {
        this.specialPickupsSpots.Add(specialPickupSpot);
    }

    /// <summary>
    /// Cuts at the first space, then at the first '('. For example, "Piece_A (1)" and
    /// "Piece_A(Clone)" both give "Piece_A". It is used only in log messages.
    /// </summary>
    private string stripName(string _name)
    {
        string[] _split = _name.Split(' ');
        string[] _split2 = _split[0].Split('(');
        return _split2[0];
    }

    #region CHECKPOINTS

    /// <summary>
    /// Also true when neither checkpoint folder exists.
    /// </summary>
    private bool isTreeEmpty()
    {
        return getAll().Count == 0;
    }

    /// <summary>
    /// Returns the direct children of the checkpoint folder as a separate list, so callers can
    /// destroy them while looping over it. The list is empty when no folder is found.
    /// </summary>
    private List<Transform> getAll()
    {
        List<Transform> transforms = new List<Transform>();
        Transform subRoot = gameObject.transform.Find("checkpoints");
        if (subRoot == null)
        {
            subRoot = gameObject.transform.Find("Checkpoints");
        }

        if (subRoot != null)
        {
            foreach (Transform t in subRoot)
            {
                transforms.Add(t);
            }
        }
        return transforms;
    }

    #endregion

    #region Save/Load/Unload

    public void BtnLoad()
    {
        Load(true);
    }

    /// <summary>
    /// Calling Unload first stops repeated loads from duplicating tracked objects.
    /// </summary>
    public void Load(bool unloadUntracked)
    {
        Unload();
        this.spawnedObjects = new List<GameObject>();

        // Only in the editor does this also destroy every child of the checkpoint folder, whether
        // or not Load made it.
        if (unloadUntracked && Application.isEditor)
        {
            unloadUntrackedObjects();
        }

        Transform subRoot = gameObject.transform.Find("checkpoints");
        if (subRoot == null)
        {
            subRoot = gameObject.transform.Find("Checkpoints");
        }

        // If the folder is missing while data exists, the error is logged and nothing is created.
        // With no data there is nothing to create anyway.
        if (subRoot == null && CheckpointsData != null && CheckpointsData.Count > 0)
        {
            Debug.Log("Load ERROR: 'checkpoints' child object not found.");
        }
        else
        {
            if (CheckpointsData != null)
            {
                for (int i = 0, cnt = CheckpointsData.Count; i < cnt; i++)
                {
                    CStaticObject cpData = CheckpointsData[i];
                    GameObject cp = null;
                    // Path and ObjectName are joined with no separator, so Path must end with its
                    // own '/', as in "Checkpoints/" + "CP_A".
                    StringBuilder _sb = new StringBuilder();
                    _sb.Append(cpData.Path);
                    _sb.Append(cpData.ObjectName);
                    string objPath = _sb.ToString();
                    UnityEngine.Object obj = Resources.Load(objPath, typeof(GameObject));

                    // A prefab that Resources cannot find is logged and skipped; the remaining
                    // entries still load.
                    if (obj == null)
                    {
                        Debug.Log("# # # CAN'T FIND: " + objPath + " in container: " + stripName(gameObject.name) + " !!!");
                    }
                    else
                    {
                        cp = Instantiate(obj, subRoot) as GameObject;
                        if (cp == null)
                        {
                            Debug.Log("# # # CAN'T INSTANTIATE: " + objPath + " in container: " + stripName(gameObject.name) + " !!!");
                        }
                        else
                        {
                            obj = null;

                            cp.SetActive(true);
                            cp.transform.localPosition = cpData.Position;
                            cp.transform.localRotation = cpData.Rotation;
                            // Any x scale below 0.001, including a negative value such as -1, is
                            // treated as unset and replaced with Vector3.one.
                            if (cpData.Scale.x < 0.001f)
                            {
                                cpData.Scale = Vector3.one;
                            }
                            cp.transform.localScale = cpData.Scale;

                            // Prefabs loaded from a path containing "Models/" are tagged "model".
                            if (cpData.Path.Contains("Models/"))
                            {
                                cp.tag = "model";
                            }

                            this.spawnedObjects.Add(cp);

                            CCheckpoint checkpoint = cp.GetComponent<CCheckpoint>();
                            // Each prefab must carry a CCheckpoint component. This call runs even
                            // when game is null, as it is for an editor load before Initialize.
                            checkpoint.Initialize(game, this, cpData.CheckpointLocation, cpData.CheckpointTerrainSound, cpData.CheckpointAmbienceSound);

                            bool isLayerExit = false;
                            if (game != null)
                            {
                                if (checkpoint.Location == CCheckpoint.eLocation.LEFT)
                                {
                                    leftExit = checkpoint;
                                    isLayerExit = true;
                                }
                                else if (checkpoint.Location == CCheckpoint.eLocation.RIGHT)
                                {
                                    rightExit = checkpoint;
                                }
                                else
                                {
                                    // Any location other than LEFT or RIGHT marks the piece as a
                                    // layer transition.
                                    isLayerTransition = true;
                                    if (checkpoint.Location == CCheckpoint.eLocation.UP_LEFT)
                                    {
                                        upperLeftExit = checkpoint;
                                        isLayerExit = true;
                                    }
                                    else if (checkpoint.Location == CCheckpoint.eLocation.UP_RIGHT)
                                    {
                                        upperRightExit = checkpoint;
                                    }
                                    else if (checkpoint.Location == CCheckpoint.eLocation.DOWN_LEFT)
                                    {
                                        lowerLeftExit = checkpoint;
                                        isLayerExit = true;
                                    }
                                    else if (checkpoint.Location == CCheckpoint.eLocation.DOWN_RIGHT)
                                    {
                                        lowerRightExit = checkpoint;
                                    }
                                }
                            }

                            // Only left-side exits (LEFT, UP_LEFT, DOWN_LEFT) load their own
                            // CContainer, if they have one.
                            if (isLayerExit)
                            {
                                CContainer subContainer = cp.GetComponent<CContainer>();
                                if (subContainer != null)
                                {
                                    subContainer.Load(true, null);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys the tracked objects, then removes any children that are left, whether running in
    /// the editor or not.
    /// </summary>
    public void BtnUnload()
    {
        Unload();
        unloadUntrackedObjects();
    }

    public void Unload()
    {
        if (spawnedObjects != null)
        {
            // Works from the end of the list. Entries that are already destroyed compare equal to
            // null in Unity and are skipped.
            for (int i = (spawnedObjects.Count - 1); i > -1; i--)
            {
                GameObject go = spawnedObjects[i];
                if (go != null)
                {
                    // Deactivating first hides the object right away, because in play mode Destroy
                    // takes effect only later in the frame; edit mode needs DestroyImmediate
                    // instead.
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

    /// <summary>
    /// Destroys every current child of the checkpoint folder and logs each name. It runs on the
    /// separate list from getAll, so looping over that list stays valid while the children are
    /// destroyed.
    /// </summary>
    private void unloadUntrackedObjects()
    {
        List<Transform> undefinedObjects = getAll();
        if (undefinedObjects != null)
        {
            for (int i = (undefinedObjects.Count - 1); i > -1; i--)
            {
                if (undefinedObjects[i] != null)
                {
                    Debug.Log("REMOVING UNTRACKED OBJECT: " + undefinedObjects[i].gameObject.name + ", FROM CONTAINER: " + gameObject.name);

                    undefinedObjects[i].gameObject.SetActive(false);
                    if (Application.isPlaying)
                    {
                        Destroy(undefinedObjects[i].gameObject);
                    }
                    else
                    {
                        DestroyImmediate(undefinedObjects[i].gameObject);
                    }
                }
            }
            undefinedObjects.Clear();
        }
    }

    #endregion
}
