namespace MyToolkit.Multimedia
{
    /// <summary>Defines the different YouTube thumbnail sizes</summary>
    public enum YouTubeThumbnailSize : short
    {
        /// <summary>
        /// Values are implicit and follow declaration order, starting with Small at 0 in a short.
        /// Inserting or reordering members changes any stored or cast number.
        /// </summary>
        Small,

        Medium,

        Large
    }

    /// <summary>Defines the different YouTube video qualities</summary>
    public enum YouTubeQuality : short
    {
        /// <summary>Quality 144p</summary>
        Quality144P,

        /// <summary>Quality 240p</summary>
        Quality240P,

        /// <summary>Quality 270p</summary>
        Quality270P,

        /// <summary>Quality 360p</summary>
        Quality360P,

        /// <summary>Quality 480p</summary>
        Quality480P,

        /// <summary>Quality 520p</summary>
        Quality520P,

        /// <summary>Quality 720p</summary>
        Quality720P,

        /// <summary>Quality 1080p</summary>
        Quality1080P,

        /// <summary>Quality 2160p</summary>
        Quality2160P,

        /// <summary>Lowest available video quality</summary>
        QualityLow,

        /// <summary>Medium video quality</summary>
        QualityMedium,

        /// <summary>Highest available video quality</summary>
        QualityHigh,

        /// <summary>The requested video quality is not available</summary>
        NotAvailable,

        /// <summary>The requested video quality is not specified in MyToolkit</summary>
        Unknown
    }
}
