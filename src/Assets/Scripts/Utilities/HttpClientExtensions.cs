/*
 * Streams the body of an HTTP GET response into a caller's stream. A non-success status returns
 * before the body is read. With no Content-Length the body is copied without progress; otherwise
 * StreamExtensions.CopyToAsync reports bytes written, and a last report gives the full length.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BraviLor.Scripts.Utilities
{
    public static class HttpClientExtensions
    {
        public static async UniTask<HttpResponseMessage> DownloadAsync(
            this HttpClient client, 
            string requestUri, 
            Stream destination,
            IProgress<long> progress,
            CancellationToken cancellationToken = default)
        {
            using var response = 
                await client.GetAsync(requestUri, HttpCompletionOption.ResponseHeadersRead, cancellationToken);

            if (!response.IsSuccessStatusCode)
                return response;
            
            var contentLength = response.Content.Headers.ContentLength;

            await using var download = await response.Content.ReadAsStreamAsync();

            if (!contentLength.HasValue)
            {
                await download.CopyToAsync(destination, cancellationToken);
                return response;
            }

            // The content length doubles as the buffer size, so the buffer allocated is as large
            // as the whole body.
            await download
                .CopyToAsync(destination,  contentLength.Value, progress, cancellationToken);
            
            progress.Report(contentLength.Value);
            
            return response;
        }
    }
}
