using UnityEngine;

/// <summary>
/// Takes the skybox that skybox triggers ask for, at once or blended. The look is left to the
/// renderer, so nothing here keeps it.
/// </summary>
public class CSkyboxManager : MonoBehaviour {

	public enum SkyboxTexture
	{
		SPACE,
		CLOUDS,
		ROOFTOPS,
		STREETS,
		SUBWAYS,
		MINES
	}

	public SkyboxTexture StartSkybox = SkyboxTexture.STREETS;

	public void Initialize( CGame _game )
	{
	}

	public void PostInitialize()
	{
		SetSkybox( StartSkybox, true );
	}

	public void SetSkybox( SkyboxTexture skybox, bool immediate )
	{
	}
}
