using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

public static class HttpClientExtensions
{
	/// <summary>
	/// Copies the response body of url into destination, reporting progress from 0 to 1 by the
	/// body's length; cancelling the token throws TaskCanceledException.
	/// </summary>
	public static async Task DownloadAsync(this HttpClient client, string url, Stream destination, IProgress<float> progress, CancellationToken token)
	{
		try
		{
			using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token);
			response.EnsureSuccessStatusCode();
			var length = response.Content.Headers.ContentLength;
			using var body = await response.Content.ReadAsStreamAsync(token);
			var buffer = new byte[81920];
			long done = 0;
			int read;
			progress?.Report(0f);
			while ((read = await body.ReadAsync(buffer, token)) > 0)
			{
				await destination.WriteAsync(buffer.AsMemory(0, read), token);
				done += read;
				if (length > 0) progress?.Report((float)done / length.Value);
			}

			progress?.Report(1f);
		}
		catch (OperationCanceledException e) when (e is not TaskCanceledException)
		{
			throw new TaskCanceledException(e.Message, e, token);
		}
	}
}
