/*
 * Builds the game's color-profile table from the UI hierarchy under Profiles, then hides this menu
 * object. Each child of Profiles is one profile. Its first text child gives the profile name. Each
 * image under its later children adds a color, keyed by that image's first-child text. Names and
 * keys are lowercased.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CMenuColorProfiles : MonoBehaviour
{
  public Transform Profiles;

  public CMenuColorProfiles()
  {
  }

  public void Initialize(CGame game)
  {
    // The table is replaced rather than cleared, so a second Initialize rebuilds it from scratch.
    game.ColorProfiles = new Dictionary<string, Dictionary<string, Color>>();

    for (int profileCount = 0; profileCount < Profiles.childCount; ++profileCount)
    {
      string activeProfileName = string.Empty;
      Dictionary<string, Color> profileColorStrength = null;
      Transform profile = Profiles.GetChild(profileCount);

      for (int profileChild = 0; profileChild < profile.childCount; ++profileChild)
      {
        Transform profileChildTransform = profile.GetChild(profileChild);
        TMPro.TextMeshProUGUI profileChildTMP = profileChildTransform.GetComponent<TMPro.TextMeshProUGUI>();

        // Children before the first text child are skipped; once a name is set, every later child
        // adds its shades to the entry under that same name.
        if (activeProfileName == string.Empty && profileChildTMP != null)
        {
          // Set profile name
          activeProfileName = profileChildTMP.text.ToLower();
        }
        else if (activeProfileName != string.Empty)
        {
          // Set profile colors
          if (profileColorStrength == null)
          {
            // The entry is created lazily, so a profile that has a name but no later children gets
            // no entry. Add throws if two profiles lowercase to the same name.
            profileColorStrength = new Dictionary<string, Color>();
            game.ColorProfiles.Add(activeProfileName, profileColorStrength);
          }
          
          for (int colorStrength = 0; colorStrength < profileChildTransform.childCount; ++colorStrength)
          {
            Image colorImage = profileChildTransform.GetChild(colorStrength).GetComponent<Image>();

            if (colorImage != null)
            {
              // Each Image found here must have at least one child, because GetChild(0) throws
              // otherwise.
              TMPro.TextMeshProUGUI colorStrengthTMP = colorImage.transform.GetChild(0).GetComponent<TMPro.TextMeshProUGUI>();

              if (colorStrengthTMP != null)
              {
                string strengthName = colorStrengthTMP.text.ToLower();
                // A repeated shade name within one profile makes Add throw.
                profileColorStrength.Add(strengthName, colorImage.color);
              }
            }
          }
        }
      }
    }

    this.gameObject.SetActive(false);
  }
}
