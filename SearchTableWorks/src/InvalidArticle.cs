/*
 * Holds the identifier, number, name and failure reason of one rejected article. These are
 * get-only properties set once in the constructor.
 */
namespace SearchTableWorks
{
    public class InvalidArticle
    {
        public string InternalIdentifier { get; }
        public string ArticleNumber { get; }
        public string ArticleName { get; }
        public string FailedReason { get; }

        public InvalidArticle(string internalIdentifier, string articleNumber, string articleName, string failedReason)
        {
            InternalIdentifier = internalIdentifier;
            ArticleNumber = articleNumber;
            ArticleName = articleName;
            FailedReason = failedReason;
        }
    }
}
