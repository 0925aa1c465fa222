/*
 * Sets up the desktop screens from the "UI/Screens/Desktop" path, then goes to the desktop main
 * screen; Init must run before GoTo.
 */
using SelvoRo.Common;
using SelvoRo.Exhibits;
using SelvoRo.UI;
using SelvoRo.UI.Desktop;
using SelvoRo.VR;
using UnityEngine;
using Zenject;

namespace SelvoRo
{
    public class DesktopAppStartup : IInitializable
    {
        private readonly ScreensService screens;
        
        public DesktopAppStartup(ScreensService screens)
        {
            this.screens = screens;
        }

        public void Initialize()
        {
            screens.Init("UI/Screens/Desktop");
            screens.GoTo<MainScreenDesktop>(true);
        }
    }
}
