/*
 * Wraps two endpoints of the injected ContentService as awaitable calls. One returns the first
 * panorama, and the other returns the array of active panoramas.
 */
using System.Threading.Tasks;
using SelvoRo.Content;
using Zenject;

namespace SelvoRo.VR
{
    public class VRPanoramService
    {
        const string ENDPOINT_PANORAMA = "/panorama";
        const string ENDPOINT_FIRST_PANORAMA = "/panorama/first";

        [Inject]
        ContentService contentService;

        public Task<VRUnit> GetFirstPanorama()
        {
           return contentService.Get<VRUnit>(ENDPOINT_FIRST_PANORAMA);
        }

        public Task<VRUnit[]> GetActivePanorams()
        {
            return contentService.Get<VRUnit[]>(ENDPOINT_PANORAMA);
        }
    }
}
