using UnityEngine;
using TMPro;

/// <summary>
/// Boot screen: the init step text and build version, and one popup for either the device
/// requirements notice or the cloud save prompt that CSaveManager drives. The popup's two buttons
/// are wired to CSaveManager.CloudPromptResponseUseSaved and CloudPromptResponseCreateNew.
/// </summary>
public class CMenuSplash : MonoBehaviour
{
    public TextMeshProUGUI  SplashText;
    public TextMeshProUGUI  BuildVersionText;
    public GameObject       PopupPanel;

    [SerializeField] TextMeshProUGUI popupText;
    [SerializeField] GameObject popupButtons;
    [SerializeField] string requirementsText = "This device does not meet the minimum requirements.";
    [SerializeField] string cloudPromptText = "Load your cloud save, or start a new game?";

    public void ShowRequirmentsPopup()
    {
        popupText.text = requirementsText;
        popupButtons.SetActive(false);
        PopupPanel.SetActive(true);
    }

    public void ShowCloudLoadPopup()
    {
        popupText.text = cloudPromptText;
        popupButtons.SetActive(true);
        PopupPanel.SetActive(true);
    }

    // The buttons come back when the cloud load stops, so the player can try again or start new.
    public void UpdateCloudLoadPopup(string text, bool showButtons)
    {
        popupText.text = text;
        popupButtons.SetActive(showButtons);
    }

    public void HideCloudLoadPopup()
    {
        PopupPanel.SetActive(false);
    }
}
