/*
 * Holds a prompt id plus horizontal and vertical directions, each 1, -1 or 0 to ignore.
 */
using UnityEngine;

public class CTriggerPrompt : MonoBehaviour {

	public enum eDir
	{
		RIGHT = 1,
		LEFT = -1,
		IGNORE = 0
	};

	public enum eVerticalDir
	{
		UP = 1,
		DOWN = -1,
		IGNORE = 0
	};

	public eDir Direction;
	public eVerticalDir VerticalDirection;
	public ePromptId PromptId;
}
