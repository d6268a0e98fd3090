namespace TV_Universal
{
    /// <summary>
    /// Measures the cost of data transfers from this consumer to the Internet.
    /// </summary>
    public enum NetworkCost
    {
        /// <summary>
        /// Cost neutral.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Prefers minimal data transfer.
        /// </summary>
        Conservative = 1,

        /// <summary>
        /// Background data transfer is only allowed if opted in.
        /// </summary>
        OptIn = 2
    }

}
