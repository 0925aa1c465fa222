/*
 * Resource that also keeps the BundleInfo its content came from; disposal comes from Resource.
 */
namespace SelvoRo.Common
{
    public class BundleResource<TContent> : Resource<TContent> where TContent : class
    {
        private readonly BundleInfo bundleInfo;

        public BundleResource(BundleInfo bundleInfo, TContent content) : base(content)
        {
            this.bundleInfo = bundleInfo;
        }
    }
}
