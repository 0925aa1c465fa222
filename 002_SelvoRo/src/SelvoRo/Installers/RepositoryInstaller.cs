/*
 * A ScriptableObject installer, created from the Installers menu, that binds its assigned
 * LocalizationRepository asset into the container.
 */
using SelvoRo.Localization;
using Zenject;
using UnityEngine;

namespace SelvoRo.Installers
{
    [CreateAssetMenu(fileName = "RepositoryInstaller", menuName = "Installers/RepositoryInstaller")]
    public class RepositoryInstaller : ScriptableObjectInstaller<RepositoryInstaller>
    {
        /// <summary>
        /// FormerlySerializedAs keeps references saved under the field's old name,
        /// languagesRepository.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("languagesRepository")] [SerializeField] private LocalizationRepository localizationRepository;

        public override void InstallBindings()
        {
            Container.BindInstances(localizationRepository);
        }
    }
}
