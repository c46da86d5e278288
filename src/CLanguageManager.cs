/*
 * Switches registered TextMeshPro labels between languages, using rows of an XML resource keyed by
 * their English text. Screens register labels through AddLocTexts, which records each label's
 * current text and size. ChangeLanguage saves the chosen language, parses the resource and
 * rewrites every registered label that has a matching row, while LocalizeDynamicString does the
 * same for one label. setElementString reads the attribute for CurrentLanguage and, for Russian
 * and Chinese, picks a matching font and size. PostInitialize reads the saved language again and
 * ticks its settings toggle.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using TMPro;
using UnityEngine;

public class CLanguageManager : MonoBehaviour
{
    public enum eLocLanguages
    {
        LANG_ENGLISH,
        LANG_FRENCH,
        LANG_ITALIAN,
        LANG_GERMAN,
        LANG_SPANISH,
        LANG_PORTUGUESE,
        LANG_RUSSIAN,
        LANG_CHINESE,
        /// <summary>
        /// A count entry, not a language; setElementString has no case for it and leaves the label
        /// unchanged.
        /// </summary>
        NUM_LANGUAGES
    }

    public TMP_FontAsset latinFont;

    public TMP_FontAsset cyrillicFont;

    /// <summary>
    /// Added to a label's recorded size, not multiplied: a size of 30 with a tweak of -4 gives 26.
    /// </summary>
    public float cyrillicSizeTweak;

    public TMP_FontAsset chineseFont;

    public float chineseSizeTweak;

    public TMP_FontAsset fixedWidthNumberFont;

    public float fixedWidthNumberSizeTweak;

    /// <summary>
    /// Its enum value also serves as the saved int and as the index into the settings toggles.
    /// </summary>
    [HideInInspector]
    public eLocLanguages CurrentLanguage;

    /// <summary>
    /// ChangeLanguage reaches only labels added here.
    /// </summary>
    [HideInInspector]
    public List<CLocText> LocTexts;

    /// <summary>
    /// In the eLocLanguages order, so CurrentLanguage indexes it.
    /// </summary>
    public string[] LanguageNames = new string[8] { "english", "french", "italian", "german", "spanish", "portuguese", "russian", "chinese" };

    private CGame game;

    public void Initialize(CGame _game)
    {
        game = _game;
        LocTexts = new List<CLocText>();
        // The news, read at the next step, picks its message in the saved language.
        CurrentLanguage = (eLocLanguages)game.SaveManager.Save.Language;
    }

    public void PostInitialize()
    {
        CurrentLanguage = (eLocLanguages)game.SaveManager.Save.Language;
        // The toggles are indexed by the enum value, so the list must follow the eLocLanguages
        // order.
        game.MenuManager.menuFrontEnd.menuSettings.LanguageToggles[(int)CurrentLanguage].isOn = true;
    }

    public void DebugOutput()
    {
    }

    public void AddLocTexts(TextMeshProUGUI[] texts)
    {
        // Each label's current text becomes its lookup key and its current size becomes the base
        // for later tweaks; registering a label twice adds it twice.
        for (int i = 0; i < texts.Length; i++)
        {
            TextMeshProUGUI text = texts[i];
            CLocText cLocText = new CLocText();
            cLocText.String = text.text;
            cLocText.Size = text.fontSize;
            cLocText.Element = text;
            LocTexts.Add(cLocText);
        }
    }

    public void LocalizeDynamicString(string english, CLocText locText)
    {
        bool found = false;
        // Loads and parses the whole resource on every call, stopping at the first row whose
        // english attribute matches exactly.
        TextAsset localization = (TextAsset)Resources.Load("Localization/Localization", typeof(TextAsset));
        MemoryStream input = new MemoryStream(localization.bytes);
        using (XmlReader source = XmlReader.Create(input))
        {
            XDocument xDocument = XDocument.Load(source);
            foreach (XElement item in xDocument.Element("strings").Elements())
            {
                if (item.Attribute("english").Value == english)
                {
                    found = true;
                    setElementString(item, locText);
                    break;
                }
            }
        }
        localization = null;
        input.Dispose();
        if (!found)
        {
            locText.Element.font = latinFont;
            locText.Element.fontSize = locText.Size;
            locText.Element.text = english;
        }
    }

    public void ChangeLanguage(eLocLanguages language)
    {
        CurrentLanguage = language;
        // The save is updated first; labels with no matching row keep the text and font they
        // already show.
        game.SaveManager.Save.Language = (int)CurrentLanguage;
        TextAsset localization = (TextAsset)Resources.Load("Localization/Localization", typeof(TextAsset));
        MemoryStream memoryStream = new MemoryStream(localization.bytes);
        using (XmlReader source = XmlReader.Create(memoryStream))
        {
            XDocument xDocument = XDocument.Load(source);
            for (int i = 0; i < LocTexts.Count; i++)
            {
                CLocText locText = LocTexts[i];
                // Rows are scanned from the top for each label, so the first of any duplicate
                // English keys wins.
                foreach (XElement item in xDocument.Element("strings").Elements())
                {
                    if (locText.String == item.Attribute("english").Value)
                    {
                        setElementString(item, locText);
                        break;
                    }
                }
            }
        }
        localization = null;
        memoryStream.Dispose();
    }

    private void setElementString(XElement translation, CLocText locText)
    {
        switch (CurrentLanguage)
        {
            // Each Latin-script case also resets font and size, so a label switched back from
            // Russian or Chinese loses the size tweak.
            case eLocLanguages.LANG_ENGLISH:
                locText.Element.font = latinFont;
                locText.Element.fontSize = locText.Size;
                locText.Element.text = translation.Attribute("english").Value;
                break;
            case eLocLanguages.LANG_FRENCH:
                locText.Element.font = latinFont;
                locText.Element.fontSize = locText.Size;
                locText.Element.text = translation.Attribute("french").Value;
                break;
            case eLocLanguages.LANG_ITALIAN:
                locText.Element.font = latinFont;
                locText.Element.fontSize = locText.Size;
                locText.Element.text = translation.Attribute("italian").Value;
                break;
            case eLocLanguages.LANG_GERMAN:
                locText.Element.font = latinFont;
                locText.Element.fontSize = locText.Size;
                locText.Element.text = translation.Attribute("german").Value;
                break;
            case eLocLanguages.LANG_SPANISH:
                locText.Element.font = latinFont;
                locText.Element.fontSize = locText.Size;
                locText.Element.text = translation.Attribute("spanish").Value;
                break;
            case eLocLanguages.LANG_PORTUGUESE:
                locText.Element.font = latinFont;
                locText.Element.fontSize = locText.Size;
                locText.Element.text = translation.Attribute("portuguese").Value;
                break;
            case eLocLanguages.LANG_RUSSIAN:
                // Russian and Chinese switch fonts only when the row's translation differs from
                // its English; an untranslated row keeps the Latin font at the base size.
                if (translation.Attribute("russian").Value != translation.Attribute("english").Value)
                {
                    locText.Element.font = cyrillicFont;
                    locText.Element.fontSize = locText.Size + cyrillicSizeTweak;
                }
                else
                {
                    locText.Element.font = latinFont;
                    locText.Element.fontSize = locText.Size;
                }
                locText.Element.text = translation.Attribute("russian").Value;
                break;
            case eLocLanguages.LANG_CHINESE:
                if (translation.Attribute("chinese").Value != translation.Attribute("english").Value)
                {
                    locText.Element.font = chineseFont;
                    locText.Element.fontSize = locText.Size + chineseSizeTweak;
                }
                else
                {
                    locText.Element.font = latinFont;
                    locText.Element.fontSize = locText.Size;
                }
                locText.Element.text = translation.Attribute("chinese").Value;
                break;
        }
    }
}
