/*
 * Shows a purchase progress panel with a 30-second timeout. Show starts the clock, Update checks
 * it every frame, and Failed or Hide stop it. On failure, the status image gives way to the reason
 * text and a close button. Initialize must run before Show or Hide.
 */
using UnityEngine;
using TMPro;

public class CMenuIapStatus : MonoBehaviour
{
    public GameObject   CloseButton;
    public GameObject   StatusImage;
    public TextMeshProUGUI  StatusText;
    private float       timeoutTime;
    private bool        checkTimeout;
    private CMenuManager menuManager;

    public void Initialize(CGame game)
    {
        menuManager = game.MenuManager;
        Hide();
    }

    // Activate the panel display by setting it active
    public void Show()
    {
        CloseButton.SetActive(false);
        StatusImage.SetActive(true);
        StatusText.text = "Processing...";
        checkTimeout = true;
        // The deadline uses game time: a Show at Time.time 100 times out once Time.time passes
        // 130.
        timeoutTime = Time.time + 30f;
        gameObject.SetActive(true);
        menuManager.CanvasIAP.SetActive(true);
    }

    // Deactivate the panel display
    public void Hide()
    {
        checkTimeout = false;
        gameObject.SetActive(false);
        menuManager.CanvasIAP.SetActive(false);
    }

    // called when the purchase has failed
    public void Failed(string reason)
    {
        checkTimeout = false;
        StatusImage.SetActive(false);
        StatusText.text = reason;
        CloseButton.SetActive(true);
    }

    private void Update()
    {
        if (checkTimeout && Time.time > timeoutTime)
        {
            Failed("Timed Out");
        }
    }
}
