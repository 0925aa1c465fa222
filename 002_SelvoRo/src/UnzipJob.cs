using System.IO.Compression;
using System.Text;
using Unity.Collections;
using Unity.Jobs;

/// <summary>
/// Extracts the zip file at source (a UTF-8 path) into the folder at target.
/// </summary>
public struct UnzipJob : IJob
{
	public NativeArray<byte> source;
	public NativeArray<byte> target;

	public void Execute()
	{
		ZipFile.ExtractToDirectory(Encoding.UTF8.GetString(source.ToArray()), Encoding.UTF8.GetString(target.ToArray()), true);
	}
}
