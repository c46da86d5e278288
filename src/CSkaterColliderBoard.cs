using UnityEngine;
using System.Collections;

/// <summary>
/// Sits on the skater's board collider and hands each trigger volume the board meets to the code
/// that handles it. Pickups go to CSkaterColliderPickups. Layer transitions are found by the
/// skater's own raycasts and move-object triggers check for this component themselves, so neither
/// is handled here.
/// </summary>
public class CSkaterColliderBoard : MonoBehaviour {

	private CSkater skater;
	private CGame game;
	private IEnumerator slomoRoutine;

	public void Initialize( CSkater _skater )
	{
		skater = _skater;
		game = skater.game;
	}

	public void OnBeginRun()
	{
		// The respawn has restored time already; a slow motion from the last life must not end
		// in this one.
		if( slomoRoutine != null )
			StopCoroutine( slomoRoutine );
		slomoRoutine = null;
	}

	private void OnTriggerEnter( Collider other )
	{
		GameObject obj = other.gameObject;

		CTriggerBail bail = obj.GetComponent<CTriggerBail>();
		if( bail != null )
			skater.HitBailTrigger( bail );

		CTriggerBoost boost = obj.GetComponent<CTriggerBoost>();
		if( boost != null )
			skater.Boost( boost );

		CTriggerSpeedTransition speedTransition = obj.GetComponent<CTriggerSpeedTransition>();
		if( speedTransition != null )
			skater.TriggeredSpeedChange( speedTransition );

		CTriggerTeleport teleport = obj.GetComponent<CTriggerTeleport>();
		if( teleport != null )
			skater.OnEnterTeleportTrigger( teleport );

		CTriggerTransfer transfer = obj.GetComponent<CTriggerTransfer>();
		if( transfer != null && transfer.Layer == game.EndlessManager.CurrentLayer )
			skater.TransferTrigger = transfer;

		// Only the first trigger of a rail group moves the skater onto its lane.
		CTriggerGrind grind = obj.GetComponent<CTriggerGrind>();
		if( grind != null && grind.CheckEnterGroup() )
			skater.EnterGrind( grind.zOffset );

		CTriggerGap gap = obj.GetComponent<CTriggerGap>();
		if( gap != null )
			game.GoalManager.OnEnterGap( gap );

		CCheckpoint checkpoint = obj.GetComponent<CCheckpoint>();
		if( checkpoint != null )
			checkpoint.HitCheckpoint( true );

		CTriggerTierTransition tierTransition = obj.GetComponent<CTriggerTierTransition>();
		if( tierTransition != null )
			game.EndlessManager.AdvanceTier( tierTransition.tierDivision );

		// A layer's loading starts on the trigger placed before the load; the one after it has nothing to do.
		CTriggerLayerUI layerUI = obj.GetComponent<CTriggerLayerUI>();
		if( layerUI != null && layerUI.LoadingPhase == CTriggerLayerUI.eLoadingPhase.PRE_LOAD )
			game.MenuManager.menuHud.BeginStreamLoading( layerUI, null );

		// A tier's PRE_LOAD trigger stands left of its tier trigger and its POST_LOAD one right of it:
		// the load begins on the one met first, PRE_LOAD going right and POST_LOAD going left.
		CTriggerTierUI tierUI = obj.GetComponent<CTriggerTierUI>();
		if( tierUI != null && ( tierUI.LoadingPhase == CTriggerTierUI.eLoadingPhase.PRE_LOAD ) == ( skater.HorizontalDirection > 0 ) )
			game.MenuManager.menuHud.BeginStreamLoading( null, tierUI );

		CTriggerSound sound = obj.GetComponent<CTriggerSound>();
		if( sound != null )
			game.SoundManager.TriggeredSound( sound );

		CTriggerTerrainSound terrainSound = obj.GetComponent<CTriggerTerrainSound>();
		if( terrainSound != null )
			game.SoundManager.TriggeredTerrainSound( terrainSound );

		CTriggerTerrainSoundOverride terrainSoundOverride = obj.GetComponent<CTriggerTerrainSoundOverride>();
		if( terrainSoundOverride != null )
			game.SoundManager.TriggeredTerrainSoundOverride( terrainSoundOverride, true );

		// The camera trigger's left or right settings follow the direction of travel.
		CTriggerCamera cam = obj.GetComponent<CTriggerCamera>();
		if( cam != null )
		{
			if( skater.HorizontalDirection < 0 )
				game.CameraManager.TriggeredCamera( cam.LeftFollowCam, cam.LeftPos, cam.LeftRot, cam.LeftTransitionTime, cam.LeftLookAtSkater );
			else
				game.CameraManager.TriggeredCamera( cam.RightFollowCam, cam.RightPos, cam.RightRot, cam.RightTransitionTime, cam.RightLookAtSkater );
		}

		CTriggerCameraVolume camVolume = obj.GetComponent<CTriggerCameraVolume>();
		if( camVolume != null )
			game.CameraManager.TriggeredCamera( camVolume.InsideFollowCam, camVolume.InsidePos, camVolume.InsideRot, camVolume.EnterTransitionTime, camVolume.InsideLookAtSkater );

		CTriggerSkybox skybox = obj.GetComponent<CTriggerSkybox>();
		if( skybox != null )
			game.SkyboxManager.SetSkybox( skybox.newSkybox, skybox.immediate );

		// BOTH is 2, so it never equals a direction sign and is tested on its own.
		CTriggerSlomo slomo = obj.GetComponent<CTriggerSlomo>();
		if( slomo != null &&
			( slomo.Direction == CTriggerSlomo.eDirection.BOTH || (int)slomo.Direction == (int)skater.HorizontalDirection ) )
		{
			OnBeginRun();
			skater.SlowTime();
			slomoRoutine = restoreTimeAfter( slomo.Time );
			StartCoroutine( slomoRoutine );
		}

		CTriggerShatter shatter = obj.GetComponent<CTriggerShatter>();
		if( shatter != null )
			shatter.DoShatter();

		CTriggerStairs stairs = obj.GetComponent<CTriggerStairs>();
		if( stairs != null )
			stairs.EnterStairs( true );

		CPedestrian pedestrian = obj.GetComponent<CPedestrian>();
		if( pedestrian != null )
			pedestrian.React( skater );
	}

	private void OnTriggerExit( Collider other )
	{
		GameObject obj = other.gameObject;

		CTriggerTransfer transfer = obj.GetComponent<CTriggerTransfer>();
		if( transfer != null && skater.TransferTrigger == transfer )
			skater.TransferTrigger = null;

		// Only leaving the last trigger of the group that held the skater takes it off the lane.
		CTriggerGrind grind = obj.GetComponent<CTriggerGrind>();
		if( grind != null && grind.CheckExitGroup() )
			skater.ExitGrind();

		CCheckpoint checkpoint = obj.GetComponent<CCheckpoint>();
		if( checkpoint != null )
			checkpoint.HitCheckpoint( false );

		CTriggerTerrainSoundOverride terrainSoundOverride = obj.GetComponent<CTriggerTerrainSoundOverride>();
		if( terrainSoundOverride != null )
			game.SoundManager.TriggeredTerrainSoundOverride( terrainSoundOverride, false );

		CTriggerCameraVolume camVolume = obj.GetComponent<CTriggerCameraVolume>();
		if( camVolume != null )
			game.CameraManager.TriggeredCamera( camVolume.OutsideFollowCam, camVolume.OutsidePos, camVolume.OutsideRot, camVolume.ExitTransitionTime, camVolume.OutsideLookAtSkater );
	}

	private IEnumerator restoreTimeAfter( float seconds )
	{
		yield return new WaitForSeconds( seconds );

		slomoRoutine = null;
		skater.RestoreTime();
	}
}
