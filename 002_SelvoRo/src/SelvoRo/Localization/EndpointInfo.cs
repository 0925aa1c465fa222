/*
 * Serializable backend settings: API and content URLs, plus the S3 bucket access that
 * S3BundleLoader consumes.
 */
using UnityEngine;

namespace SelvoRo.Localization
{
  [System.Serializable]
  public struct Endpoint
  {
    public string ApiUrl;
    public string ContentUrl;
    public S3Credentials S3Credentials;
  }

  [System.Serializable]
  public struct S3Credentials
  {
    public string ApiUrl;
    public string BucketName;
    public string AccessKey;
    public string SecretKey;
    public bool ForcePathStyle;
  }
}
