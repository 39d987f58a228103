namespace PremiumPlugInTemplate.Repository
{
    /// <summary>
    /// Exposes catalogue texts as static read-only properties, each expression-bodied, so it reads
    /// Resources.CatalogueResource again on every access instead of caching a value; callers get
    /// whatever that resource class returns at the moment of the read. Only Back changes the text.
    /// </summary>
    internal static class ResourceRepository
    {
        #region Resource strings

        /// <summary>
        /// Appends a space and "&lt;" to the resource text, so a stored text "Return" comes back as
        /// "Return &lt;".
        /// </summary>
        public static string Back => Resources.CatalogueResource.Back + " <";
        /// <summary>
        /// Each property from here on passes its resource text through unchanged, under the same
        /// name as the resource entry.
        /// </summary>
        public static string SendToDialux => Resources.CatalogueResource.SendToDialux;
        public static string PhotometricFile => Resources.CatalogueResource.PhotometricFile;
        public static string UldFile => Resources.CatalogueResource.UldFile;
        public static string DataSheet => Resources.CatalogueResource.DataSheet;
        public static string ArticleOnWebsite => Resources.CatalogueResource.ArticleOnWebsite;
        public static string ResetSearch => Resources.CatalogueResource.ResetSearch;
        public static string ViewOnArticlePage => Resources.CatalogueResource.ViewOnArticlePage;
        public static string AvailableDatabases => Resources.CatalogueResource.AvailableDatabases;
        public static string DatabaseDate => Resources.CatalogueResource.DatabaseDate;
        public static string UpdateAvailable => Resources.CatalogueResource.UpdateAvailable;
        public static string DownloadSize => Resources.CatalogueResource.DownloadSize;
        public static string StartDownload => Resources.CatalogueResource.StartDownload;
        /// <summary>
        /// SearchTextBox1Text and SearchTextBox2Text are two distinct entries, not one reused text.
        /// </summary>
        public static string SearchTextBox1Text => Resources.CatalogueResource.SearchTextBox1Text;
        public static string SearchTextBox2Text => Resources.CatalogueResource.SearchTextBox2Text;
        public static string CatalogueUpdate => Resources.CatalogueResource.CatalogueUpdate;
        public static string DatabaseUpdate => Resources.CatalogueResource.DatabaseUpdate;
        public static string UpdateAll => Resources.CatalogueResource.UpdateAll;
        /// <summary>
        /// ArticleListHeader1 to ArticleListHeader8 are eight separate entries read the same way;
        /// none depends on another.
        /// </summary>
        public static string ArticleListHeader1 => Resources.CatalogueResource.ArticleListHeader1;
        public static string ArticleListHeader2 => Resources.CatalogueResource.ArticleListHeader2;
        public static string ArticleListHeader3 => Resources.CatalogueResource.ArticleListHeader3;
        public static string ArticleListHeader4 => Resources.CatalogueResource.ArticleListHeader4;
        public static string ArticleListHeader5 => Resources.CatalogueResource.ArticleListHeader5;
        public static string ArticleListHeader6 => Resources.CatalogueResource.ArticleListHeader6;
        public static string ArticleListHeader7 => Resources.CatalogueResource.ArticleListHeader7;
        public static string ArticleListHeader8 => Resources.CatalogueResource.ArticleListHeader8;
        public static string ExportIfc => Resources.CatalogueResource.ExportIfc;
        public static string Length => Resources.CatalogueResource.Length;
        public static string Flux => Resources.CatalogueResource.Flux;
        public static string Power => Resources.CatalogueResource.Power;
        public static string ArticleNumber => Resources.CatalogueResource.ArticleNumber;
        public static string Product => Resources.CatalogueResource.Product;
        public static string LightColour => Resources.CatalogueResource.LightColour;
        public static string Configure => Resources.CatalogueResource.Configure;
        /// <summary>
        /// Within ResourceRepository the simple name Configuration means this property, not the
        /// Configuration used for button colours by ProductFamilySearchItem.
        /// </summary>
        public static string Configuration => Resources.CatalogueResource.Configuration;
        public static string ManufHeader => Resources.CatalogueResource.ManufHeader;
        public static string ManufText => Resources.CatalogueResource.ManufText;
        public static string RolfFile => Resources.CatalogueResource.RolfFile;
        /// <summary>
        /// Adding a text means adding a property of the same form inside this region.
        /// </summary>
        public static string ConfigurationHint => Resources.CatalogueResource.ConfigurationHint;
        #endregion

    }
}
