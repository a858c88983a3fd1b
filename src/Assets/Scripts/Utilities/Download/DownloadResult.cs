/*
 * Three settable properties carrying a download's completion flag, its HTTP status code and any
 * exception it raised.
 */
using System;
using System.Net;

namespace BraviLor.Scripts.Utilities.Download
{
    public class DownloadResult
    {
        public bool IsCompleted { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public Exception Exception { get; set; }
    }
}
