using UnityEngine;

/// <summary>
/// Keeps the current ambience profile (lighting, fog and post-processing per place). The layer
/// profiles come first, in CEndlessManager.eLayer order, so SetLayer uses the layer's number.
/// </summary>
public class CAmbienceManager : MonoBehaviour {

	public enum AmbienceProfiles
	{
		AMBIENCE_SPACE,
		AMBIENCE_CLOUDS,
		AMBIENCE_ROOFTOPS,
		AMBIENCE_STREETS,
		AMBIENCE_SUBWAYS,
		AMBIENCE_MINES,
		AMBIENCE_SKATESHOP
	}

	[HideInInspector]
	public AmbienceProfiles CurrentProfile;
	[HideInInspector]
	public bool PostProcessingOn;

	private CGame game;

	public void Initialize( CGame _game )
	{
		game = _game;
		CurrentProfile = AmbienceProfiles.AMBIENCE_SKATESHOP;
	}

	public void SetLayer( CEndlessManager.eLayer layer )
	{
		SetProfile( (int)layer );
	}

	public void SetProfile( int profile )
	{
		CurrentProfile = (AmbienceProfiles)profile;
	}

	public void TogglePostProcessing( bool on )
	{
		PostProcessingOn = on;
	}
}
