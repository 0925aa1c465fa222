using SelvoRo.UI.Desktop;
using UnityEngine;
using Zenject;

namespace SelvoRo.UI {
	public class EscCloser : MonoBehaviour {
		private ScreensService screensService;

		[Inject]
		private void Constructor (ScreensService screensService) {
			this.screensService = screensService;
		}

		private void Update() {
			if ( Input.GetKeyDown( KeyCode.Escape ) ) {
				var currentScreen = screensService.GetCurrentScreen();
				
				// On the root screens Escape quits the app instead of navigating back, once the screen
				// agrees to close (the menu closes its info panel first).
				if ( currentScreen is MainScreenDesktop || currentScreen is Src.UI.Screens.Desktop.OutOfMuseumScreen) {
					if ( !currentScreen.Close() ) return;
					var appQuitButton = currentScreen.gameObject.GetComponentInChildren<AppQuit>();
					if ( appQuitButton != null ) {
						appQuitButton.Quit();
					}
					
					return;
				}

				// Navigation only happens when the screen agrees to close.
				if ( currentScreen.Close() ) {
					screensService.GoToPreviousScreen();
				}
			}
		}
	}
}
