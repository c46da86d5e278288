/*
 * Runs a collectible that shows an idle effect until it is picked up. On pickup it swaps to a
 * picking-up effect and hides itself after PickingUpDuration. Both effects are prefabs loaded from
 * Resources under Prefabs/Items; the idle effect falls back to Models/Items. Each is placed as a
 * child at the pickup's local origin. Initialize builds the effects, Activate shows the idle
 * effect and re-arms the pickup, and Deactivate hides everything. Start initializes and activates
 * by itself only if nobody called Initialize first, and in endless mode it registers CAREER
 * pickups with the career manager.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;

public class CTriggerPickup : MonoBehaviour {

	public enum ePickupType
	{
		COIN,
		LARGECOIN,
		DRINK,
		LETTER_S,
		LETTER_K,
		LETTER_A,
		LETTER_T,
		LETTER_E,
		CRATE_COMMON,
		CRATE_RARE,
		CAREER,
		CRATE_EPIC,
		NONE // no pickup; last, so it indexes no special pickup slot
	}

	public ePickupType Type;
	public string IdleFx;
	public string PickingUpFx;
	public float PickingUpDuration = 1.0f;

	/// <summary>
	/// Set by Pickup and cleared by Activate, so each activation yields at most one successful
	/// pickup.
	/// </summary>
	private ObscuredBool pickingUp;
	private float removeTime;
	private GameObject idleObj;
	private GameObject pickingUpObj;
	/// <summary>
	/// Pending hide coroutine, kept so Pickup, Activate and Deactivate can cancel it.
	/// </summary>
	private IEnumerator hideRoutine;

	private bool initialized;
	private CGame game;

	public void Initialize()
	{
		initialized = true;
		hideRoutine = null;

		createIdleFx( IdleFx );
		// createIdleFx leaves the idle effect active; it stays hidden until Activate.
		idleObj.SetActive( false );

		createPickingUpFx( PickingUpFx );

		if( pickingUpObj != null )
			pickingUpObj.SetActive( false );

		game = CGame.Instance;
	}

	public void Activate()
	{
		// Cancelling stops a hide left over from an earlier pickup from hiding a freshly activated
		// one.
		if( hideRoutine != null )
			StopCoroutine( hideRoutine );
		
		idleObj.SetActive( true );

		if( pickingUpObj != null )
			pickingUpObj.SetActive( false );

		pickingUp = false;

		gameObject.SetActive( true );
	}

	public void Deactivate()
	{
		if( hideRoutine != null )
			StopCoroutine( hideRoutine );
		
		idleObj.SetActive( false );

		if( pickingUpObj != null )
			pickingUpObj.SetActive( false );

		gameObject.SetActive( false );
	}

	private void Start()
	{
		game = CGame.Instance;
		if( (int)game.GameState == (int)CGame.eGameState.GAME_BOOT )
			return;

		// If a caller already ran Initialize, Start leaves activation to that caller.
		if( initialized == false )
		{
			if( (int)game.GameMode == (int)CGame.eGameMode.MODE_ENDLESS )
			{
				if( Type == ePickupType.CAREER )
				{
					CGame.Instance.CareerManager.LevelStokens.Add( this );
				}
			}

			Initialize();
			Activate();
		}
	}

	private void createIdleFx( string effect )
	{
		idleObj = null;

		StringBuilder sb = new StringBuilder();

		sb.Append("Prefabs/Items/");
		sb.Append(effect);

		string path = sb.ToString();

		Object prefab = Resources.Load( path, typeof( GameObject ) );

		if( prefab == null )
		{
			Debug.Log ( "# # # CAN'T FIND: " + path + " !!!" );

			StringBuilder sb2 = new StringBuilder();

			sb2.Append("Models/Items/");
			sb2.Append(effect);

			string pathModel = sb2.ToString();

			// Second attempt under Models/Items before giving up with idleObj left null.
			prefab = Resources.Load( pathModel, typeof( GameObject ) );

			if( prefab == null )
			{
				Debug.Log ( "# # # CAN'T FIND: " + pathModel + " !!!" );
				return;	
			}
		}



		if( prefab != null )
			idleObj = Instantiate( prefab, gameObject.transform ) as GameObject;

		prefab = null;

		// A CContainer on the effect is loaded, and the transform is reset so it sits at the
		// pickup with identity rotation and unit scale.
		if( idleObj != null )
		{
			CContainer container = idleObj.GetComponent<CContainer>();
			if( container != null )
				container.Load( true );

			idleObj.SetActive( true );

			idleObj.transform.localPosition = Vector3.zero;
			idleObj.transform.localRotation = Quaternion.identity;
			idleObj.transform.localScale = Vector3.one;
		}
	}

	private void createPickingUpFx( string effect )
	{
		// An empty name means no picking-up effect, and pickingUpObj stays null.
		if( string.Equals( effect, string.Empty ) )
			return;

		StringBuilder sb = new StringBuilder();
		
		sb.Append("Prefabs/Items/");
		sb.Append(effect);

		string path = sb.ToString();
		
		Object prefab = Resources.Load( path, typeof( GameObject ) );

		if( prefab == null )
		{
			Debug.Log ( "# # # CAN'T FIND: " + path + " !!!" );
			return;
		}

		pickingUpObj = Instantiate( prefab, gameObject.transform ) as GameObject;

		prefab = null;

		if( pickingUpObj != null )
		{
			CContainer container = pickingUpObj.GetComponent<CContainer>();
			if( container != null )
				container.Load( true );

			pickingUpObj.SetActive( true );
			
			pickingUpObj.transform.localPosition = Vector3.zero;
			pickingUpObj.transform.localRotation = Quaternion.identity;
			pickingUpObj.transform.localScale = Vector3.one;
		}
	}

	public bool Pickup()
	{
		// Returns true only during GAME_PLAY and only once until the next Activate, so callers can
		// award on true.
		if( game.GameState == CGame.eGameState.GAME_PLAY && pickingUp == false )
		{
			pickingUp = true;
			idleObj.SetActive( false );

			if( pickingUpObj != null )
				pickingUpObj.SetActive( true );

			if( hideRoutine != null )
			{
				StopCoroutine( hideRoutine );
			}
			hideRoutine = hideAfterDelay( PickingUpDuration );
			StartCoroutine( hideRoutine );

			return true;
		}

		return false;
	}

	private IEnumerator hideAfterDelay( float delay )
	{
		yield return new WaitForSeconds( delay );
		
		if( pickingUpObj != null )
			pickingUpObj.SetActive( false );

		// The whole pickup goes inactive; only Activate shows it again.
		gameObject.SetActive( false );
	}
}
