/*
 * Links grind triggers through siblings so that entering or leaving an overlapping set counts only
 * once. CheckEnterGroup returns true only when no sibling holds the skater and the skater is not
 * already grinding, and in that case it plays the surface's grind sound. CheckExitGroup returns
 * true only when this trigger held the skater and no sibling still does.
 */
using UnityEngine;

public class CTriggerGrind : MonoBehaviour
{
	public enum eGrindSurface
	{
		CONCRETE,
		METAL,
		ELECTRICWIRE
		, RUBBERWIRE
	};

	public float zOffset = 0f;
	public eGrindSurface grindSurface = eGrindSurface.CONCRETE;
	public CTriggerGrind[] siblings;
	[HideInInspector]
	public bool ContainsSkater;

	public bool CheckEnterGroup()
	{
		// Check if any sibling grind trigger alredy contains the skater
		bool ok = true;
		// With an empty siblings array, every entry counts as a group entry.
		for (int i = 0; i < siblings.Length; i++)
		{
			if ( siblings[i].ContainsSkater == true )
			{
				ok = false;
				break;
			}
		}

		// Check if alredy grinding
		if (ok == true)
		{
			// If the skater is already grinding, false is returned before ContainsSkater is set,
			// so a later exit from this trigger also returns false. When a sibling holds the
			// skater, ContainsSkater is still set but no sound plays.
			if ( CGame.Instance.skater.IsGrinding() == true)
				return false;
		}

		// We are good to continue
		ContainsSkater = true;

		// Play SFX, only for initial trigger
		if (ok == true)
		{
			if ( grindSurface == CTriggerGrind.eGrindSurface.CONCRETE )
				CGame.Instance.SoundManager.SoundEvent(CSoundManager.eSoundEvent.GRIND_CONCRETE);
			else if ( grindSurface == CTriggerGrind.eGrindSurface.METAL )
				CGame.Instance.SoundManager.SoundEvent(CSoundManager.eSoundEvent.GRIND_METAL);
			else if ( grindSurface == CTriggerGrind.eGrindSurface.ELECTRICWIRE )
				CGame.Instance.SoundManager.SoundEvent(CSoundManager.eSoundEvent.GRIND_ELECTRICWIRE);
			else if ( grindSurface == CTriggerGrind.eGrindSurface.RUBBERWIRE )
				CGame.Instance.SoundManager.SoundEvent(CSoundManager.eSoundEvent.GRIND_RUBBERWIRE);
		}

		return ok;
	}

	public bool CheckExitGroup()
	{
		if (ContainsSkater  == false )
			return false;

		bool ok = true;
		for (int i = 0; i < siblings.Length; i++)
		{
			if ( siblings[i].ContainsSkater == true )
			{
				ok = false;
			}
		}

		ContainsSkater = false;
		return ok;
	}
}
