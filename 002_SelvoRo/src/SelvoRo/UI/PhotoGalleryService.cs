/*
 * Maps carousel ids to PhotoCarousel instances and keeps one gallery's info as CurrentInfo.
 * Registration uses Dictionary.Add, so a repeated id throws, and SetupGallery throws for an
 * unknown id.
 */
using System.Collections.Generic;
using SelvoRo.Common;

namespace SelvoRo.UI
{
    public class PhotoGalleryService
    {
        private Dictionary<string, PhotoCarousel> galleryRepository = new Dictionary<string, PhotoCarousel>();

        public PhotoGalleryInfo CurrentInfo { get; private set; }

        public void SetupGallery(string id)
        {
            CurrentInfo = galleryRepository[id].GetInfo();
        }

        public void RegisterGallery(string id, PhotoCarousel photoCarousel)
        {
            galleryRepository.Add(id, photoCarousel);
        }

        public void UnregisterGallery(string id)
        {
            galleryRepository.Remove(id);
        }
    }
}
