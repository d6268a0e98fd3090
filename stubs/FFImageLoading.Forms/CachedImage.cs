// Stand-in for the Xamarin.FFImageLoading.Forms package: an image view that keeps its source and placeholders.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Cache
{
    public enum CacheType { Memory, Disk, All, None }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        public ImageSource Source { get => Get<ImageSource>(); set => Set(value); }
        public ImageSource LoadingPlaceholder { get; set; }
        public ImageSource ErrorPlaceholder { get; set; }
        public FFImageLoading.Cache.CacheType? CacheType { get; set; }
        public TimeSpan? CacheDuration { get; set; }
        public bool DownsampleToViewSize { get; set; }
        public Aspect Aspect { get; set; }
    }
}
