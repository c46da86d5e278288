/*
 * Animates one crate or pack model in the crate menu, along with its particle effects and sounds.
 * Initialize picks the variant: with Top set it is a crate with a lid, otherwise with Main set it
 * is a two-door container with Left and Right. It then loads the parts and readies their tweens.
 * SetState poses or resets the parts, stops or starts the matching particle system, and plays
 * sounds by crateType for ENTERING and OPENING. OPEN and TAKE only switch effects.
 */
using UnityEngine;

public class CMenuCrateObject : MonoBehaviour
{
  public enum eState
  {
    OFF,
    ENTERING,
    IDLE,
    OPENING,
    OPEN,
    TAKE
  }

  private CMenuCrateObject.eState state;
  private UITween uiTween;

  [Header("Crate")]
  public CContainer Top;
  private Transform top;
  private UITween topUiTween;
  public CContainer Bottom;

  [Header("Container")]
  public CContainer Main;
  public CContainer Left;
  private Transform left;
  private UITween leftUiTween;
  public CContainer Right;
  private Transform right;
  private UITween rightUiTween;

  public ParticleSystem fxEntering;
  public ParticleSystem fxIdle;
  public ParticleSystem fxOpening;
  public ParticleSystem fxOpen;
  public ParticleSystem fxTake;

  /// <summary>
  /// Chooses which transforms SetState rotates. SetState relies on Top or Main being assigned,
  /// because both branches use transforms cached only by Initialize.
  /// </summary>
  private bool isCrate;

  private CRewardManager.eCrateType crateType;
  private CGame game;

  public void Initialize(CGame _game, CRewardManager.eCrateType _crateType, ParticleSystem _fxEntering, ParticleSystem _fxIdle, ParticleSystem _fxOpening, ParticleSystem _fxOpen, ParticleSystem _fxTake)
  {
    this.uiTween = this.gameObject.GetComponent<UITween>();
    this.uiTween.Init();
    this.game = _game;
    this.crateType = _crateType;
    // The effects passed in replace whatever was assigned in the inspector.
    this.fxEntering = _fxEntering;
    this.fxIdle = _fxIdle;
    this.fxOpening = _fxOpening;
    this.fxOpen = _fxOpen;
    this.fxTake = _fxTake;

    if (this.Top != null)
    {
      this.isCrate = true;

      this.Top.Load(true, null);
      this.top = this.Top.gameObject.transform;
      this.topUiTween = this.Top.gameObject.GetComponent<UITween>();
      this.topUiTween.Init();

      this.Bottom.Load(true, null);
    }
    else if (this.Main != null)
    {
      this.isCrate = false;

      this.Left.Load(true, null);
      this.left = this.Left.gameObject.transform;
      this.leftUiTween = this.Left.gameObject.GetComponent<UITween>();
      this.leftUiTween.Init();

      this.Right.Load(true, null);
      this.right = this.Right.gameObject.transform;
      this.rightUiTween = this.Right.gameObject.GetComponent<UITween>();
      this.rightUiTween.Init();

      this.Main.Load(true, null);
    }

    // Each object starts hidden until CMenuCrateMain sends ENTERING.
    this.SetState(CMenuCrateObject.eState.OFF);
  }

  public void SetState(CMenuCrateObject.eState _state)
  {
    this.state = _state;
    switch (this.state)
    {
      case CMenuCrateObject.eState.OFF:
        if (this.isCrate)
        {
          // The rest pose is an identity rotation for the lid or for both doors.
          this.top.rotation = Quaternion.identity;
        }
        else
        {
          this.left.rotation = Quaternion.identity;
          this.right.rotation = Quaternion.identity;
        }

        // All five effects are stopped and deactivated, so none carry over into the next entry.
        this.fxEntering.Stop();
        this.fxIdle.Stop();
        this.fxOpening.Stop();
        this.fxOpen.Stop();
        this.fxTake.Stop();

        this.fxEntering.gameObject.SetActive(false);
        this.fxIdle.gameObject.SetActive(false);
        this.fxOpening.gameObject.SetActive(false);
        this.fxOpen.gameObject.SetActive(false);
        this.fxTake.gameObject.SetActive(false);

        // Resets the object to its parent's origin at unit scale before hiding it.
        this.gameObject.transform.localPosition = Vector3.zero;
        this.gameObject.transform.localScale = Vector3.one;
        this.gameObject.SetActive(false);
        break;
      case CMenuCrateObject.eState.ENTERING:
        if (this.isCrate)
        {
          this.top.rotation = Quaternion.identity;
        }
        else
        {
          this.left.rotation = Quaternion.identity;
          this.right.rotation = Quaternion.identity;
        }

        this.fxEntering.gameObject.SetActive(true);
        this.fxEntering.Play();

        this.gameObject.transform.localPosition = Vector3.zero;
        this.gameObject.transform.localScale = Vector3.one;
        this.gameObject.SetActive(true);
        // The entry tween starts only after the object has been activated.
        this.uiTween.Play(UITween.ePlayTrigger.isCalled);
        // Crates use their own drop sound and packs use the shipment drop sound. The idle sound
        // follows the tier in both cases.
        switch (this.crateType)
        {
          case CRewardManager.eCrateType.CRATE_EPIC:
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATE_EPICDROP);
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATE_EPICIDLE);
            break;
          case CRewardManager.eCrateType.CRATE_RARE:
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATE_RAREDROP);
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATE_RAREIDLE);
            break;

          case CRewardManager.eCrateType.CRATE_COMMON:
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATE_COMMONDROP);
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATE_COMMONIDLE);
            break;

          case CRewardManager.eCrateType.CRATEPACK_EPIC:
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.SHIPMENT_EPICDROP);
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATE_EPICIDLE);
            break;
          case CRewardManager.eCrateType.CRATEPACK_RARE:
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.SHIPMENT_RAREDROP);
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATE_RAREIDLE);
            break;

          case CRewardManager.eCrateType.CRATEPACK_COMMON:
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.SHIPMENT_COMMONDROP);
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATE_COMMONIDLE);
            break;
        }
        break;
      case CMenuCrateObject.eState.IDLE:
        if (this.isCrate)
        {
          this.top.rotation = Quaternion.identity;
        }

        else
        {
          this.left.rotation = Quaternion.identity;
          this.right.rotation = Quaternion.identity;
        }

        this.fxIdle.gameObject.SetActive(true);
        this.fxIdle.Play();

        this.gameObject.transform.localPosition = Vector3.zero;
        this.gameObject.transform.localScale = Vector3.one;
        this.gameObject.SetActive(true);
        break;
      case CMenuCrateObject.eState.OPENING:
        if (this.isCrate)
        {
          // The open pose is set directly in world rotation: the lid turns 120 degrees about X,
          // and the doors turn 150 degrees about Y in opposite directions. The part tweens then
          // start.
          this.top.rotation = Quaternion.Euler(120.0f, 0.0f, 0.0f);
        }

        else
        {
          this.left.rotation = Quaternion.Euler(0.0f, 150.0f, 0.0f);
          this.right.rotation = Quaternion.Euler(0.0f, -150.0f, 0.0f);
        }

        // Only the idle effect stops here; the entering effect is left as it was.
        this.fxIdle.Stop();
        this.fxIdle.gameObject.SetActive(false);

        this.fxOpening.gameObject.SetActive(true);
        this.fxOpening.Play();

        this.gameObject.transform.localPosition = Vector3.zero;
        this.gameObject.transform.localScale = Vector3.one;
        this.gameObject.SetActive(true);

        if (this.isCrate)
        {
          this.topUiTween.Play(UITween.ePlayTrigger.isCalled);
        }
        else
        {
          this.leftUiTween.Play(UITween.ePlayTrigger.isCalled);
          this.rightUiTween.Play(UITween.ePlayTrigger.isCalled);
        }

        // The three pack tiers share one opening sound, while crates get a sound per tier.
        switch (this.crateType)
        {
          case CRewardManager.eCrateType.CRATE_EPIC:
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATE_EPICOPEN);
            break;
          case CRewardManager.eCrateType.CRATE_RARE:
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATE_RAREOPEN);
            break;

          case CRewardManager.eCrateType.CRATE_COMMON:
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.CRATE_COMMONOPEN);
            break;

          case CRewardManager.eCrateType.CRATEPACK_EPIC:
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.SHIPMENT_OPEN);
            break;
          case CRewardManager.eCrateType.CRATEPACK_RARE:
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.SHIPMENT_OPEN);
            break;

          case CRewardManager.eCrateType.CRATEPACK_COMMON:
            this.game.SoundManager.PlayMenuSound(CSoundManager.eMenuSound.SHIPMENT_OPEN);
            break;
        }
        break;
      case CMenuCrateObject.eState.OPEN:
        // Pose and earlier effects are untouched. Only OFF clears everything.
        this.fxOpen.gameObject.SetActive(true);
        this.fxOpen.Play();
        break;
      case CMenuCrateObject.eState.TAKE:
        // The open effect is swapped for the take effect. The object stays visible until OFF.
        this.fxOpen.Stop();
        this.fxOpen.gameObject.SetActive(false);
        this.fxTake.gameObject.SetActive(true);
        this.fxTake.Play();
        break;
    }
  }
}
