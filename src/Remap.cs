/// <summary>
/// Maps a value linearly from one range onto another, without clamping.
/// </summary>
public static class Remap
{
	public static float Scale( float value, float inMin, float inMax, float outMin, float outMax )
	{
		return outMin + ( value - inMin ) * ( outMax - outMin ) / ( inMax - inMin );
	}
}
