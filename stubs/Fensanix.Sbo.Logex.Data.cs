// Stand-in for the Fensanix Logist Expert host: the Logex data library, with its SAP Business One company database in a SQLite file.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Transactions;
using Fensanix.Foundation.Data;
using Fensanix.Foundation.Data.DbClient;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Microsoft.Data.Sqlite;

namespace Fensanix.Sbo.Logex.Data
{
    /// <summary>
    /// Connection to the company database, kept in a SQLite file. Commands run inside an ambient TransactionScope share one
    /// SQLite transaction, which commits when the scope completes and rolls back when it is disposed without completing.
    /// </summary>
    public class PmxDbConnection
    {
        #region Private Members
        private readonly SqliteConnection m_connection;
        private SqliteTransaction m_transaction;
        #endregion

        /// <summary>
        /// Opens the company database in the given file and creates the tables of company.sql that it lacks.
        /// </summary>
        public PmxDbConnection(string databaseFile)
        {
            m_connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = databaseFile }.ToString());
            m_connection.Open();
            using (StreamReader schema = new StreamReader(typeof(PmxDbConnection).Assembly.GetManifestResourceStream("company.sql")))
            using (SqliteCommand command = this.CreateCommand(schema.ReadToEnd(), new object[0]))
            {
                command.ExecuteNonQuery();
            }
        }

        public CultureInfo DbCultureInfo
        {
            get { return CultureInfo.InvariantCulture; }
        }

        public DbTool DbTool
        {
            get { return new DbTool(); }
        }

        /// <summary>
        /// Returns a new transaction scope for the commands of the connection.
        /// </summary>
        public static TransactionScope GetNewTransactionScope()
        {
            return new TransactionScope();
        }

        #region Internal Methods

        internal DataTable GetDataTable(string sql, params object[] values)
        {
            using (SqliteCommand command = this.CreateCommand(sql, values))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                DataTable table = new DataTable();
                table.Load(reader);
                return table;
            }
        }

        internal object ExecuteScalar(string sql, params object[] values)
        {
            using (SqliteCommand command = this.CreateCommand(sql, values))
            {
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Inserts one row and returns its key.
        /// </summary>
        internal int Insert(string tableName, string[] columns, params object[] values)
        {
            string sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2}); SELECT last_insert_rowid();", tableName, string.Join(", ", columns), string.Join(", ", columns.Select((c, i) => "@p" + i)));
            return Convert.ToInt32(this.ExecuteScalar(sql, values));
        }

        /// <summary>
        /// Returns the key of the row whose columns hold the given values (NULL matching null), or null.
        /// </summary>
        internal int? GetKey(string tableName, string[] columns, params object[] values)
        {
            object key = this.ExecuteScalar(string.Format("SELECT rowid FROM {0} WHERE {1}", tableName, string.Join(" AND ", columns.Select((c, i) => c + " IS @p" + i))), values);
            return key == null ? (int?)null : Convert.ToInt32(key);
        }

        /// <summary>
        /// Returns the key of the row whose columns hold the given values, inserted when missing.
        /// </summary>
        internal int GetCreateKey(string tableName, string[] columns, params object[] values)
        {
            return this.GetKey(tableName, columns, values) ?? this.Insert(tableName, columns, values);
        }

        #endregion

        #region Private Methods

        private SqliteCommand CreateCommand(string sql, object[] values)
        {
            Transaction ambient = Transaction.Current;
            if (ambient != null && m_transaction == null)
            {
                m_transaction = m_connection.BeginTransaction();
                ambient.TransactionCompleted += this.OnTransactionCompleted;
            }

            SqliteCommand command = m_connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = m_transaction;
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        private void OnTransactionCompleted(object sender, TransactionEventArgs e)
        {
            if (e.Transaction.TransactionInformation.Status == TransactionStatus.Committed)
            {
                m_transaction.Commit();
            }
            else
            {
                m_transaction.Rollback();
            }
            m_transaction.Dispose();
            m_transaction = null;
        }

        #endregion
    }
}

namespace Fensanix.Sbo.Logex.Data.Extensions.Interfacing
{
    /// <summary>
    /// An extension that imports advance shipping notices from files.
    /// </summary>
    public interface IPmxAdvanceShippingNoticeInterface
    {
        string[] GetFiles(string inputPath);

        List<DocumentRef> ImportAdvanceShippingNotice(string filePath, PmxDbConnection conn);
    }
}

namespace Fensanix.Sbo.Logex.Data.DataObjects
{
    /// <summary>
    /// What the item master data asks of an item's transactions.
    /// </summary>
    public class PmxItemInfo
    {
        public bool HasBatchnumber { get; set; }

        public bool HasBestBeforeDate { get; set; }

        public bool HasSerialNumber { get; set; }

        public bool HasSAPSerialNumber { get; set; }

        public bool HasSecondBatchNumber { get; set; }
    }
}

namespace Fensanix.Sbo.Logex.Data.BusinessObjects
{
    /// <summary>
    /// An ASN line (table PMX_ASND, key DocEntry).
    /// </summary>
    public class PmxAdvanceShippingNotice : SboBusinessObject
    {
        public PmxAdvanceShippingNotice() : base("PMX_ASND")
        {
        }

        public string BaseType { get; set; }

        public int BaseEntry { get; set; }

        public int BaseLine { get; set; }

        public string ItemCode { get; set; }

        public double InventoryQuantity { get; set; }

        public int GroupBy { get; set; }

        public string CardCode { get; set; }

        public string CardName { get; set; }

        public int? LUID { get; set; }

        public string SSCC { get; set; }

        public int? MasterLUID { get; set; }

        public string MasterSSCC { get; set; }

        public int? ItemTransactionalInfoKey { get; set; }
    }

    /// <summary>
    /// Link of a logistic unit to its master logistic unit (table PMX_LMLU).
    /// </summary>
    public class PmxLinkMasterLUID : SboBusinessObject
    {
        public PmxLinkMasterLUID() : base("PMX_LMLU")
        {
        }

        public int LUID { get; set; }

        public int MasterLUID { get; set; }
    }

    /// <summary>
    /// Link of a serial number to a document line (table PMX_SELD).
    /// </summary>
    public class PmxSerialNumberLinkToDocument : SboBusinessObject
    {
        public PmxSerialNumberLinkToDocument() : base("PMX_SELD")
        {
        }

        public string BaseType { get; set; }

        public int BaseEntry { get; set; }

        public int? BaseLine { get; set; }

        public int SerialKey { get; set; }
    }
}
