using System;

/// <summary>
/// One thing unlocked or earned in a run, queued by the career and endless managers and shown by
/// CMenuEndUnlock. The managers sort their queues by the type's number and drop any type numbered
/// 30 or above, so every queued type stays below 30; UNLOCK_AD, which nothing queues, is last.
/// </summary>
[Serializable]
public class CUnlock
{
	public enum eUnlockType
	{
		UNLOCK_HIGHSCORE,
		UNLOCK_HIGHCOMBO,
		UNLOCK_HIGHDISTANCE,
		UNLOCK_ADCOINSMALL,
		UNLOCK_ADCOINMEDIUM,
		UNLOCK_ADCOINLARGE,
		UNLOCK_ADCOINXLARGE,
		UNLOCK_ADCOINXXLARGE,
		UNLOCK_ADCOINXXXLARGE,
		UNLOCK_ADDRINKSINGLE,
		UNLOCK_ADDRINKSMALL,
		UNLOCK_ADDRINKMEDIUM,
		UNLOCK_ADCRATECOMMON,
		UNLOCK_ADCRATERARE,
		UNLOCK_ADCRATEEPIC,
		UNLOCK_COIN,
		UNLOCK_DRINK,
		UNLOCK_FOUNDCOMMONCRATE,
		UNLOCK_FOUNDRARECRATE,
		UNLOCK_FOUNDEPICCRATE,
		UNLOCK_BEATDAILYCHALLENGE,
		UNLOCK_BEATCAREERGOALS,
		UNLOCK_BEATCAREERGOALTIER,
		UNLOCK_CAREERSPOT,
		UNLOCK_ENDLESSTIERREACHED,
		UNLOCK_ENDLESSLAYER,
		UNLOCK_ENDLESSPIECE,
		UNLOCK_BEATENDLESSGOALS,
		UNLOCK_EARNEDEPICCRATE,
		UNLOCK_GOTNEWGOALS,
		UNLOCK_AD
	}

	public eUnlockType UnlockType;
	public string Id;
	public string Text;
	public int Cost;
	public int TierIndex;
	public int TierNumber;
	public int LayerIndex;
}
