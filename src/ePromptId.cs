/// <summary>
/// Identifies the prompt a CTriggerPrompt stands for; nothing in the code reads a value yet.
/// </summary>
public enum ePromptId
{
	NONE
}
