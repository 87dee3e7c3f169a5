// Stand-in for the Fensanix Logist Expert host: the Logex data providers, working on the SQLite company database.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using Fensanix.Foundation;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Data.SqlClient;
using Fensanix.Sbo.Logex.Data.BusinessObjects;
using Fensanix.Sbo.Logex.Data.DataObjects;

namespace Fensanix.Sbo.Logex.Data.Providers
{
    /// <summary>
    /// Reads the item master data (table OITM).
    /// </summary>
    public class PmxItemAllConnectionsProvider
    {
        private readonly PmxDbConnection m_connection;

        public PmxItemAllConnectionsProvider(PmxDbConnection conn)
        {
            m_connection = conn;
        }

        /// <summary>
        /// Returns, by item code, the items among the given codes that the item master data holds.
        /// </summary>
        public Dictionary<string, PmxItemInfo> GetCachedItemInfoInDictionary(List<string> itemCodes)
        {
            Dictionary<string, PmxItemInfo> items = new Dictionary<string, PmxItemInfo>();
            string sql = string.Format("SELECT * FROM OITM WHERE ItemCode IN ({0})", SqlCommandHelper.FormatAndEscapeColumnValue(itemCodes, m_connection.DbCultureInfo));
            foreach (DataRow row in m_connection.GetDataTable(sql).Rows)
            {
                PmxItemInfo itemInfo = new PmxItemInfo();
                foreach (PropertyInfo property in typeof(PmxItemInfo).GetProperties())
                {
                    property.SetValue(itemInfo, Convert.ToInt32(row[property.Name]) != 0);
                }
                items.Add(row["ItemCode"].ToString(), itemInfo);
            }
            return items;
        }
    }

    /// <summary>
    /// Adds ASN lines (table PMX_ASND).
    /// </summary>
    public class PmxAdvanceShippingNoticeProvider : SboProvider<PmxAdvanceShippingNotice>
    {
        public PmxAdvanceShippingNoticeProvider(PmxDbConnection conn) : base(conn)
        {
        }

        /// <summary>
        /// Returns the highest GroupBy of the ASN lines plus one.
        /// </summary>
        public int GetNextGroupById()
        {
            return Convert.ToInt32(this.Connection.ExecuteScalar("SELECT IFNULL(MAX(GroupBy), 0) + 1 FROM PMX_ASND"));
        }
    }

    /// <summary>
    /// Item transactional info: batch numbers and best before date of an item (table PMX_ITRI).
    /// </summary>
    public class PmxItemTransactionalInfoProvider
    {
        private static readonly string[] s_columns = new string[] { "ItemCode", "BatchNumber", "BatchNumber2", "BestBeforeDate" };
        private readonly PmxDbConnection m_connection;

        public PmxItemTransactionalInfoProvider(PmxDbConnection conn)
        {
            m_connection = conn;
        }

        /// <summary>
        /// Returns the key of the item transactional info, or null when there is none.
        /// </summary>
        public int? GetItemTransactionalInfoKey(string itemCode, string batchNumber, string batchNumber2, DateTime? bestBeforeDate)
        {
            return m_connection.GetKey("PMX_ITRI", s_columns, itemCode, batchNumber, batchNumber2, bestBeforeDate);
        }

        /// <summary>
        /// Returns the key of the item transactional info, created when missing.
        /// </summary>
        public int GetCreateItemTransactionalInfoKey(string itemCode, string batchNumber, string batchNumber2, DateTime? bestBeforeDate)
        {
            return m_connection.GetCreateKey("PMX_ITRI", s_columns, itemCode, batchNumber, batchNumber2, bestBeforeDate);
        }
    }

    /// <summary>
    /// Logistic units, each with its SSCC (table PMX_LUID).
    /// </summary>
    public class PmxLogisticUnitIDProvider
    {
        private static readonly string[] s_columns = new string[] { "SSCC" };
        private readonly PmxDbConnection m_connection;

        public PmxLogisticUnitIDProvider(PmxDbConnection conn)
        {
            m_connection = conn;
        }

        /// <summary>
        /// Creates a logistic unit with a new, unique 18-digit SSCC that ends in its GS1 check digit, and returns its key.
        /// The stand-in uses the first argument for nothing.
        /// </summary>
        public int GenerateNewLogisticUnitSSCC(object options, out string sscc)
        {
            long serial = Convert.ToInt64(m_connection.ExecuteScalar("SELECT COUNT(*) FROM PMX_LUID"));
            do
            {
                string digits = (++serial).ToString("D17", CultureInfo.InvariantCulture);
                int sum = 0;
                for (int i = 0; i < digits.Length; i++)
                {
                    sum += (digits[i] - '0') * (i % 2 == 0 ? 3 : 1);
                }
                sscc = digits + ((10 - sum % 10) % 10).ToString(CultureInfo.InvariantCulture);
            }
            while (m_connection.GetKey("PMX_LUID", s_columns, sscc).HasValue);

            return m_connection.Insert("PMX_LUID", s_columns, sscc);
        }

        /// <summary>
        /// Returns the key of the logistic unit with the given SSCC, created when missing.
        /// </summary>
        public int GetCreateLUID(string sscc)
        {
            return m_connection.GetCreateKey("PMX_LUID", s_columns, sscc);
        }

        /// <summary>
        /// Throws when the logistic unit is itself linked under a master logistic unit.
        /// </summary>
        public void CheckIfLuidIsValidMasterLuid(int luid)
        {
            if (m_connection.GetKey("PMX_LMLU", new string[] { "LUID" }, luid).HasValue)
            {
                throw new FensanixException(string.Format("Logistic unit {0} is linked under a master logistic unit and can't be a master itself.", luid));
            }
        }
    }

    /// <summary>
    /// Serial numbers of items (table PMX_SENU).
    /// </summary>
    public class PmxSerialNumberProvider
    {
        private readonly PmxDbConnection m_connection;

        public PmxSerialNumberProvider(PmxDbConnection conn)
        {
            m_connection = conn;
        }

        /// <summary>
        /// Returns the key of the item's serial number, created with the item transactional info when missing.
        /// </summary>
        public int GetCreateSerialNumberKey(string itemCode, string serialNumber, int? itemTransactionalInfoKey)
        {
            return m_connection.GetKey("PMX_SENU", new string[] { "ItemCode", "SerialNumber" }, itemCode, serialNumber)
                ?? m_connection.Insert("PMX_SENU", new string[] { "ItemCode", "SerialNumber", "ItriKey" }, itemCode, serialNumber, itemTransactionalInfoKey);
        }
    }

    /// <summary>
    /// Adds links of logistic units to their master logistic units.
    /// </summary>
    public class PmxLinkMasterLUIDProvider : SboProvider<PmxLinkMasterLUID>
    {
        public PmxLinkMasterLUIDProvider(PmxDbConnection conn) : base(conn)
        {
        }
    }

    /// <summary>
    /// Adds links of serial numbers to documents.
    /// </summary>
    public class PmxSerialNumberLinkToDocumentProvider : SboProvider<PmxSerialNumberLinkToDocument>
    {
        public PmxSerialNumberLinkToDocumentProvider(PmxDbConnection conn) : base(conn)
        {
        }
    }
}
