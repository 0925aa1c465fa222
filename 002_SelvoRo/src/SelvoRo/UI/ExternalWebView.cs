using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace SelvoRo.UI
{
	/// <summary>
	/// The web view that opens outside the kiosk: the PeltaRel browser, run as its own process.
	/// </summary>
	public class ExternalWebView : MonoBehaviour
	{
		[SerializeField] private string browserPath;

		public UnityEvent<string> OnUrlChanged = new UnityEvent<string>();

		private Process process;

		public void Show(string url, string lang)
		{
			Hide();
			var info = new ProcessStartInfo(browserPath) { UseShellExecute = false };
			foreach (var arg in new[] { "-url", url, "-lang", lang, "-cachePath", Path.Combine(Application.persistentDataPath, "WebViewCache") })
				info.ArgumentList.Add(arg);
			process = Process.Start(info);
			OnUrlChanged.Invoke(url);
		}

		public void Hide()
		{
			if (process != null && !process.HasExited) process.Kill();
			process = null;
		}
	}
}
