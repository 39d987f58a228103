/*
 * Records one failed entry during a build: the article and language IDs, search category, product
 * part, the exception, a message for the user and an internal identifier. Every value is set once
 * in the constructor and exposed read-only, through readonly fields or a private setter.
 */
using System;

using SearchTableWorksEnums;


namespace SearchTableWorks
{
    public class EntryError
    {
        private readonly int m_ArticleId;
        private readonly SearchCategories m_Category;
        private readonly ProductParts m_ProductPart;
        private readonly Exception m_Exception;
        private readonly string m_UserMessage;
        private readonly int m_LanguageId;
        public SearchCategories Category
        {
            get
            {
                return m_Category;
            }
        }

        public ProductParts ProductPart
        {
            get
            {
                return m_ProductPart;
            }
        }

        public Exception Exception
        {
            get
            {
                return m_Exception;
            }
        }

        public string UserMessage
        {
            get
            {
                return m_UserMessage;
            }
        }

        public int LanguageId
        {
            get
            {
                return m_LanguageId;
            }
        }

        public int ArticleId
        {
            get
            {
                return m_ArticleId;
            }
        }

        public string InternalIdentifier { get; private set; }

        /// <summary>
        /// Arguments are stored as passed. No null checks are made on the exception or the strings.
        /// </summary>
        public EntryError(int articleId, int languageId, SearchCategories category, ProductParts productPart, Exception ex, string userMessage, string internalIdentifier)
        {
            m_ArticleId = articleId;
            m_LanguageId = languageId;
            m_Category = category;
            m_ProductPart = productPart;
            m_Exception = ex;
            m_UserMessage = userMessage;
            InternalIdentifier = internalIdentifier;
        }
    }
}
