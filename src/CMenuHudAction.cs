/*
 * Floats an action popup (spin, gap smash or landed score) upward from its resting position while
 * fading its text, then hides it. Start caches the transform, resting position and hud, and then
 * clears. Play records the start and end times. Update moves and fades the popup each frame until
 * it passes the ceiling, and Clear then resets colours, visibility and position.
 */
using UnityEngine;
using TMPro;

public class CMenuHudAction : MonoBehaviour
{
    public TextMeshProUGUI SpinText;
    public TextMeshProUGUI GapSmashText;
    public TextMeshProUGUI LandedScoreText;
    public TextMeshProUGUI LandedGradeText;
    public GameObject Spin;
    public GameObject GapSmash;
    public GameObject Landed;

    private Vector3 originalPosition;
    private RectTransform rectXForm;
    /// <summary>
    /// Height at which the animation ends. Play replaces it with the resting y plus the hud's move
    /// height.
    /// </summary>
    private float ceiling = 999999;
    private bool awoken = false;
    private bool playing = false;
    private float startTime, endTime;

    private CMenuHud hud;
    private CGame game;

    void Start()
    {
        rectXForm = gameObject.GetComponent<RectTransform>();
        originalPosition = rectXForm.localPosition;

        game = CGame.Instance;
        hud = game.MenuManager.menuHud;

        awoken = true;

        Clear();
    }

    public void Clear()
    {
        // Clear can be called before Start has cached rectXForm and originalPosition, so it does
        // nothing until then.
        if (!awoken)
            return;

        SpinText.color = Color.white;
        Spin.SetActive(false);

        GapSmashText.color = Color.white;
        GapSmash.SetActive(false);

        LandedScoreText.color = Color.white;
        LandedGradeText.color = Color.white;
        Landed.SetActive(false);

        playing = false;

        rectXForm.localPosition = originalPosition;
    }

    public void Play()
    {
        if (game.ScreenShotMode)
            return;

        playing = true;

        ceiling = originalPosition.y + hud.HudActionMoveHeight;

        startTime = Time.time;
        endTime = startTime + hud.HudActionMoveTime;
    }

    void Update()
    {
        if (playing)
        {
            float yValue = interpolate(Time.time, startTime, endTime, originalPosition.y, ceiling);
            // Time keeps running past endTime, so y overshoots the ceiling on the first frame
            // after the move time and the popup is cleared.
            if (yValue > ceiling)
            {
                Clear();
            }
            else
            {
                rectXForm.localPosition = new Vector3(rectXForm.localPosition.x, yValue, rectXForm.localPosition.z);

                TextMeshProUGUI textToFade = null;
                TextMeshProUGUI secondaryTextToFade = null;

                // Only the first active popup in the order spin, gap smash, landed is faded.
                // Landed also fades its grade text.
                if (Spin.activeSelf)
                {
                    textToFade = SpinText;
                }
                else if (GapSmash.activeSelf)
                {
                    textToFade = GapSmashText;
                }
                else if (Landed.activeSelf)
                {
                    textToFade = LandedScoreText;
                    secondaryTextToFade = LandedGradeText;
                }

                if (textToFade != null)
                {
                    // Alpha follows height. With resting y 0 and ceiling 100, y 50 gives alpha
                    // 0.5.
                    float alphaValue = interpolate(yValue, originalPosition.y, ceiling, 1, 0);
                    textToFade.color = new Color(1, 1, 1, alphaValue);

                    if (secondaryTextToFade != null)
                    {
                        secondaryTextToFade.color = new Color(1, 1, 1, alphaValue);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Linear map of x from x1..x2 onto y1..y2. Values outside the range extrapolate and are not
    /// clamped.
    /// </summary>
    float interpolate(float x, float x1, float x2, float y1, float y2)
    {
        return (x - x1) * (y2 - y1) / (x2 - x1) + y1;
    }
}
