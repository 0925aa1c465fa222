/*
 * A ScriptableObject asset, created from the asset menu, that holds the LocalizationItem list.
 * LocalizationService reads that list through Items.
 */
using SelvoRo.Common;
using UnityEngine;

namespace SelvoRo.Localization
{
    [CreateAssetMenu(fileName = "LocalizationRepository", menuName = "ScriptableObjects/LocalizationRepository")]
    public class LocalizationRepository : BaseRepository<LocalizationItem>
    {
    }
}
