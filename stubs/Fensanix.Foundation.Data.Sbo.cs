// Stand-in for the Fensanix Logist Expert host: the SAP Business One data layer of Fensanix.Foundation, on the SQLite company database.
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.DataObjects;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Sbo.Logex.Data;

namespace Fensanix.Foundation.Data.Sbo
{
    /// <summary>
    /// The rows that a query returned.
    /// </summary>
    public interface ISboRecordset : IDisposable
    {
        int RecordCount { get; }
    }
}

namespace Fensanix.Foundation.Data.Sbo.DataObjects
{
    /// <summary>
    /// A recordset that holds the rows of a query in a DataTable.
    /// </summary>
    public class SboRecordset : ISboRecordset
    {
        public SboRecordset(DataTable table)
        {
            this.Table = table;
        }

        public DataTable Table { get; private set; }

        public int RecordCount
        {
            get { return this.Table.Rows.Count; }
        }

        public void Dispose()
        {
            this.Table.Dispose();
        }
    }
}

namespace Fensanix.Foundation.Data.Sbo.Utilities
{
    /// <summary>
    /// Runs queries on the company database.
    /// </summary>
    public static class SboRecordsetHelper
    {
        /// <summary>
        /// Runs the query and returns its rows.
        /// </summary>
        public static ISboRecordset RunQuery(ILog log, string sql, PmxDbConnection conn)
        {
            return new SboRecordset(conn.GetDataTable(sql));
        }

        /// <summary>
        /// Returns a DataSet whose one table holds the rows of the recordset.
        /// </summary>
        public static DataSet ConvertRecordsetToDataSet(ILog log, ISboRecordset recordset)
        {
            DataSet dataSet = new DataSet();
            dataSet.Tables.Add(((SboRecordset)recordset).Table.Copy());
            return dataSet;
        }
    }

    /// <summary>
    /// Converts values in the invariant culture; text that is no number throws.
    /// </summary>
    public static class Convertor
    {
        public static int ConvertToInt32(object value)
        {
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public static double ConvertToDouble(object value)
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}

namespace Fensanix.Foundation.Data.Sbo.BusinessObjects
{
    /// <summary>
    /// A business object: the properties that its class declares are the columns of one row of its table.
    /// </summary>
    public abstract class SboBusinessObject : IDisposable
    {
        protected SboBusinessObject(string tableName)
        {
            this.TableName = tableName;
        }

        public string TableName { get; private set; }

        public void Dispose()
        {
        }
    }
}

namespace Fensanix.Foundation.Data.Sbo.Providers
{
    /// <summary>
    /// Creates business objects and adds them to their table.
    /// </summary>
    public abstract class SboProvider<TBusinessObject> where TBusinessObject : SboBusinessObject, new()
    {
        protected SboProvider(PmxDbConnection conn)
        {
            this.Connection = conn;
        }

        protected PmxDbConnection Connection { get; private set; }

        /// <summary>
        /// Returns a new, empty business object.
        /// </summary>
        public TBusinessObject GetNewBO()
        {
            return new TBusinessObject();
        }

        /// <summary>
        /// Inserts the business object as one row of its table and returns the new key.
        /// </summary>
        public int AddBO(TBusinessObject businessObject)
        {
            PropertyInfo[] properties = typeof(TBusinessObject).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            return this.Connection.Insert(businessObject.TableName, properties.Select(p => p.Name).ToArray(), properties.Select(p => p.GetValue(businessObject)).ToArray());
        }
    }
}
