/*
 * Loads named asset bundles, keeping each bundle file and its manifest on disk under the
 * persistent data folder, and keeping loaded bundles in memory by name. Subclasses supply only the
 * remote manifest text and bundle stream. NeedUpdate compares the CRC lines of the local and
 * remote manifests to choose between downloading and reading the disk copy. Requests for the same
 * name are serialized through a busy list: a later caller polls until the first load ends, then
 * finds the bundle in memory. OfflineMode skips the remote check, so bundles come from memory or
 * disk.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace SelvoRo.Bundles
{
  public abstract class BundleLoader
  {
    public bool OfflineMode;
    private static string cachePath => Path.Combine(Application.persistentDataPath, "Bundles");
    /// <summary>
    /// Entries are added after each load and never removed here, so a name loads at most once per
    /// loader.
    /// </summary>
    private Dictionary<string, AssetBundle> cached = new();
    /// <summary>
    /// Names whose load is still running.
    /// </summary>
    private List<string> busyBundles = new();

    protected abstract Task<string> LoadManifest(string name);
    protected abstract Task<Stream> LoadBundle(string name);

    public BundleLoader()
    {
      if (!Directory.Exists(cachePath))
      {
        Directory.CreateDirectory(cachePath);
      }
    }

    /// <summary>
    /// With no local manifest, this returns true. Otherwise it returns true only when the CRCs
    /// differ. Any failure while reading, fetching or parsing gives false, so the caller falls back
    /// to the disk copy.
    /// </summary>
    public async Task<bool> NeedUpdate(string name)
    {
      if (OfflineMode) return false;

      var path = Path.Combine(cachePath, name + ".manifest");
      if (!File.Exists(path))
      {
        return true;
      }
      try
      {
        var localManifest = await File.ReadAllTextAsync(path);
        var localCRC = GetCRCFromManifestData(localManifest);
        var manifest = await LoadManifest(name);
        var remoteCRC = GetCRCFromManifestData(manifest);
        return localCRC != remoteCRC;
      }
      catch
      {
        Debug.LogWarning($"Error loading manifest for bundle: {name}");
        return false;
      }
    }

    public async Task<AssetBundle> GetBundleByName(string name)
    {
      // Polls every millisecond until the load that is running for this name leaves the busy list.
      if (busyBundles.Contains(name))
      {
        {
          while (busyBundles.Contains(name))
          {
            await Task.Delay(1);
          }
        }
      }

      if (cached.TryGetValue(name, out var cachedBundle))
      {
        Logger.Log(this, $"Using cached bundle: {name}");
        return cachedBundle;
      }

      // The name is marked busy before the first await, so a concurrent call for the same name
      // waits.
      busyBundles.Add(name);

      // A failed load frees the name too, so later requests try again instead of waiting forever.
      try
      {
        if (await NeedUpdate(name))
        {
          Logger.Log(this, $"Loading or updating bundle: {name}");

          Logger.Log(this, "Loading manifest data");
          var manifestData = await LoadManifest(name);
          Logger.Log(this, "Manifest loading done");

          Logger.Log(this, "Loading bundle data");
          var bundleData = await LoadBundle(name);
          Logger.Log(this, "Bundle loading done");

          using (var bundleFile = File.Create(Path.Combine(cachePath, name)))
          {
            Logger.Log(this, "Saving bundle data to disk");
            // Rewinds the stream so the whole bundle is copied to disk.
            bundleData.Seek(0, SeekOrigin.Begin);
            await bundleData.CopyToAsync(bundleFile);
            Logger.Log(this, "Bundle data saved");
          }
          // This saved manifest is what NeedUpdate compares against the next time, so it is
          // written only once the bundle it describes is on disk.
          await File.WriteAllTextAsync(Path.Combine(cachePath, name + ".manifest"), manifestData);

          Logger.Log(this, "Getting bundle data from stream");

          // The bundle is built from the same downloaded stream, not from the file just written.
          var bundle = await GetBundleFromStream(bundleData);
          cached.Add(name, bundle);
          Logger.Log(this, $"Got bundle: {name}");
          return bundle;
        }
        else
        {
          Logger.Log(this, $"Getting bundle data from disk: {name}");
          var bundle = await GetBundleFromFile(Path.Combine(cachePath, name));
          cached.Add(name, bundle);
          Logger.Log(this, $"Got bundle: {name}");
          return bundle;
        }
      }
      finally
      {
        busyBundles.Remove(name);
      }
    }

    /// <summary>
    /// Takes the first line that starts with "CRC" and reads the part after the first colon. For
    /// example, "CRC: 12345" gives 12345, and Trim drops a trailing carriage return. It throws if
    /// no such line exists or the value is not a number.
    /// </summary>
    protected static long GetCRCFromManifestData(string manifestData)
    {
      return long.Parse(manifestData.Split("\n").First(l => l.StartsWith("CRC")).Split(":")[1].Trim());
    }

    private static async Task<AssetBundle> GetBundleFromFile(string path)
    {
      var request = AssetBundle.LoadFromFileAsync(path);
      while (!request.isDone)
      {
        await Task.Delay(1);
      }

      return request.assetBundle;
    }

    private static async Task<AssetBundle> GetBundleFromStream(Stream stream)
    {
      var request = AssetBundle.LoadFromStreamAsync(stream);
      while (!request.isDone)
      {
        await Task.Delay(1);
      }

      return request.assetBundle;
    }
  }
}
