namespace Devart.Common.Web
{
    /// <summary>
    /// Specifies how data is paged.
    /// </summary>
    public enum DataPagingMode
    {
        /// <summary>
        /// Paging is disabled.
        /// </summary>
        Disabled = 0,

        /// <summary>
        /// Paging is performed automatically.
        /// </summary>
        Auto = 1,

        /// <summary>
        /// Paging is performed manually.
        /// </summary>
        Manual = 2,
    }
}
