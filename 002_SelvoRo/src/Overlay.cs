using System.Threading.Tasks;
using SelvoRo.UI;
using TMPro;
using UnityEngine;
using Zenject;

/// <summary>
/// Fades between screens with the Fader built at start-up, and shows a line of progress text over
/// the screens.
/// </summary>
public static class Overlay
{
	private static Fader fader;
	private static TMP_Text infoText;

	public static Task FadeIn() => fader ? fader.FadeIn() : Task.CompletedTask;

	public static Task FadeOut() => fader ? fader.FadeOut() : Task.CompletedTask;

	public static void SetInfoText(string text)
	{
		if (infoText == null)
		{
			var panel = new GameObject("InfoPanel");
			if (fader) panel.transform.SetParent(fader.transform, false);
			infoText = panel.AddComponent<TextMeshProUGUI>();
		}

		infoText.text = text;
		infoText.gameObject.SetActive(true);
	}

	public static void HideInfoPanel()
	{
		if (infoText != null) infoText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Bound by MainInstaller: builds the Fader from its prefab binding when the scene starts.
	/// </summary>
	public class Starter : IInitializable
	{
		private readonly IFactory<Fader> faderFactory;

		public Starter(IFactory<Fader> faderFactory)
		{
			this.faderFactory = faderFactory;
		}

		public void Initialize()
		{
			fader = faderFactory.Create();
			infoText = null;
		}
	}
}
