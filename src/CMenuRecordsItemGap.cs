/*
 * Unity component holding two assignable text labels and an integer count hidden from the
 * Inspector.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CMenuRecordsItemGap : MonoBehaviour
{
	public TextMeshProUGUI GapText;

	public TextMeshProUGUI TimesText;

	[HideInInspector]
	public int Times = 0;
}
