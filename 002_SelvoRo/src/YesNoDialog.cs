using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A question with a yes and a no button; no hides the dialog.
/// </summary>
public class YesNoDialog : MonoBehaviour
{
	[SerializeField] private TMP_Text questionText, yesText, noText;
	[SerializeField] private Button yesButton, noButton;

	public void Show(string question, string yes, string no, UnityAction onYes, UnityAction onNo)
	{
		questionText.text = question;
		yesText.text = yes;
		noText.text = no;
		yesButton.onClick.RemoveAllListeners();
		yesButton.onClick.AddListener(onYes);
		noButton.onClick.RemoveAllListeners();
		noButton.onClick.AddListener(() =>
		{
			onNo?.Invoke();
			gameObject.SetActive(false);
		});
		gameObject.SetActive(true);
	}
}
