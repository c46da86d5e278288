using UnityEngine;

/// <summary>
/// Visual of a bird pedestrian: idle and flap clips on a legacy Animation, a feather burst and a
/// sound when it is scared off. CPedestrian drives it through BirdAnimator.
/// </summary>
public class CBirdModel : MonoBehaviour {

	[System.Serializable]
	public class CBirdAnimator
	{
		public Animation LegacyAnimation;
		public string FlapAnimName = "flap";
		public string IdleAnimName = "idle";
		public ParticleSystem FeatherParticles;
		public CSoundManager.eSoundTrigger BirdSound = CSoundManager.eSoundTrigger.PIGEON;
	}

	public CBirdAnimator BirdAnimator;

	public void Initialize()
	{
		// The legacy Animation sits on the imported model below this object.
		if( BirdAnimator.LegacyAnimation == null )
			BirdAnimator.LegacyAnimation = gameObject.GetComponentInChildren<Animation>();
	}
}
