/*
 * Drives a camera rig that follows the skater and also frames menu and shop screens. Camera
 * positions and graphics quality settings are read from the game's camera XML. Initialize must run
 * first: it stores the game, reads the rig and skater transforms, and loads nodes and quality
 * profiles. Callers pick a profile and state through ChangeProfile, SetState, MenuCamera,
 * TriggeredCamera or OnContinue. SetState either snaps the child camera to a destination node or
 * records start and end poses. UpdateCamera then interpolates between those poses, and
 * UpdatePlatform moves the rig root toward a target position.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Globalization;
using UnityEngine;
using UnityEngine.PostProcessing;

public class CCameraManager : MonoBehaviour
{
	/// <summary>
	/// Menu and shop states map to fixed nodes in MenuCamera; VERT, EXITVERT and TIER1 to TIER3
	/// make SetState pick a follow node from the skater's speed tier and direction.
	/// </summary>
	public enum eCameraState
	{
		CAM_MAINMENU,
		CAM_SHOPCONSUMABLES,
		CAM_SHOPPERKS,
		CAM_SHOPOUTFITS,
		CAM_SHOPTRICKS,
		CAM_SHOPINFO,
		CAM_SHOPCRATE,
		CAM_SHOPRECORDS,
		CAM_VERT,
		CAM_EXITVERT,
		CAM_TIER1,
		CAM_TIER2,
		CAM_TIER3
	}

	/// <summary>
	/// Easing curves that getModifiedPercent applies to a 0 to 1 progress value.
	/// </summary>
	public enum efunction
	{
		F_LINEAR,
		F_EASEIN,
		F_EASEOUT,
		F_EXPONENTIAL,
		F_SMOOTHSTEP,
		F_SMOOTHERSTEP
	}

	/// <summary>
	/// Values from NORMAL upward are indices into cameraProfileNames, so the two lists must stay in
	/// the same order; OVERRIDE is -1 and has no name.
	/// </summary>
	public enum eCameraProfile
	{
		OVERRIDE = -1,
		NORMAL,
		CLOSE,
		CLOSE1M,
		CLOSEBSGRIND,
		CLOSEFSGRIND,
		THREEQUARTER,
		BEHIND,
		FAR1,
		FAR2,
		FAR3,
		FARFLAT,
		ABOVE,
		BAIL,
		CLOSEGRIND,
		CLOSESAFE,
		STAIRSCOMING,
		INSIDEWALKGAP,
		FINISH,
		TIMEOUT
	}

	/// <summary>
	/// The initializer is only a default; loadCameras replaces it with the XML settings value.
	/// </summary>
	private float transitionTime = 2f;

	private float bailTransitionTime = 1f;

	/// <summary>
	/// Per-call lerp factor that UpdatePlatform uses to move the rig's y toward its target.
	/// </summary>
	private float verticalLag = 0.4f;

 	public Camera GameCamera;
	public PostProcessingBehaviour PostProcessing;

	public Transform CameraTransform;

	public efunction MoveFunction = efunction.F_SMOOTHSTEP;

	public efunction RotationFunction = efunction.F_SMOOTHSTEP;

	[HideInInspector]
	public eCameraState CameraState;

	/// <summary>
	/// Entry i is the name of profile value i, and these names are the keys that loadCameras reads
	/// from each follow node's "profile" attribute. There are 19 names for the 19 non-override
	/// profiles.
	/// </summary>
	private string[] cameraProfileNames = new string[]
	{
		"normal",
		"close",
		"close1m",
		"closeBSGrind",
		"closeFSGrind",
		"threeQuarter",
		"behind",
		"far1",
		"far2",
		"far3",
		"farFlat",
		"above",
		"bail",
		"closeGrind",
		"closeSafe",
		"stairsComing",
		"inSidewalkGap",
		"finish",
		"timeOut"
	};

	[HideInInspector]
	public eCameraProfile cameraProfile;

	/// <summary>
	/// currentCamProfile indexes this by name, so selecting a profile with no follow nodes in the
	/// XML throws KeyNotFoundException.
	/// </summary>
	private Dictionary<string, CFollowCamProfile> FollowCamProfiles;

	private CCameraNode MainMenuNode;

	private CCameraNode ShopConsumablesNode;

	private CCameraNode ShopPerksNode;

	private CCameraNode ShopOutfitsNode;

	private CCameraNode ShopTricksNode;

	private CCameraNode ShopInfoNode;

	private CCameraNode ShopCrateNode;

	private CCameraNode ShopRecordsNode;

	private CCameraNode ContinueNode;

	/// <summary>
	/// Shared scratch node: MenuCamera, OnContinue and TriggeredCamera write its pose, then switch
	/// to OVERRIDE. The camera is unparented in that mode, so its Position acts as a world
	/// position.
	/// </summary>
	private CCameraNode OverrideNode;

	[HideInInspector]
	public bool lookAtSkater;

	/// <summary>
	/// While false, UpdateCamera keeps interpolating; SetState clears it for timed transitions and
	/// sets it for snaps.
	/// </summary>
	private bool atDestination = true;

	private bool atLookAt = true;

	/// <summary>
	/// Seconds spent turning toward the skater before the position move starts, when lookAtSkater
	/// is set.
	/// </summary>
	private float lookAtTime = 0.2f;

	/// <summary>
	/// A positive value replaces TransitionTime as the move duration. It is set to -1 after a snap
	/// or a finished move, so the next move falls back to the default.
	/// </summary>
	private float overrideMoveTime;

	/// <summary>
	/// Lets the SetState call made by ChangeProfile get past the OVERRIDE early return; SetState
	/// clears it again.
	/// </summary>
	private bool stateChangeFromProfileChange;

	/// <summary>
	/// Elapsed seconds of the current phase. The look-at phase and the move phase share it, and it
	/// is reset to 0 between them.
	/// </summary>
	private float currentTransitionLerpTime;

	private Vector3 startPosition;

	private Vector3 endPosition;

	private Quaternion startRotation;

	private Quaternion endRotation;

	private CCameraNode destinationNode;

	private Transform xForm;

	/// <summary>
	/// The end times hold -100 when inactive, which Time.time never goes below. The delays set how
	/// long a wallplant or walldrop keeps moves shortened.
	/// </summary>
	private float wallplantUpdateEndTime;

	private float wallplantUpdateEndDelay;

	private float walldropUpdateEndTime;

	private float walldropUpdateEndDelay;

	/// <summary>
	/// Filled in the order low, medium, high, max, so save quality 0 to 3 indexes it directly.
	/// </summary>
	private List<CQualitySettingsProfile> qualitySettingsProfiles;

	/// <summary>
	/// Snapshot taken by OnGoToCrate and restored by OnReturnFromCrate.
	/// </summary>
	private eCameraState prePauseCameraState;

	private eCameraProfile prePauseCameraProfile;

	private bool prePauseLookAtSkater;

	private CGame game;

	private Transform skaterXform;

	public float TransitionTime
	{
		get
		{
			return transitionTime;
		}
	}

	public float BailTransitionTime
	{
		get
		{
			return bailTransitionTime;
		}
	}

	public float VerticalLag
	{
		get
		{
			return verticalLag;
		}
	}

	/// <summary>
	/// cameraProfile maps to a name and then to a profile. Reading this while cameraProfile is
	/// OVERRIDE indexes the array with -1 and throws, so SetState tests for OVERRIDE first.
	/// </summary>
	private CFollowCamProfile currentCamProfile
	{
		get
		{
			return FollowCamProfiles[cameraProfileNames[(int)cameraProfile]];
		}
	}

	/// <summary>
	/// Throws if the saved quality index is outside the list.
	/// </summary>
	public CQualitySettingsProfile GetQualitySettingsProfile()
	{
		return qualitySettingsProfiles[game.SaveManager.Save.Quality];
	}

	/// <summary>
	/// Rebuilds nodes and quality profiles from the XML but leaves CameraState, cameraProfile and
	/// destinationNode untouched.
	/// </summary>
	[ContextMenu("Reload Cameras")]
	private void ReloadCameras()
	{
		loadCameras();
	}

	/// <summary>
	/// game.skater must already exist. The wall delays copy TransitionTime before loadCameras
	/// replaces it from XML, so they take the initializer value of 2 seconds.
	/// </summary>
	public void Initialize(CGame _game)
	{
		game = _game;
		xForm = gameObject.transform;
		skaterXform = game.skater.gameObject.transform;
		wallplantUpdateEndDelay = TransitionTime;
		wallplantUpdateEndTime = -100f;
		walldropUpdateEndDelay = TransitionTime;
		walldropUpdateEndTime = -100f;
		loadCameras();
	}

	public void OnGoToCrate()
	{
		prePauseCameraState = CameraState;
		prePauseCameraProfile = cameraProfile;
		prePauseLookAtSkater = lookAtSkater;
	}

	/// <summary>
	/// Snaps with a zero transition. If the saved profile is OVERRIDE, the camera uses whatever
	/// OverrideNode holds now, which menu calls made since the snapshot may have overwritten.
	/// </summary>
	public void OnReturnFromCrate()
	{
		ChangeProfile(prePauseCameraProfile, prePauseCameraState, 0f, prePauseLookAtSkater);
	}

	/// <summary>
	/// Switching the profile always goes through SetState, because stateChangeFromProfileChange
	/// forces it past the OVERRIDE guard.
	/// </summary>
	public void ChangeProfile(eCameraProfile _cameraProfile, eCameraState state, float _transitionTime, bool _lookAtSkater = false)
	{
		// Only the switch into OVERRIDE detaches the camera; later OVERRIDE changes keep it
		// unparented until SetState reparents it for a normal profile.
		if (_cameraProfile == eCameraProfile.OVERRIDE && cameraProfile != eCameraProfile.OVERRIDE)
		{
			// Rig position plus local offset equals the camera's world position only while the rig
			// is unrotated and unscaled.
			Vector3 position = xForm.position + CameraTransform.localPosition;
			CameraTransform.SetParent(null);
			CameraTransform.position = Vector3.zero;
			// With no parent, localPosition is the world position, so this keeps the camera where
			// it was under the rig.
			CameraTransform.localPosition = position;
		}
		cameraProfile = _cameraProfile;
		if (cameraProfile == eCameraProfile.OVERRIDE)
		{
			// Development HUD label showing the active profile name.
			game.MenuManager.menuHud.DevActiveCamera.text = "Override";
		}
		else
		{
			game.MenuManager.menuHud.DevActiveCamera.text = cameraProfileNames[(int)cameraProfile];
		}
		stateChangeFromProfileChange = true;
		SetState(state, _transitionTime, _lookAtSkater);
	}

	public void OnContinue()
	{
		// ContinueNode.Position is an offset from the respawn point, while its rotation is used as
		// is.
		OverrideNode.Position = game.RespawnPoint.gameObject.transform.position + ContinueNode.Position;
		OverrideNode.Rotation = ContinueNode.Rotation;
		ChangeProfile(eCameraProfile.OVERRIDE, CameraState, 0f, false);
	}

	/// <summary>
	/// The position and rotation arguments only matter for OVERRIDE; other profiles take their
	/// nodes from FollowCamProfiles.
	/// </summary>
	public void TriggeredCamera(eCameraProfile _cameraProfile, Vector3 position, Quaternion rotation, float _transitionTime, bool _lookAtSkater)
	{
		if (_cameraProfile == eCameraProfile.OVERRIDE)
		{
			Vector3 position2 = Vector3.zero;
			// In endless mode the position is relative to the current level piece, otherwise it is
			// taken as world space.
			if (game.GameMode == CGame.eGameMode.MODE_ENDLESS)
			{
				position2 = game.EndlessManager.currentPiece.gameObject.transform.position;
			}
			OverrideNode.Position = position;
			OverrideNode.Position += position2;
			OverrideNode.Rotation = rotation;
		}
		ChangeProfile(_cameraProfile, CameraState, _transitionTime, _lookAtSkater);
	}

	/// <summary>
	/// The current CameraState is passed on rather than cameraState, so CameraState is not changed
	/// here. Vert and tier states match no case, leave the node null and do nothing.
	/// </summary>
	public void MenuCamera(eCameraState cameraState, float _transitionTime)
	{
		CCameraNode cCameraNode = null;
		switch (cameraState)
		{
		case eCameraState.CAM_MAINMENU:
			cCameraNode = MainMenuNode;
			break;
		// Consumables and perks reuse the outfits node and always snap with a zero transition.
		case eCameraState.CAM_SHOPCONSUMABLES:
			cCameraNode = ShopOutfitsNode;
			_transitionTime = 0f;
			break;
		case eCameraState.CAM_SHOPPERKS:
			cCameraNode = ShopOutfitsNode;
			_transitionTime = 0f;
			break;
		case eCameraState.CAM_SHOPOUTFITS:
			cCameraNode = ShopOutfitsNode;
			break;
		case eCameraState.CAM_SHOPTRICKS:
			cCameraNode = ShopTricksNode;
			break;
		case eCameraState.CAM_SHOPINFO:
			cCameraNode = ShopInfoNode;
			break;
		case eCameraState.CAM_SHOPCRATE:
			cCameraNode = ShopCrateNode;
			break;
		case eCameraState.CAM_SHOPRECORDS:
			cCameraNode = ShopRecordsNode;
			break;
		}
		if (cCameraNode != null)
		{
			OverrideNode.Position = cCameraNode.Position;
			OverrideNode.Rotation = cCameraNode.Rotation;
			ChangeProfile(eCameraProfile.OVERRIDE, CameraState, _transitionTime, false);
		}
	}

	/// <summary>
	/// CameraState is always recorded. Under OVERRIDE, though, the rest runs only when called from
	/// ChangeProfile, so gameplay state changes don't move an override camera.
	/// </summary>
	public void SetState(eCameraState cameraState, float _transitionTime, bool _lookAtSkater = false)
	{
		CameraState = cameraState;
		if (cameraProfile == eCameraProfile.OVERRIDE && !stateChangeFromProfileChange)
		{
			return;
		}
		stateChangeFromProfileChange = false;
		lookAtSkater = _lookAtSkater;
		// Leaving OVERRIDE reattaches the camera to the rig so follow nodes act as offsets from
		// it.
		if (cameraProfile != eCameraProfile.OVERRIDE && CameraTransform.parent == null)
		{
			CameraTransform.SetParent(xForm);
		}
		overrideMoveTime = _transitionTime;
		if (cameraProfile == eCameraProfile.OVERRIDE)
		{
			destinationNode = OverrideNode;
		}
		else if (CameraState == eCameraState.CAM_VERT)
		{
			// If SpeedIndex matches none of the three tiers, destinationNode keeps its previous
			// value.
			if (game.skater.SpeedIndex == (int)CSkater.eSpeedIndex.TIER1)
			{
				destinationNode = currentCamProfile.Tier1VertNode;
			}
			else if (game.skater.SpeedIndex == (int)CSkater.eSpeedIndex.TIER2)
			{
				destinationNode = currentCamProfile.Tier2VertNode;
			}
			else if (game.skater.SpeedIndex == (int)CSkater.eSpeedIndex.TIER3)
			{
				destinationNode = currentCamProfile.Tier3VertNode;
			}
		}
		else if (CameraState == eCameraState.CAM_EXITVERT)
		{
			if (game.skater.SpeedIndex == (int)CSkater.eSpeedIndex.TIER1)
			{
				// A HorizontalDirection above 0 picks the forward node; 0 or below picks the
				// mirrored backwards node.
				destinationNode = ((game.skater.HorizontalDirection > 0) ? currentCamProfile.Tier1Node : currentCamProfile.Tier1BackwardsNode);
			}
			else if (game.skater.SpeedIndex == (int)CSkater.eSpeedIndex.TIER2)
			{
				destinationNode = ((game.skater.HorizontalDirection > 0) ? currentCamProfile.Tier2Node : currentCamProfile.Tier2BackwardsNode);
			}
			else if (game.skater.SpeedIndex == (int)CSkater.eSpeedIndex.TIER3)
			{
				destinationNode = ((game.skater.HorizontalDirection > 0) ? currentCamProfile.Tier3Node : currentCamProfile.Tier3BackwardsNode);
			}
		}
		else if (CameraState == eCameraState.CAM_TIER1)
		{
			destinationNode = ((game.skater.HorizontalDirection > 0) ? currentCamProfile.Tier1Node : currentCamProfile.Tier1BackwardsNode);
		}
		else if (CameraState == eCameraState.CAM_TIER2)
		{
			destinationNode = ((game.skater.HorizontalDirection > 0) ? currentCamProfile.Tier2Node : currentCamProfile.Tier2BackwardsNode);
		}
		else if (CameraState == eCameraState.CAM_TIER3)
		{
			destinationNode = ((game.skater.HorizontalDirection > 0) ? currentCamProfile.Tier3Node : currentCamProfile.Tier3BackwardsNode);
		}
		// Only an exact 0 snaps. A negative time takes the timed path, and because
		// overrideMoveTime is then not positive, UpdateCamera uses TransitionTime.
		if (_transitionTime == 0f)
		{
			atLookAt = true;
			atDestination = true;
			overrideMoveTime = -1f;
			CameraTransform.localPosition = destinationNode.Position;
			if (lookAtSkater)
			{
				CameraTransform.LookAt(game.skater.xForm);
			}
			else
			{
				CameraTransform.localRotation = destinationNode.Rotation;
			}
			// The rig is also snapped onto the skater, so UpdatePlatform's y and z lag doesn't
			// show after a snap.
			xForm.position = skaterXform.position;
		}
		else
		{
			atLookAt = false;
			atDestination = false;
			currentTransitionLerpTime = 0f;
			// Poses are local to the camera's parent, and UpdateCamera interpolates from these
			// captured values.
			startPosition = CameraTransform.localPosition;
			endPosition = destinationNode.Position;
			startRotation = CameraTransform.localRotation;
			endRotation = destinationNode.Rotation;
			// During a wallplant or walldrop, UpdateCamera shortens moves until Time.time passes
			// the end time set here. Setting one window clears the other so only one applies.
			if (game.skater.SkaterState == CSkater.eSkaterState.SKATER_WALLPLANT)
			{
				wallplantUpdateEndTime = Time.time + wallplantUpdateEndDelay;
				walldropUpdateEndTime = -100f;
			}
			else if (game.skater.SkaterState == CSkater.eSkaterState.SKATER_WALLDROP)
			{
				walldropUpdateEndTime = Time.time + walldropUpdateEndDelay;
				wallplantUpdateEndTime = -100f;
			}
			else
			{
				wallplantUpdateEndTime = -100f;
				walldropUpdateEndTime = -100f;
			}
		}
	}

	/// <summary>
	/// Maps progress p in 0 to 1 to eased progress in 0 to 1. For example, smoothstep at 0.25 gives
	/// 0.0625 * 2.5 = 0.15625, and smootherstep at 0.5 gives 0.125 * 4 = 0.5. Unknown values fall
	/// back to linear.
	/// </summary>
	private float getModifiedPercent(float percent, efunction function)
	{
		switch (function)
		{
		case efunction.F_LINEAR:
			return percent;
		case efunction.F_EASEIN:
			return 1f - Mathf.Cos(percent * 3.14159274f * 0.5f);
		case efunction.F_EASEOUT:
			return Mathf.Sin(percent * 3.14159274f * 0.5f);
		case efunction.F_EXPONENTIAL:
			return percent * percent;
		case efunction.F_SMOOTHSTEP:
			return percent * percent * (3f - 2f * percent);
		case efunction.F_SMOOTHERSTEP:
			return percent * percent * percent * (percent * (6f * percent - 15f) + 10f);
		default:
			return percent;
		}
	}

	/// <summary>
	/// Each call adds Time.fixedDeltaTime to the elapsed time, so durations are in seconds only
	/// when this runs once per fixed step.
	/// </summary>
	public void UpdateCamera()
	{
		// moveTime priority: walldrop window, then wallplant window, then overrideMoveTime, then
		// TransitionTime. With TransitionTime 2 that gives 0.4 s during a walldrop and 1 s during
		// a wallplant, even if an explicit time was given.
		float moveTime = TransitionTime;
		if (overrideMoveTime > 0f)
		{
			moveTime = overrideMoveTime;
		}
		if (Time.time < walldropUpdateEndTime)
		{
			moveTime = TransitionTime * 0.2f;
		}
		else if (Time.time < wallplantUpdateEndTime)
		{
			moveTime = TransitionTime * 0.5f;
		}
		if (!atDestination)
		{
			// With lookAtSkater set, the camera first turns toward the skater over lookAtTime
			// while its position stays put. Then the move phase starts from zero elapsed time.
			if (lookAtSkater && !atLookAt)
			{
				currentTransitionLerpTime += Time.fixedDeltaTime;
				if (currentTransitionLerpTime > lookAtTime)
				{
					atLookAt = true;
					currentTransitionLerpTime = 0f;
					CameraTransform.localRotation = Quaternion.LookRotation(Vector3.Normalize(game.skater.xForm.position - CameraTransform.position));
				}
				else
				{
					float percent = getModifiedPercent(currentTransitionLerpTime / lookAtTime, efunction.F_LINEAR);
					// The target rotation is recomputed each call, so the turn follows a moving
					// skater.
					endRotation = Quaternion.LookRotation(Vector3.Normalize(game.skater.xForm.position - CameraTransform.position));
					CameraTransform.localRotation = Quaternion.Lerp(startRotation, endRotation, percent);
				}
			}
			else
			{
				currentTransitionLerpTime += Time.fixedDeltaTime;
				// Once the elapsed time passes moveTime, the camera is placed exactly on the node
				// so no easing error remains.
				if (currentTransitionLerpTime > moveTime)
				{
					atDestination = true;
					overrideMoveTime = -1f;
					CameraTransform.localPosition = destinationNode.Position;
					if (!lookAtSkater)
					{
						CameraTransform.localRotation = destinationNode.Rotation;
					}
				}
				else
				{
					// Example: moveTime 2 and elapsed 0.5 give p = 0.25, which smoothstep turns
					// into 0.156. Position and rotation both use MoveFunction.
					float percent = getModifiedPercent(currentTransitionLerpTime / moveTime, MoveFunction);
					CameraTransform.localPosition = Vector3.Lerp(startPosition, endPosition, percent);
					if (!lookAtSkater)
					{
						CameraTransform.localRotation = Quaternion.Lerp(startRotation, endRotation, percent);
					}
				}
			}
		}
		// After the look-at phase, the camera keeps facing the skater on every call, even once the
		// move is finished.
		if (lookAtSkater && atLookAt)
		{
			CameraTransform.localRotation = Quaternion.LookRotation(Vector3.Normalize(game.skater.xForm.position - CameraTransform.position));
		}
	}

	/// <summary>
	/// Under OVERRIDE the rig follows the target exactly. Otherwise x follows exactly, y closes
	/// verticalLag of the gap per call, and z closes 0.2 of the gap, both scaled by timeScale. For
	/// example, with lag 0.4 and a gap of 10, y moves 4 and then 2.4. A timeScale of 0 freezes y
	/// and z.
	/// </summary>
	public void UpdatePlatform(Vector3 position)
	{
		if (cameraProfile == eCameraProfile.OVERRIDE)
		{
			xForm.position = position;
		}
		else
		{
			xForm.position = new Vector3(position.x, Mathf.Lerp(xForm.position.y, position.y, VerticalLag * Time.timeScale), Mathf.Lerp(xForm.position.z, position.z, 0.2f * Time.timeScale));
		}
	}

	/// <summary>
	/// Position must have three comma-separated numbers. Rotation is read as a quaternion (x,y,z,w)
	/// when it has four parts and as Euler degrees when it has three. Any other count leaves the
	/// rotation at default(Quaternion), which is all zeros, not identity. Parsing uses the invariant
	/// culture.
	/// </summary>
	private CCameraNode createCamNode(string _pos, string _rot)
	{
		CCameraNode node = new CCameraNode();
		// Parts after the third are ignored; fewer than three parts throw
		// IndexOutOfRangeException.
		string[] position = _pos.Split(',');
		node.Position = new Vector3((float)System.Convert.ToDouble(position[0], CultureInfo.InvariantCulture), (float)System.Convert.ToDouble(position[1], CultureInfo.InvariantCulture), (float)System.Convert.ToDouble(position[2], CultureInfo.InvariantCulture));
		string[] rotation = _rot.Split(',');
		if (rotation.Length == 4)
		{
			// The four values are used as given, without normalizing.
			node.Rotation = new Quaternion((float)System.Convert.ToDouble(rotation[0], CultureInfo.InvariantCulture), (float)System.Convert.ToDouble(rotation[1], CultureInfo.InvariantCulture), (float)System.Convert.ToDouble(rotation[2], CultureInfo.InvariantCulture), (float)System.Convert.ToDouble(rotation[3], CultureInfo.InvariantCulture));
		}
		else if (rotation.Length == 3)
		{
			Vector3 euler = new Vector3((float)System.Convert.ToDouble(rotation[0], CultureInfo.InvariantCulture), (float)System.Convert.ToDouble(rotation[1], CultureInfo.InvariantCulture), (float)System.Convert.ToDouble(rotation[2], CultureInfo.InvariantCulture));
			node.Rotation = Quaternion.Euler(euler);
			Debug.Log(node.Rotation.ToString());
		}
		return node;
	}

	/// <summary>
	/// Replaces the quality list, the follow profiles and OverrideNode. Special nodes missing from
	/// the XML keep their earlier values because those fields are not reset.
	/// </summary>
	private void loadCameras()
	{
		qualitySettingsProfiles = new List<CQualitySettingsProfile>();
		FollowCamProfiles = new Dictionary<string, CFollowCamProfile>();
		OverrideNode = new CCameraNode();
		System.Xml.XmlReader xmlReader = game.XmlManager.GetXmlReader(CXmlManager.eFile.Camera);
		XDocument doc = XDocument.Load(xmlReader);
		XElement camera = doc.Element("camera");
		XElement settings = camera.Element("settings");
		// Numbers are parsed with the invariant culture, so the XML must use '.' decimals.
		transitionTime = (float)System.Convert.ToDouble(settings.Attribute("transitionTime").Value, CultureInfo.InvariantCulture);
		bailTransitionTime = (float)System.Convert.ToDouble(settings.Attribute("bailTransitionTime").Value, CultureInfo.InvariantCulture);
		verticalLag = (float)System.Convert.ToDouble(settings.Attribute("verticalLag").Value, CultureInfo.InvariantCulture);
		XElement qualitySettings = camera.Element("qualitySettings");
		// The call order sets the list indices 0 to 3 that save quality and SetQualitySetting use.
		loadSetting(qualitySettings.Element("low"));
		loadSetting(qualitySettings.Element("medium"));
		loadSetting(qualitySettings.Element("high"));
		loadSetting(qualitySettings.Element("max"));
		// Unrecognized special node types are skipped.
		using (IEnumerator<XElement> enumerator = camera.Element("specialNodes").Elements().GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				XElement node = enumerator.Current;
				string type = node.Attribute("type").Value;
				if (string.Equals(type, "mainMenu"))
				{
					MainMenuNode = createCamNode(node.Attribute("position").Value, node.Attribute("rotation").Value);
				}
				else if (string.Equals(type, "shopConsumables"))
				{
					ShopConsumablesNode = createCamNode(node.Attribute("position").Value, node.Attribute("rotation").Value);
				}
				else if (string.Equals(type, "shopPerks"))
				{
					ShopPerksNode = createCamNode(node.Attribute("position").Value, node.Attribute("rotation").Value);
				}
				else if (string.Equals(type, "shopOutfits"))
				{
					ShopOutfitsNode = createCamNode(node.Attribute("position").Value, node.Attribute("rotation").Value);
				}
				else if (string.Equals(type, "shopTricks"))
				{
					ShopTricksNode = createCamNode(node.Attribute("position").Value, node.Attribute("rotation").Value);
				}
				else if (string.Equals(type, "shopInfo"))
				{
					ShopInfoNode = createCamNode(node.Attribute("position").Value, node.Attribute("rotation").Value);
				}
				else if (string.Equals(type, "shopCrate"))
				{
					ShopCrateNode = createCamNode(node.Attribute("position").Value, node.Attribute("rotation").Value);
				}
				else if (string.Equals(type, "shopRecords"))
				{
					ShopRecordsNode = createCamNode(node.Attribute("position").Value, node.Attribute("rotation").Value);
				}
				else if (string.Equals(type, "continue"))
				{
					ContinueNode = createCamNode(node.Attribute("position").Value, node.Attribute("rotation").Value);
				}
			}
		}
		using (IEnumerator<XElement> enumerator = camera.Element("followNodes").Elements().GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				XElement node = enumerator.Current;
				string profile = node.Attribute("profile").Value;
				// Several follow elements can share a profile; each one fills one slot of the same
				// CFollowCamProfile.
				if (!FollowCamProfiles.ContainsKey(profile))
				{
					FollowCamProfiles.Add(profile, new CFollowCamProfile());
				}
				string type = node.Attribute("type").Value;
				if (string.Equals(type, "tier1"))
				{
					FollowCamProfiles[profile].Tier1Node = createCamNode(node.Attribute("position").Value, node.Attribute("rotation").Value);
				}
				else if (string.Equals(type, "tier2"))
				{
					FollowCamProfiles[profile].Tier2Node = createCamNode(node.Attribute("position").Value, node.Attribute("rotation").Value);
				}
				else if (string.Equals(type, "tier3"))
				{
					FollowCamProfiles[profile].Tier3Node = createCamNode(node.Attribute("position").Value, node.Attribute("rotation").Value);
				}
				else if (string.Equals(type, "vert"))
				{
					// A vert element derives the mirrored and higher-tier vert nodes from tier1,
					// tier2 and tier3. Those must come earlier in the XML for the same profile, or
					// PopulateRemainingNodes dereferences null nodes.
					FollowCamProfiles[profile].Tier1VertNode = createCamNode(node.Attribute("position").Value, node.Attribute("rotation").Value);
					FollowCamProfiles[profile].PopulateRemainingNodes(xForm);
				}
			}
		}
		// Releases the reader and the XML manager's temporary document once all nodes are read.
		xmlReader.Close();
		game.XmlManager.DisposeTempDoc();
	}

	/// <summary>
	/// Turning on restores the shadow quality of the current quality profile and hides both blob
	/// shadows. Turning off disables Unity shadows and shows the blob shadows in their place.
	/// </summary>
	public void ToggleShadows(bool on)
	{
		if (on)
		{
			CQualitySettingsProfile cQualitySettingsProfile = qualitySettingsProfiles[game.SaveManager.Save.Quality];
			QualitySettings.shadows = cQualitySettingsProfile.shadows;
			game.skater.CasModel.BlobShadow.gameObject.SetActive(false);
			game.CasManager.skateshopCasModel.BlobShadow.gameObject.SetActive(false);
		}
		else
		{
			QualitySettings.shadows = ShadowQuality.Disable;
			game.skater.CasModel.BlobShadow.gameObject.SetActive(true);
			game.CasManager.skateshopCasModel.BlobShadow.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Reads Unity's global shadow setting, not the saved preference.
	/// </summary>
	public bool ShadowsOn()
	{
		return QualitySettings.shadows != ShadowQuality.Disable;
	}

	/// <summary>
	/// setting must be a valid index, 0 to 3 after loadCameras.
	/// </summary>
	public void SetQualitySetting(int setting)
	{
		CQualitySettingsProfile cQualitySettingsProfile = qualitySettingsProfiles[setting];
		QualitySettings.pixelLightCount = cQualitySettingsProfile.pixelLightCount;
		QualitySettings.masterTextureLimit = cQualitySettingsProfile.masterTextureLimit;
		QualitySettings.anisotropicFiltering = cQualitySettingsProfile.anisotropicFiltering;
		QualitySettings.antiAliasing = cQualitySettingsProfile.antiAliasing;
		QualitySettings.softParticles = cQualitySettingsProfile.softParticles;
		QualitySettings.realtimeReflectionProbes = cQualitySettingsProfile.realtimeReflectionProbes;
		QualitySettings.billboardsFaceCameraPosition = cQualitySettingsProfile.billboardsFaceCameraPosition;
		// Only when the player has shadows on does the profile's shadow level matter. In play, a
		// profile with shadows disabled also clears the saved preference; in menus, only the
		// settings toggle is updated.
		if (game.SaveManager.Save.ShadowsOn)
		{
			if (game.GameState == CGame.eGameState.GAME_PLAY)
			{
				game.ToggleGameElement(CGame.eElementType.SHADOWS, cQualitySettingsProfile.shadows > ShadowQuality.Disable);
				game.SaveManager.Save.ShadowsOn = cQualitySettingsProfile.shadows > ShadowQuality.Disable;
			}
			else
			{
				game.MenuManager.menuFrontEnd.menuSettings.shadowsToggle.isOn = (cQualitySettingsProfile.shadows > ShadowQuality.Disable);
			}
		}
		else
		{
			QualitySettings.shadows = ShadowQuality.Disable;
		}
		QualitySettings.shadowResolution = cQualitySettingsProfile.shadowResolution;
		QualitySettings.shadowProjection = cQualitySettingsProfile.shadowProjection;
		QualitySettings.shadowDistance = cQualitySettingsProfile.shadowDistance;
		QualitySettings.shadowNearPlaneOffset = cQualitySettingsProfile.shadowNearPlaneOffset;
		QualitySettings.shadowCascades = cQualitySettingsProfile.shadowCascades;
		QualitySettings.shadowCascade4Split = cQualitySettingsProfile.shadowCascade4Split;
		QualitySettings.shadowCascade2Split = cQualitySettingsProfile.shadowCascade2Split;
		QualitySettings.blendWeights = cQualitySettingsProfile.blendWeights;
		QualitySettings.vSyncCount = cQualitySettingsProfile.vSyncCount;
		QualitySettings.lodBias = cQualitySettingsProfile.lodBias;
		QualitySettings.maximumLODLevel = cQualitySettingsProfile.maximumLODLevel;
		QualitySettings.particleRaycastBudget = cQualitySettingsProfile.particleRaycastBudget;
		QualitySettings.asyncUploadTimeSlice = cQualitySettingsProfile.asyncUploadTimeSlice;
		QualitySettings.asyncUploadBufferSize = cQualitySettingsProfile.asyncUploadBufferSize;
	}

	/// <summary>
	/// Appends one profile, so call order decides its index. Integers are parsed with
	/// Convert.ToInt32 and the current culture.
	/// </summary>
	private void loadSetting(XElement settingsNode)
	{
		CQualitySettingsProfile cQualitySettingsProfile = new CQualitySettingsProfile();
		cQualitySettingsProfile.pixelLightCount = System.Convert.ToInt32(settingsNode.Attribute("pixelLightCount").Value);
		cQualitySettingsProfile.masterTextureLimit = System.Convert.ToInt32(settingsNode.Attribute("masterTextureLimit").Value);
		int anisotropicFiltering = System.Convert.ToInt32(settingsNode.Attribute("anisotropicFiltering").Value);
		// Codes 0, 1 and 2 map to Disable, Enable and ForceEnable. Any other value leaves the
		// field at its default, Disable.
		if (anisotropicFiltering == 0)
		{
			cQualitySettingsProfile.anisotropicFiltering = AnisotropicFiltering.Disable;
		}
		else if (anisotropicFiltering == 1)
		{
			cQualitySettingsProfile.anisotropicFiltering = AnisotropicFiltering.Enable;
		}
		else if (anisotropicFiltering == 2)
		{
			cQualitySettingsProfile.anisotropicFiltering = AnisotropicFiltering.ForceEnable;
		}
		cQualitySettingsProfile.antiAliasing = System.Convert.ToInt32(settingsNode.Attribute("antiAliasing").Value);
		// Case-insensitive: only "true" gives true, and anything else gives false.
		cQualitySettingsProfile.softParticles = string.Equals(settingsNode.Attribute("softParticles").Value.ToLower(), "true");
		cQualitySettingsProfile.realtimeReflectionProbes = string.Equals(settingsNode.Attribute("realtimeReflectionProbes").Value.ToLower(), "true");
		cQualitySettingsProfile.billboardsFaceCameraPosition = string.Equals(settingsNode.Attribute("billboardsFaceCameraPosition").Value.ToLower(), "true");
		int shadows = System.Convert.ToInt32(settingsNode.Attribute("shadows").Value);
		// 0, 1 and 2 map to Disable, HardOnly and All; any other value leaves the field at
		// Disable.
		if (shadows == 0)
		{
			cQualitySettingsProfile.shadows = ShadowQuality.Disable;
		}
		else if (shadows == 1)
		{
			cQualitySettingsProfile.shadows = ShadowQuality.HardOnly;
		}
		else if (shadows == 2)
		{
			cQualitySettingsProfile.shadows = ShadowQuality.All;
		}
		// Raw integers are cast to Unity enums without range checks.
		cQualitySettingsProfile.shadowResolution = (ShadowResolution)System.Convert.ToInt32(settingsNode.Attribute("shadowResolution").Value);
		cQualitySettingsProfile.shadowProjection = (ShadowProjection)System.Convert.ToInt32(settingsNode.Attribute("shadowProjection").Value);
		cQualitySettingsProfile.shadowDistance = System.Convert.ToInt32(settingsNode.Attribute("shadowDistance").Value);
		cQualitySettingsProfile.shadowCascades = System.Convert.ToInt32(settingsNode.Attribute("shadowCascades").Value);
		// Needs at least three comma-separated parts; further parts are ignored.
		string[] cascadeSplit = settingsNode.Attribute("shadowCascade4Split").Value.Split(',');
		cQualitySettingsProfile.shadowCascade4Split = new Vector3((float)System.Convert.ToDouble(cascadeSplit[0], CultureInfo.InvariantCulture), (float)System.Convert.ToDouble(cascadeSplit[1], CultureInfo.InvariantCulture), (float)System.Convert.ToDouble(cascadeSplit[2], CultureInfo.InvariantCulture));
		cQualitySettingsProfile.shadowCascade2Split = (float)System.Convert.ToDouble(settingsNode.Attribute("shadowCascade2Split").Value, CultureInfo.InvariantCulture);
		cQualitySettingsProfile.blendWeights = (BlendWeights)System.Convert.ToInt32(settingsNode.Attribute("blendWeights").Value);
		cQualitySettingsProfile.vSyncCount = System.Convert.ToInt32(settingsNode.Attribute("vSyncCount").Value);
		cQualitySettingsProfile.lodBias = (float)System.Convert.ToDouble(settingsNode.Attribute("lodBias").Value, CultureInfo.InvariantCulture);
		cQualitySettingsProfile.particleRaycastBudget = System.Convert.ToInt32(settingsNode.Attribute("particleRaycastBudget").Value);
		qualitySettingsProfiles.Add(cQualitySettingsProfile);
	}

	/// <summary>
	/// Nine nodes for one follow profile. loadCameras reads Tier1Node to Tier3Node and
	/// Tier1VertNode from XML; the rest come from PopulateRemainingNodes.
	/// </summary>
	public class CFollowCamProfile
	{
		public CCameraNode Tier1Node;

		public CCameraNode Tier2Node;

		public CCameraNode Tier3Node;

		public CCameraNode Tier1BackwardsNode;

		public CCameraNode Tier2BackwardsNode;

		public CCameraNode Tier3BackwardsNode;

		public CCameraNode Tier1VertNode;

		public CCameraNode Tier2VertNode;

		public CCameraNode Tier3VertNode;

		/// <summary>
		/// Backwards nodes mirror the forward ones across x = 0. Position x is negated, and (x, y,
		/// z, w) becomes (-x, y, z, -w), which is the same rotation as (x, -y, -z, w). For example,
		/// a 30° yaw becomes a -30° yaw. Tier 2 and 3 vert nodes keep tier 1 vert's x, y and
		/// rotation but take z from that tier's follow node.
		/// </summary>
		public void PopulateRemainingNodes(Transform parent)
		{
			Tier1BackwardsNode = new CCameraNode();
			Tier1BackwardsNode.Position = new Vector3(Tier1Node.Position.x * -1f, Tier1Node.Position.y, Tier1Node.Position.z);
			Tier1BackwardsNode.Rotation = new Quaternion(Tier1Node.Rotation.x * -1f, Tier1Node.Rotation.y, Tier1Node.Rotation.z, Tier1Node.Rotation.w * -1f);
			Tier2BackwardsNode = new CCameraNode();
			Tier2BackwardsNode.Position = new Vector3(Tier2Node.Position.x * -1f, Tier2Node.Position.y, Tier2Node.Position.z);
			Tier2BackwardsNode.Rotation = new Quaternion(Tier2Node.Rotation.x * -1f, Tier2Node.Rotation.y, Tier2Node.Rotation.z, Tier2Node.Rotation.w * -1f);
			Tier3BackwardsNode = new CCameraNode();
			Tier3BackwardsNode.Position = new Vector3(Tier3Node.Position.x * -1f, Tier3Node.Position.y, Tier3Node.Position.z);
			Tier3BackwardsNode.Rotation = new Quaternion(Tier3Node.Rotation.x * -1f, Tier3Node.Rotation.y, Tier3Node.Rotation.z, Tier3Node.Rotation.w * -1f);
			Tier2VertNode = new CCameraNode();
			Tier2VertNode.Position = new Vector3(Tier1VertNode.Position.x, Tier1VertNode.Position.y, Tier2Node.Position.z);
			Tier2VertNode.Rotation = Tier1VertNode.Rotation;
			Tier3VertNode = new CCameraNode();
			Tier3VertNode.Position = new Vector3(Tier1VertNode.Position.x, Tier1VertNode.Position.y, Tier3Node.Position.z);
			Tier3VertNode.Rotation = Tier1VertNode.Rotation;
		}
	}

	/// <summary>
	/// One set of QualitySettings values per quality level, which SetQualitySetting copies into
	/// Unity.
	/// </summary>
	public class CQualitySettingsProfile
	{
		public int pixelLightCount;

		public int masterTextureLimit;

		public AnisotropicFiltering anisotropicFiltering;

		public int antiAliasing;

		public bool softParticles;

		public bool realtimeReflectionProbes;

		public bool billboardsFaceCameraPosition;

		public ShadowQuality shadows;

		public ShadowResolution shadowResolution;

		public ShadowProjection shadowProjection;

		public int shadowDistance;

		public int shadowNearPlaneOffset;

		public int shadowCascades;

		public Vector3 shadowCascade4Split;

		public float shadowCascade2Split;

		public BlendWeights blendWeights;

		public int vSyncCount;

		public float lodBias;

		public int maximumLODLevel;

		public int particleRaycastBudget;

		public int asyncUploadTimeSlice;

		public int asyncUploadBufferSize;
	}
}
