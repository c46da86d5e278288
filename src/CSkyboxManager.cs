using UnityEngine;

/// <summary>
/// Keeps the current skybox. Skybox triggers ask for a texture, at once or blended; the look
/// itself is left to the renderer.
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

	[HideInInspector]
	public SkyboxTexture CurrentSkybox;
	[HideInInspector]
	public bool BlendingIn;

	private CGame game;

	public void Initialize( CGame _game )
	{
		game = _game;
	}

	public void PostInitialize()
	{
		SetSkybox( StartSkybox, true );
	}

	public void SetSkybox( SkyboxTexture skybox, bool immediate )
	{
		CurrentSkybox = skybox;
		BlendingIn = !immediate;
	}
}
