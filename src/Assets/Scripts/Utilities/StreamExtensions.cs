/*
 * Copies one stream to another in chunks of a caller-chosen size, reporting the running byte total
 * after each write.
 */
using System;
using System.IO;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace BraviLor.Scripts.Utilities
{
    public static class StreamExtensions
    {
        public static async UniTask CopyToAsync(
            this Stream source, 
            Stream destination, 
            long bufferSize,
            IProgress<long> progress,
            CancellationToken cancellationToken = default)
        {
            var buffer = new byte[bufferSize];
            long totalBytesRead = 0;

            int bytes;
            while ((bytes = await source
                .ReadAsync(buffer, 0, buffer.Length, cancellationToken)) != 0)
            {
                // These checks, after each read and each write, end the copy by returning rather
                // than throwing, so the caller sees no exception from them.
                if (cancellationToken.IsCancellationRequested) return;

                await destination.WriteAsync(buffer, 0, bytes, cancellationToken);
                totalBytesRead += bytes;
                
                progress.Report(totalBytesRead);
                
                if (cancellationToken.IsCancellationRequested) return;
            }
        }
    }
}
