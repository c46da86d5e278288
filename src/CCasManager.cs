using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Create-a-skater: the outfit and board catalogue read from CAS.xml, the equipped outfit kept in
/// Save.CasEquipped (one item id per part), the skate-shop skater and the ragdoll, and the pools of
/// pedestrians and birds handed out to levels and endless pieces.
/// </summary>
public class CCasManager : MonoBehaviour
{
	public enum eCasParts { CAS_FACE, CAS_HAT, CAS_HAIR, CAS_FACIALHAIR, CAS_FACIALACC, CAS_TORSO, CAS_PANTS, CAS_SHOES, CAS_BOARD, CAS_GRIP, CAS_TRUCKS, CAS_WHEELS }
	public enum eCasClass { CAS_COMMON, CAS_RARE, CAS_EPIC }
	public enum eCasHatSubCategories { CAS_HAT_FORWARD, CAS_HAT_BACKWARD, CAS_HAT_CROOKED, CAS_HAT_FUN }
	public enum eCasTorsoSubCategories { CAS_TORSO_SHORT, CAS_TORSO_LONG, CAS_TORSO_TANK, CAS_TORSO_LAYERED }
	public enum eCasPantsSubCategories { CAS_PANTS_SHORT, CAS_PANTS_MEDIUM, CAS_PANTS_LONG }
	public enum ePedestrianType { HUMAN, BIRD }	// HUMAN must stay 0 and BIRD 1: the spawn counts are indexed by it

	// XML names, in enum order
	static readonly string[] partNames = { "face", "hat", "hair", "facialHair", "facialAcc", "torso", "pants", "shoes", "board", "grip", "trucks", "wheels" };
	static readonly string[] classNames = { "common", "rare", "epic" };
	static readonly string[] hatNames = { "forward", "backward", "crooked", "fun" };
	static readonly string[] torsoNames = { "short", "long", "tank", "layered" };
	static readonly string[] pantsNames = { "short", "medium", "long" };
	static readonly string[] unlockGroupNames = { "none", "equipped", "purchased", "unlocked", "early", "mass" };

	public CCasModel skateshopCasModel;
	public GameObject RagdollSkater;
	public Transform RagdollHipsRigidBody;
	public GameObject pfbPedestrian;	// carries CPedestrian and CCasModel
	public GameObject pfbBird;			// carries CPedestrian and CBirdModel

	[HideInInspector] public List<CCasItem> Face, Hat, Hair, FacialHair, FacialAccessory, Torso, Pants, Shoes, Board, Grip, Trucks, Wheels;
	[HideInInspector] public List<int> PedFaceItemIndexes, PedHatItemIndexes, PedHairItemIndexes, PedFacialHairItemIndexes,
		PedFacialAccessoryItemIndexes, PedTorsoItemIndexes, PedPantsItemIndexes, PedShoesItemIndexes;
	[HideInInspector] public int MaxPedestrians;
	[HideInInspector] public int MaxBirds;
	[HideInInspector] public bool SpawnPedestrians;
	public int NumPedTypes { get { return 2; } }

	private CGame game;
	private List<CCasItem>[] parts;
	private List<int>[] pedParts;
	private List<CPedestrian>[] pools;
	private int[] poolUsed;
	private ObscuredInt totalPurchasable;
	private ObscuredInt totalPurchased;

	public ObscuredInt TotalPurchasable { get { return totalPurchasable; } }
	public ObscuredInt TotalPurchased { get { return totalPurchased; } }
	public void IncrementPurchased() { totalPurchased++; }

	/// <summary>
	/// Runs before the menus, whose main menu already dresses the skate-shop skater.
	/// </summary>
	public void Initialize(CGame _game)
	{
		game = _game;

		loadCas();

		// a part with no saved item takes the catalogue's equipped one
		for (int p = 0; p < parts.Length; p++)
		{
			if (string.IsNullOrEmpty((string)game.SaveManager.Save.CasEquipped[p]))
			{
				CCasItem item = parts[p].Find(i => i.unlockGroup == CProgressionManager.eUnlockGroup.EQUIPPED);
				if (item != null) { game.SaveManager.Save.CasEquipped[p] = item.id; }
			}
		}

		skateshopCasModel.Initialize();
		ClearSkateshopSkater();
	}

	/// <summary>
	/// Needs the skater, so it runs after the skater is initialized.
	/// </summary>
	public void PostInitialize()
	{
		dress(game.skater.CasModel);

		pools = new List<CPedestrian>[NumPedTypes];
		poolUsed = new int[NumPedTypes];
		pools[(int)ePedestrianType.HUMAN] = makePool(pfbPedestrian, MaxPedestrians);
		pools[(int)ePedestrianType.BIRD] = makePool(pfbBird, MaxBirds);
	}

	/// <summary>
	/// Shows the item on the model in place of its part's current one; equip records it in the
	/// saved outfit and save writes the save file.
	/// </summary>
	public void SetItem(CCasItem item, CCasModel casModel, bool equip, bool save)
	{
		casModel.ClearCategory(item.part);
		SkinnedMeshRenderer mesh;
		if (!item.IsNone && casModel.CasCategoryMeshRenderers[(int)item.part].MeshRenderers.TryGetValue(item.model, out mesh))
		{
			mesh.gameObject.SetActive(true);
			mesh.material.mainTexture = (Texture)Resources.Load(item.texture, typeof(Texture));
		}
		if (equip) { game.SaveManager.Save.CasEquipped[(int)item.part] = item.id; }
		if (save) { game.SaveManager.SaveGame(); }
	}

	/// <summary>
	/// Puts the skate-shop skater back into the equipped outfit, dropping any item tried on.
	/// </summary>
	public void ClearSkateshopSkater()
	{
		dress(skateshopCasModel);
	}

	public void ToggleRagdollSkater(bool on)
	{
		Transform skaterXForm = game.skater.CasModel.SkaterTransform;
		if (on)
		{
			RagdollSkater.transform.position = skaterXForm.position;
			RagdollSkater.transform.rotation = skaterXForm.rotation;
		}
		RagdollSkater.SetActive(on);
		skaterXForm.gameObject.SetActive(!on);
	}

	/// <summary>
	/// Hands out the pool's next pedestrian of that type; the pool wraps round when a caller asks
	/// for more than its limit.
	/// </summary>
	public CPedestrian GetPedestrian(ePedestrianType type)
	{
		List<CPedestrian> pool = pools[(int)type];
		CPedestrian ped = pool[poolUsed[(int)type] % pool.Count];
		poolUsed[(int)type]++;
		return ped;
	}

	public void ClearPedestrians()
	{
		for (int t = 0; t < pools.Length; t++)
		{
			poolUsed[t] = 0;
			for (int i = 0; i < pools[t].Count; i++) { pools[t][i].SetState(CPedestrian.eState.NONE); }
		}
	}

	public void RandomizePedestrians()
	{
		List<CPedestrian> pool = pools[(int)ePedestrianType.HUMAN];
		for (int i = 0; i < pool.Count; i++) { pool[i].Randomize(); }
	}

	public void TogglePedestrians(bool on)
	{
		SpawnPedestrians = on;
		if (!on) { ClearPedestrians(); }
	}

	public void HidePedestriansForHighEndlessTiers()
	{
		ClearPedestrians();
	}

	private void dress(CCasModel casModel)
	{
		casModel.Reset();
		for (int p = 0; p < parts.Length; p++)
		{
			string id = (string)game.SaveManager.Save.CasEquipped[p];
			CCasItem item = parts[p].Find(i => i.id == id);
			if (item != null) { SetItem(item, casModel, false, false); }
		}
	}

	private List<CPedestrian> makePool(GameObject prefab, int count)
	{
		List<CPedestrian> pool = new List<CPedestrian>();
		for (int i = 0; i < count; i++)
		{
			GameObject obj = (GameObject)Instantiate(prefab, transform);
			CPedestrian ped = obj.GetComponent<CPedestrian>();
			ped.Initialize(game);
			pool.Add(ped);
		}
		return pool;
	}

	private void loadCas()
	{
		Face = new List<CCasItem>(); Hat = new List<CCasItem>(); Hair = new List<CCasItem>(); FacialHair = new List<CCasItem>();
		FacialAccessory = new List<CCasItem>(); Torso = new List<CCasItem>(); Pants = new List<CCasItem>(); Shoes = new List<CCasItem>();
		Board = new List<CCasItem>(); Grip = new List<CCasItem>(); Trucks = new List<CCasItem>(); Wheels = new List<CCasItem>();
		parts = new List<CCasItem>[] { Face, Hat, Hair, FacialHair, FacialAccessory, Torso, Pants, Shoes, Board, Grip, Trucks, Wheels };

		PedFaceItemIndexes = new List<int>(); PedHatItemIndexes = new List<int>(); PedHairItemIndexes = new List<int>(); PedFacialHairItemIndexes = new List<int>();
		PedFacialAccessoryItemIndexes = new List<int>(); PedTorsoItemIndexes = new List<int>(); PedPantsItemIndexes = new List<int>(); PedShoesItemIndexes = new List<int>();
		// pedestrians wear the first eight parts only
		pedParts = new List<int>[] { PedFaceItemIndexes, PedHatItemIndexes, PedHairItemIndexes, PedFacialHairItemIndexes,
			PedFacialAccessoryItemIndexes, PedTorsoItemIndexes, PedPantsItemIndexes, PedShoesItemIndexes };

		totalPurchasable = 0;
		totalPurchased = 0;

		XmlReader xmlReader = game.XmlManager.GetXmlReader(CXmlManager.eFile.CAS);
		while (xmlReader.Read())
		{
			if (xmlReader.IsStartElement())
			{
				switch (xmlReader.Name)
				{
					case "settings":
						MaxPedestrians = Convert.ToInt32(xmlReader["maxPedestrians"]);
						MaxBirds = Convert.ToInt32(xmlReader["maxBirds"]);
						break;
					case "item":
					{
						CCasItem item = new CCasItem();
						item.part = (eCasParts)Array.IndexOf(partNames, xmlReader["part"]);
						item.Class = (eCasClass)Array.IndexOf(classNames, xmlReader["class"]);
						item.unlockGroup = (CProgressionManager.eUnlockGroup)Array.IndexOf(unlockGroupNames, xmlReader["unlockGroup"]);
						item.id = xmlReader["id"];
						item.displayName = xmlReader["displayName"];
						item.model = xmlReader["model"];
						item.texture = xmlReader["texture"];
						item.IsNone = string.Equals(xmlReader["none"], "true");

						string sub = xmlReader["sub"];
						if (item.part == eCasParts.CAS_HAT) { item.hatSubCategory = (eCasHatSubCategories)Array.IndexOf(hatNames, sub); }
						else if (item.part == eCasParts.CAS_TORSO) { item.torsoSubCategory = (eCasTorsoSubCategories)Array.IndexOf(torsoNames, sub); }
						else if (item.part == eCasParts.CAS_PANTS) { item.pantsSubCategory = (eCasPantsSubCategories)Array.IndexOf(pantsNames, sub); }

						// color is "r,g,b" in 0..1
						string[] rgb = xmlReader["color"].Split(',');
						item.color = new Color((float)Convert.ToDouble(rgb[0], CultureInfo.InvariantCulture), (float)Convert.ToDouble(rgb[1], CultureInfo.InvariantCulture), (float)Convert.ToDouble(rgb[2], CultureInfo.InvariantCulture));

						string costString = xmlReader["cost"];
						item.Initialize(game, Convert.ToInt32(costString));

						List<CCasItem> list = parts[(int)item.part];
						if (string.Equals(xmlReader["ped"], "true")) { pedParts[(int)item.part].Add(list.Count); }
						list.Add(item);

						// Like the tricks: only items with a cost count, and not those owned from the start.
						if (costString != null &&
							item.unlockGroup != CProgressionManager.eUnlockGroup.EQUIPPED &&
							item.unlockGroup != CProgressionManager.eUnlockGroup.PURCHASED)
						{
							totalPurchasable++;
							if ((bool)item.Purchased) { totalPurchased++; }
						}
						break;
					}
				}
			}
		}
		// The temporary document is released only after the reader is closed.
		xmlReader.Close();
		game.XmlManager.DisposeTempDoc();
	}
}
