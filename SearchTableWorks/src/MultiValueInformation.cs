/*
 * Describes how multiple values of one product part and search category field are joined when
 * printed. It holds the delimiter, an item limit and a running count of printed items.
 */
using System;

namespace SearchTableWorks
{
    public class MultiValueInformation : IEquatable<MultiValueInformation>
    {
        public SearchTableWorksEnums.ProductParts ProductPart { get; private set; }
        public SearchTableWorksEnums.SearchCategories SearchCategory { get; private set; }
        public string Delimiter { get; set; }
        /// <summary>
        /// -1 for the max value
        /// </summary>
        public int MaxItems { get; set; }
        public int PrintedItems { get; set; }
        /// <summary>
        /// A MaxItems of zero or less means no limit. For example, with MaxItems 3, printing is
        /// allowed while PrintedItems is 0 to 2, and stops at 3.
        /// </summary>
        public bool CanBePrinted { get { return MaxItems <= 0 || PrintedItems < MaxItems; } }

        public MultiValueInformation(SearchTableWorksEnums.ProductParts productPart, SearchTableWorksEnums.SearchCategories searchCategory, string delimiter, int maxPrintedItems)
        {
            ProductPart = productPart;
            SearchCategory = searchCategory;
            Delimiter = delimiter;
            MaxItems = maxPrintedItems;
        }

        public MultiValueInformation(SearchTableWorksEnums.ProductParts productPart, SearchTableWorksEnums.SearchCategories searchCategory, string delimiter)
        {
            ProductPart = productPart;
            SearchCategory = searchCategory;
            Delimiter = delimiter;
            // This overload sets the limit to 0, so its items are unlimited.
            MaxItems = 0;
        }
        public String GetFieldName()
        {
            // The name is formed as "ProductPart_SearchCategory" from the enum names.
            return string.Format("{0}_{1}", ProductPart, SearchCategory);
        }

        public bool Equals(MultiValueInformation other)
        {
            if (other == null)
            {
                return false;
            }
            // Two instances are equal when their field names match. The delimiter and both counts
            // are ignored.
            return string.Equals(GetFieldName(), other.GetFieldName());
        }
    }
}
