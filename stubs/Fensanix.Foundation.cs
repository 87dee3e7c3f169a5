// Stand-in for the Fensanix Logist Expert host: the Fensanix.Foundation library, with only the members that Logex.CYLETIX calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Fensanix.Foundation.Diagnostics;

namespace Fensanix.Foundation
{
    /// <summary>
    /// Error raised by Fensanix code, carrying a message for the user.
    /// </summary>
    public class FensanixException : Exception
    {
        public FensanixException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The host's error messages: each is written to the given log and returned.
    /// </summary>
    public static class FensanixErrors
    {
        #region Public Static Methods

        public static string FileNotFound(ILog log, string filePath)
        {
            return Write(log, string.Format("File '{0}' was not found.", filePath));
        }

        public static string ItemDoesNotSupportSerialNumbers(ILog log, string itemCode)
        {
            return Write(log, string.Format("Item '{0}' does not support serial numbers.", itemCode));
        }

        public static string ItemHasBatchnumberNoBatchnumberProvided(ILog log, string itemCode, string documentType)
        {
            return Write(log, string.Format("Item '{0}' has a batch number, but none was provided for document type '{1}'.", itemCode, documentType));
        }

        public static string ItemHasNoBatchnumberBatchnumberProvided(ILog log, string itemCode, string documentType)
        {
            return Write(log, string.Format("Item '{0}' has no batch number, but one was provided for document type '{1}'.", itemCode, documentType));
        }

        public static string ItemHasInternalBatchnumberNoInternalBatchnumberProvided(ILog log, string itemCode, string documentType)
        {
            return Write(log, string.Format("Item '{0}' has an internal batch number, but none was provided for document type '{1}'.", itemCode, documentType));
        }

        public static string ItemHasBBDNoBBDProvided(ILog log, string itemCode, string documentType)
        {
            return Write(log, string.Format("Item '{0}' has a best before date, but none was provided for document type '{1}'.", itemCode, documentType));
        }

        public static string ItemHasNoBBDBBDProvided(ILog log, string itemCode, string documentType)
        {
            return Write(log, string.Format("Item '{0}' has no best before date, but one was provided for document type '{1}'.", itemCode, documentType));
        }

        public static string ItriShouldBeSetForItem(ILog log, string itemCode, string documentType)
        {
            return Write(log, string.Format("Item transactional info should be set for item '{0}' on document type '{1}'.", itemCode, documentType));
        }

        #endregion

        #region Private Static Methods

        private static string Write(ILog log, string message)
        {
            log.Error(message);
            return message;
        }

        #endregion
    }
}

namespace Fensanix.Foundation.Diagnostics
{
    /// <summary>
    /// A logger.
    /// </summary>
    public interface ILog
    {
        void Error(Exception exception);

        void Error(string message);
    }

    /// <summary>
    /// Hands out loggers that write to standard error.
    /// </summary>
    public static class LogProvider
    {
        /// <summary>
        /// Returns the logger of the given type.
        /// </summary>
        public static ILog GetLogger(Type type)
        {
            return new StandardErrorLog(type.FullName);
        }

        private class StandardErrorLog : ILog
        {
            private readonly string m_name;

            public StandardErrorLog(string name)
            {
                m_name = name;
            }

            public void Error(Exception exception)
            {
                this.Error(exception.ToString());
            }

            public void Error(string message)
            {
                Console.Error.WriteLine("ERROR {0}: {1}", m_name, message);
            }
        }
    }
}

namespace Fensanix.Foundation.Collections
{
    /// <summary>
    /// The host's dictionary.
    /// </summary>
    public class PmxDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}

namespace Fensanix.Foundation.Data
{
    /// <summary>
    /// Reference to a document: its object type and DocEntry.
    /// </summary>
    public class DocumentRef
    {
        public DocumentRef(string objectType, int docEntry)
        {
            this.ObjectType = objectType;
            this.DocEntry = docEntry;
        }

        public string ObjectType { get; private set; }

        public int DocEntry { get; private set; }
    }
}

namespace Fensanix.Foundation.Data.DbClient
{
    /// <summary>
    /// The database tools of a connection.
    /// </summary>
    public class DbTool
    {
        /// <summary>
        /// Returns a new, empty query builder.
        /// </summary>
        public DbQueryBuilder GetQueryBuilder()
        {
            return new DbQueryBuilder();
        }
    }

    /// <summary>
    /// Builds SQL text for SQLite, one keyword or name at a time.
    /// </summary>
    public class DbQueryBuilder
    {
        private readonly StringBuilder m_sql = new StringBuilder();

        public DbQueryBuilder Select { get { return this.Append("SELECT "); } }

        public DbQueryBuilder From { get { return this.Append("FROM "); } }

        public DbQueryBuilder LeftJoin { get { return this.Append("LEFT JOIN "); } }

        public DbQueryBuilder On { get { return this.Append(" ON "); } }

        public DbQueryBuilder Where { get { return this.Append("WHERE "); } }

        public DbQueryBuilder In { get { return this.Append(" IN "); } }

        public DbQueryBuilder Eq { get { return this.Append(" = "); } }

        public DbQueryBuilder Comma { get { return this.Append(", "); } }

        public DbQueryBuilder CRLF { get { return this.Append("\r\n"); } }

        /// <summary>
        /// Appends a quoted table name.
        /// </summary>
        public DbQueryBuilder EscTableName(string tableName)
        {
            return this.Append(Escape(tableName));
        }

        /// <summary>
        /// Appends a quoted column name of the given table.
        /// </summary>
        public DbQueryBuilder EscTableColumnName(string tableName, string columnName)
        {
            return this.Append(Escape(tableName)).Append(".").Append(Escape(columnName));
        }

        /// <summary>
        /// Appends the text as it is.
        /// </summary>
        public DbQueryBuilder Append(string text)
        {
            m_sql.Append(text);
            return this;
        }

        /// <summary>
        /// Returns the SQL text.
        /// </summary>
        public override string ToString()
        {
            return m_sql.ToString();
        }

        private static string Escape(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}

namespace Fensanix.Foundation.Data.SqlClient
{
    /// <summary>
    /// Helpers for SQL text.
    /// </summary>
    public static class SqlCommandHelper
    {
        /// <summary>
        /// Returns the values as a comma-separated SQL list: text quoted and escaped, other values formatted in the given culture.
        /// </summary>
        public static string FormatAndEscapeColumnValue<T>(IEnumerable<T> values, CultureInfo cultureInfo)
        {
            return string.Join(", ", values.Select(v => v is string ? "'" + v.ToString().Replace("'", "''") + "'" : Convert.ToString(v, cultureInfo)));
        }
    }
}
