/*
 * Pairs a TextMeshPro label with its lookup text and base font size.
 */
using TMPro;

public class CLocText
{
    public string String;

    public float Size;

    public TextMeshProUGUI Element;
}
