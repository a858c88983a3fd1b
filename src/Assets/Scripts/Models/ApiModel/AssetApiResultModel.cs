/*
 * API shape of one downloadable file; the gallery and menu converters read its AssetId, FileUrl,
 * Name and Order, and FileLastModificationDate is nullable.
 */
using System;

namespace BraviLor.Scripts.Models.ApiModel
{
    public class AssetApiResultModel
    {
        public int AssetId { get; set; }
        public string FileUrl { get; set; }
        public string Name { get; set; }
        public long FileSize { get; set; }
        public DateTime? FileLastModificationDate { get; set; }
        public int Order { get; set; }
    }
}
