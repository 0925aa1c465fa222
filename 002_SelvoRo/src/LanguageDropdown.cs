/*
 * Switches the app between English and Russian through the localization service, then reloads
 * exhibit data in the new language behind a loading screen. The main button opens and closes the
 * list of language buttons; picking one sets the current localization and closes the list. The
 * service's LocalizationChanged event drives UpdateLanguage, which highlights the matching button
 * and label, and Awake calls it once so the controls match the language in effect at start.
 */
using System.Linq;
using SelvoRo.Exhibits;
using SelvoRo.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class LanguageDropdown : MonoBehaviour
{
	[SerializeField] TMP_Text label;
	
	[SerializeField] Button mainButton;
	[SerializeField] Button engButton;
	[SerializeField] Button rusButton;
	
	[SerializeField] GameObject content;
	[SerializeField] GameObject loadingScreen;

	[SerializeField] Color selectedColor;
	[SerializeField] Color notSelectedColor;
	
	
	[Inject] LocalizationService localizationService;
	[Inject] ExhibitsService exhibitsService;

	void Awake()
	{
		mainButton.onClick.AddListener(OnMainButtonClicked);
		engButton.onClick.AddListener((() =>
		{
			// First throws if no available language has the code "en"; the Russian button below
			// behaves the same way for "ru".
			localizationService.CurrentLocalization = localizationService.AvailableLanguages.First((l => l.Code == "en"));
			content.SetActive(false);
		}));
		rusButton.onClick.AddListener((() =>
		{
			localizationService.CurrentLocalization = localizationService.AvailableLanguages.First((l => l.Code == "ru"));
			content.SetActive(false);
		}));
		localizationService.LocalizationChanged.AddListener(UpdateLanguage);
		UpdateLanguage(localizationService.CurrentLocalization);
	}

	async void UpdateLanguage(LocalizationItem newLocalization)
	{
		// A code other than "ru" or "en" leaves the buttons and label unchanged, but the data is
		// still reloaded.
		switch (newLocalization.Code)
		{
			case "ru":
				SetRusSelected();
				break;
			case "en":
				SetEngSelected();
				break;
		}
		loadingScreen.SetActive(true);
		// The three reloads run one after another, and the loading screen stays up until the last
		// one finishes.
		await exhibitsService.UpdateExhibitsShortInfo();
		await exhibitsService.UpdateExhibitsFullInfo();
		await exhibitsService.GetExhibitGroups(true);
		loadingScreen.SetActive(false);
	}
	
	void OnMainButtonClicked()
	{
		content.SetActive(!content.activeSelf);
	}

	void SetRusSelected()
	{
		SetButtonSelected(rusButton, true);
		SetButtonSelected(engButton, false);
		
		label.text = "RUS";
	}

	void SetEngSelected()
	{
		SetButtonSelected(rusButton, false);
		SetButtonSelected(engButton, true);
		
		label.text = "ENG";
	}

	void SetButtonSelected(Button button, bool value)
	{
		button.GetComponent<Image>().color = value ? selectedColor : notSelectedColor;
		// Expects a child named "Outline" under each button; it is visible only on the selected
		// one.
		button.transform.Find("Outline").gameObject.SetActive(value);
	}
}
