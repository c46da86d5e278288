using UnityEngine;

/// <summary>
/// Takes the ambience profile asked for (lighting, fog and post-processing per place). The layer
/// profiles come first, in CEndlessManager.eLayer order, so SetLayer uses the layer's number. The
/// look is left to the renderer, so nothing here keeps it.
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

	public void Initialize( CGame _game )
	{
	}

	public void SetLayer( CEndlessManager.eLayer layer )
	{
		SetProfile( (int)layer );
	}

	public void SetProfile( int profile )
	{
	}

	public void TogglePostProcessing( bool on )
	{
	}
}
