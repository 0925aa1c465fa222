/*
 * Fetches bundles and their manifests from an S3-compatible bucket through the AWS SDK, using the
 * endpoint, keys and path style from S3Credentials. LoadManifest and LoadBundle both go through
 * GetObject. GetObject returns the response body wrapped as a seekable stream, because
 * BundleLoader seeks the bundle stream before saving it.
 */
using SelvoRo.Localization;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Util;
using System.IO;
using UnityEngine;
using System.Threading.Tasks;

namespace SelvoRo.Bundles
{
  public class S3BundleLoader : BundleLoader
  {
    private readonly AmazonS3Client s3;
    private string bucketName;

    public S3BundleLoader(S3Credentials credentials)
    {
      bucketName = credentials.BucketName;
      var awsCredentials = new Amazon.Runtime.BasicAWSCredentials(credentials.AccessKey, credentials.SecretKey);
      var s3Config = new AmazonS3Config
      {
        ServiceURL = credentials.ApiUrl,
        ForcePathStyle = credentials.ForcePathStyle
      };

      s3 = new AmazonS3Client(awsCredentials, s3Config);

      // Every client exception is also logged as an error.
      s3.ExceptionEvent += (sender, e) =>
      {
        Debug.LogError(e);
      };
    }

    private async Task<Stream> GetObject(string key)
    {
      // Spaces in keys become '+', so "old town" is requested as "old+town".
      var fixedKey = key.Replace(" ", "+");
      var request = new GetObjectRequest
      {
        BucketName = bucketName,
        Key = fixedKey
      };
      try
      {
        var response = await s3.GetObjectAsync(request);
        return AmazonS3Util.MakeStreamSeekable(response.ResponseStream);
      }
      catch (System.Exception e)
      {
        Debug.Log(key);
        Debug.Log(e.Message);
        // A failed request is logged and passed on to the caller.
        throw;
      }
    }

    protected override async Task<string> LoadManifest(string name)
    {
      return await new StreamReader(await GetObject(name + ".manifest")).ReadToEndAsync();
    }

    protected override async Task<Stream> LoadBundle(string name)
    {
      return await GetObject(name);
    }
  }
}
