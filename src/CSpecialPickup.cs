/*
 * Spawns one pickup as a child of this object, picks its prefab by type, loads it from Resources
 * under Prefabs/Items and keeps its CTriggerPickup in spawnedPickup. Initialize has to run before
 * Activate and Deactivate do anything, because both only forward to spawnedPickup when it is set.
 */
using System;
using System.Text;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.Storage;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class CSpecialPickup : MonoBehaviour 
{

	/// <summary>
	/// Prefab name used for any type without its own field below. Initialize also compares against
	/// it to decide which pickups it activates at once in play mode.
	/// </summary>
	public string
		CoinPickup;
	
	public string
		DrinkPickup,
		LetterSPickup,
		LetterKPickup,
		LetterAPickup,
		LetterTPickup,
		LetterEPickup,
		CrateCommonPickup,
		CrateRarePickup,
		CrateEpicPickup;						// Prefab names

	CTriggerPickup
		spawnedPickup;




	public bool Initialize( CTriggerPickup.ePickupType type, bool initDeactivatePickup )
	{
		string pickupPrefabName;
		
		if (type == CTriggerPickup.ePickupType.DRINK)
			pickupPrefabName = DrinkPickup;
		else if (type == CTriggerPickup.ePickupType.LETTER_S)
			pickupPrefabName = LetterSPickup;
		else if (type == CTriggerPickup.ePickupType.LETTER_K)
			pickupPrefabName = LetterKPickup;
		else if (type == CTriggerPickup.ePickupType.LETTER_A)
			pickupPrefabName = LetterAPickup;
		else if (type == CTriggerPickup.ePickupType.LETTER_T)
			pickupPrefabName = LetterTPickup;
		else if (type == CTriggerPickup.ePickupType.LETTER_E)
			pickupPrefabName = LetterEPickup;

        else if (type == CTriggerPickup.ePickupType.CRATE_COMMON)
            pickupPrefabName = CrateCommonPickup;
        else if (type == CTriggerPickup.ePickupType.CRATE_RARE)
            pickupPrefabName = CrateRarePickup;
        else if (type == CTriggerPickup.ePickupType.CRATE_EPIC)
            pickupPrefabName = CrateEpicPickup;

        else
			pickupPrefabName = CoinPickup;

		// The path is "Prefabs/Items/" plus the chosen name, loaded as a GameObject. A failed load
		// only logs the path and spawns nothing.
		var sb = new StringBuilder();
		sb.Append("Prefabs/Items/");
		sb.Append(pickupPrefabName);
		string prefabFullName = sb.ToString();
		object pickupPrefab = Resources.Load(prefabFullName, typeof(GameObject));
		
		if (pickupPrefab == null)
			Debug.Log("# # # CAN'T FIND: " + prefabFullName + " !!!");

		else
		{
			object pickupObj = Instantiate(pickupPrefab as GameObject, this.gameObject.transform);
			spawnedPickup = (pickupObj as GameObject).GetComponent<CTriggerPickup>();


			// In play mode only a coin that is not meant to start deactivated gets Initialize and
			// Activate here. Outside play mode every spawned pickup gets them. Other play-mode
			// pickups get no Initialize call from this method unless initDeactivatePickup is set.
			if (UnityEngine.Application.isPlaying)
			{
				if (!initDeactivatePickup && string.Equals(pickupPrefabName, CoinPickup))
				{
					spawnedPickup.Initialize();
					spawnedPickup.Activate();
				}
			}
			else
			{
				spawnedPickup.Initialize();
				spawnedPickup.Activate();
			}
		}

		pickupPrefab = null;

		if (spawnedPickup != null)			// Center pickup on respawnPoint
		{
			spawnedPickup.gameObject.transform.localPosition = Vector3.zero;
			spawnedPickup.gameObject.transform.localRotation = Quaternion.identity;

			// A pickup meant to start deactivated gets Initialize and then Deactivate. Any other
			// pickup is only set active.
			if (initDeactivatePickup)
			{
				spawnedPickup.Initialize();
				spawnedPickup.Deactivate();
			}
			else
				spawnedPickup.gameObject.SetActive(true);

			return true;
		}

		return false;
	}

	public void Activate()
	{
		if (spawnedPickup != null)
			spawnedPickup.Activate();
	}

	public void Deactivate()
	{
		if (spawnedPickup != null)
			spawnedPickup.Deactivate();
	}
}
