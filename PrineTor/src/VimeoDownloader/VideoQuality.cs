/*
 * Lists three quality levels, Low, Medium and High, numbered from zero.
 */
using System.Net.Http;

namespace VimeoDownloader
{
    public enum VideoQuality
    {
        Low,
        Medium,
        High
    }
}
