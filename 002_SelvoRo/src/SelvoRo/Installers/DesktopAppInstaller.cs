/*
 * A Zenject installer that registers DesktopAppStartup in the scene container through the
 * BindWithInterfaces helper when bindings are installed.
 */
using SelvoRo.Utils;
using Zenject;

namespace SelvoRo.Installers
{
    public class DesktopAppInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindWithInterfaces<DesktopAppStartup>();
        }
    }
}
