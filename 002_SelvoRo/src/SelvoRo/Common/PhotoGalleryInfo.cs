/*
 * Immutable gallery description: id, title index, photos and page index, all set once in the
 * constructor.
 */
namespace SelvoRo.Common
{
    public class PhotoGalleryInfo
    {
        public string Id { get; }
        public string TitleIndex { get; }
        public PhotoInfo[] PhotoInfos { get; }
        public int PageIndex { get; }

        public PhotoGalleryInfo(string id, string titleIndex, PhotoInfo[] photoInfos, int pageIndex)
        {
            Id = id;
            TitleIndex = titleIndex;
            PhotoInfos = photoInfos;
            PageIndex = pageIndex;
        }
    }
}
