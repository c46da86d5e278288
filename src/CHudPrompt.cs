/*
 * Holds one HUD prompt: its text, image rotation and duration.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class CHudPrompt
{
	public string Text;
	public int ImageRotation;
	public float Duration;
}
