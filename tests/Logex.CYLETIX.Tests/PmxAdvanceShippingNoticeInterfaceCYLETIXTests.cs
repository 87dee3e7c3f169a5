/*
 * Tests the CYLETIX ASN import end to end against a SQLite company database in a temporary folder.
 * Each test instance opens a PmxDbConnection, which creates the schema, and a second raw
 * SqliteConnection that seeds items and purchase orders and reads results back. Tests write CSV
 * files behind a fixed header, call GetFiles, ImportAdvanceShippingNotice or the purchase order
 * query, and check the rows in the PMX tables. Faulty input must throw and leave the ASN, logistic
 * unit and link tables empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Fensanix.Foundation;
using Fensanix.Foundation.Data;
using Fensanix.Sbo.Logex.CYLETIX.Extensions.Interfacing;
using Fensanix.Sbo.Logex.Data;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Fensanix.Sbo.Logex.CYLETIX.Tests
{
    public class PmxAdvanceShippingNoticeInterfaceCYLETIXTests : IDisposable
    {
        #region Private Members
        /// <summary>
        /// Nine columns; a data line with another column count fails (see the 8-column case below).
        /// </summary>
        private const string Header = "DocEntry,LineNum,ItemCode,Quantity,Batch,ExpiryDate,SerialNumber,SSCC,MasterSSCC";
        /// <summary>
        /// xUnit builds a new instance per test, so every test gets its own folder and database
        /// file.
        /// </summary>
        private readonly string m_folder = Directory.CreateTempSubdirectory().FullName;
        private readonly PmxAdvanceShippingNoticeInterfaceCYLETIX m_interface = new PmxAdvanceShippingNoticeInterfaceCYLETIX();
        private readonly PmxDbConnection m_conn;
        private readonly SqliteConnection m_db;
        #endregion

        public PmxAdvanceShippingNoticeInterfaceCYLETIXTests()
        {
            string databaseFile = Path.Combine(m_folder, "company.db");
            // Must come before the seeding query, because this constructor creates the tables that
            // it inserts into.
            m_conn = new PmxDbConnection(databaseFile);
            m_db = new SqliteConnection("Data Source=" + databaseFile);
            m_db.Open();
            this.Query("INSERT INTO OITM (ItemCode, HasBatchnumber, HasBestBeforeDate, HasSerialNumber) VALUES ('ITEM', 0, 0, 0), ('BATCH', 1, 1, 0), ('SERIAL', 0, 0, 1);"
                + "INSERT INTO OPOR VALUES (1, 'V100', 'Vendor'), (2, 'V200', 'Other'), (3, 'V300', 'Third');"
                + "INSERT INTO POR1 VALUES (1, 0, 'ITEM', 10, 'O'), (1, 1, 'BATCH', 5, 'O'), (1, 2, 'SERIAL', 1, 'O'), (1, 3, 'ITEM', 2, 'C'), (2, 0, 'ITEM', 1, 'O'), (3, 0, 'ITEM', 1, 'O');");
        }

        public void Dispose()
        {
            m_db.Dispose();
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void GetFilesReturnsTheCsvFilesOfTheFolderOnly()
        {
            // A .txt file holding CSV text must still be skipped; only the .csv file is expected.
            File.WriteAllText(Path.Combine(m_folder, "notice.txt"), Header);
            string csv = this.WriteCsv();

            Assert.Equal(new string[] { csv }, m_interface.GetFiles(m_folder));
        }

        [Fact]
        public void ImportStoresOneAsnLinePerCsvLine()
        {
            // The first two lines hit the same PO line with no SSCC and are expected to share one
            // generated SSCC and LUID. The last two share SSCC1 under MASTER1.
            string file = this.WriteCsv(
                "1,0,ITEM,4,,,,,",
                "1,0,ITEM,6,,,,,",
                "1,1,BATCH,5,B1,20271231,,SSCC1,MASTER1",
                "1,2,SERIAL,1,,,SN1,SSCC1,MASTER1");

            List<DocumentRef> documents = m_interface.ImportAdvanceShippingNotice(file, m_conn);

            DataTable asn = this.Query("SELECT * FROM PMX_ASND ORDER BY DocEntry");
            // One DocumentRef per stored ASN row, in DocEntry order.
            Assert.Equal(asn.Rows.Cast<DataRow>().Select(r => "PMX_ASND " + r["DocEntry"]), documents.Select(d => d.ObjectType + " " + d.DocEntry));
            Assert.Matches("^[0-9]{18}$", asn.Rows[0]["SSCC"].ToString());
            Assert.Equal(asn.Rows[0]["SSCC"], asn.Rows[1]["SSCC"]);
            Assert.Equal(asn.Rows[0]["LUID"], asn.Rows[1]["LUID"]);
            // All rows share base type 22, the vendor of PO 1 and GroupBy 1. GroupBy is 1 because
            // IFNULL(MAX(GroupBy), 0) + 1 on an empty PMX_ASND gives 1.
            Assert.Equal("22 1 V100 Vendor", this.Scalar("SELECT group_concat(DISTINCT BaseType || ' ' || GroupBy || ' ' || CardCode || ' ' || CardName) FROM PMX_ASND"));
            // ExpiryDate 20271231 must be stored as the best before date 2027-12-31.
            Assert.Equal(asn.Rows[2]["ItemTransactionalInfoKey"], this.Scalar("SELECT InternalKey FROM PMX_ITRI WHERE ItemCode = 'BATCH' AND BatchNumber = 'B1' AND BestBeforeDate LIKE '2027-12-31%'"));
            // Three units: the generated one, SSCC1 and MASTER1.
            Assert.Equal(3L, this.Scalar("SELECT COUNT(*) FROM PMX_LUID"));
            Assert.Equal("SSCC1 MASTER1", this.Scalar("SELECT l.SSCC || ' ' || m.SSCC FROM PMX_LMLU k JOIN PMX_LUID l ON l.InternalKey = k.LUID JOIN PMX_LUID m ON m.InternalKey = k.MasterLUID"));
            Assert.Equal((long)documents[3].DocEntry, this.Scalar("SELECT d.BaseEntry FROM PMX_SELD d JOIN PMX_SENU s ON s.InternalKey = d.SerialKey WHERE d.BaseType = 'PMX_ASND' AND s.ItemCode = 'SERIAL' AND s.SerialNumber = 'SN1'"));
        }

        [Fact]
        public void PurchaseOrderLinesQueryReturnsTheLinesOfTheGivenDocEntriesOnly()
        {
            // Asks for DocEntries 2 and 3, so PO 1 must not appear. Rows are sorted because the
            // SQL sets no order.
            string sql = SboCommands.GetItemCodeQuantityLineStatusFromPurchaseOrderLines(new List<int> { 2, 3 }, m_conn.DbCultureInfo, m_conn.DbTool);

            DataTable lines = this.Query(sql);

            Assert.Equal(new string[] { "2 0 ITEM 1 V200 Other O", "3 0 ITEM 1 V300 Third O" }, lines.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)).OrderBy(l => l));
        }

        [Fact]
        public void ImportOfAMissingOrEmptyFileFails()
        {
            string missing = Path.Combine(m_folder, "missing.csv");
            string empty = Path.Combine(m_folder, "empty.csv");
            // Whitespace and blank lines count as an empty file.
            File.WriteAllText(empty, " \n\n");

            Assert.Equal("File '" + missing + "' was not found.", Assert.Throws<FensanixException>(() => m_interface.ImportAdvanceShippingNotice(missing, m_conn)).Message);
            Assert.Equal("File is empty !", Assert.ThrowsAny<Exception>(() => m_interface.ImportAdvanceShippingNotice(empty, m_conn)).Message);
        }

        [Theory]
        [InlineData("1,0,ITEM,4,,,,", "Line 3: number of columns (8) doesn't match header (9)")]
        [InlineData("1,1,BATCH,5,B1,2027-12-31,,,", "Line 3, column 6: System.FormatException")]
        [InlineData("1,0,NOPE,1,,,,,", "Itemcode 'NOPE' is not correct.")]
        [InlineData("1,9,ITEM,1,,,,,", "No PO lines found for DocEntry: '1' , LineNum: '9'")]
        [InlineData("1,1,ITEM,1,,,,,", "The ItemCode 'ITEM' does not match to PO line")]
        [InlineData("1,3,ITEM,2,,,,,", "The PO line is not open for DocEntry: '1' , LineNum: '3'")]
        [InlineData("1,1,BATCH,5,,20271231,,,", "Item 'BATCH' has a batch number, but none was provided")]
        [InlineData("1,0,ITEM,1,,,SN9,,", "Item 'ITEM' does not support serial numbers.")]
        [InlineData("1,2,SERIAL,2,,,SN9,,", "The quantity have to be 1")]
        [InlineData("1,0,ITEM,1,,,,SSCC1,MASTER1\n1,0,ITEM,1,,,,SSCC2,SSCC1", "is linked under a master logistic unit")]
        public void ImportOfAFaultyLineFailsAndStoresNothing(string faultyLines, string message)
        {
            string file = this.WriteCsv("1,0,ITEM,4,,,,,", faultyLines);

            Exception exception = Assert.ThrowsAny<Exception>(() => m_interface.ImportAdvanceShippingNotice(file, m_conn));

            Assert.Contains(message, exception.Message);
            // A zero sum shows that the valid first line was rolled back too.
            Assert.Equal(0L, this.Scalar("SELECT (SELECT COUNT(*) FROM PMX_ASND) + (SELECT COUNT(*) FROM PMX_LUID) + (SELECT COUNT(*) FROM PMX_LMLU)"));
        }

        #region Private Methods

        /// <summary>
        /// Always writes asn.csv, so later calls in one test overwrite earlier files.
        /// </summary>
        private string WriteCsv(params string[] lines)
        {
            string file = Path.Combine(m_folder, "asn.csv");
            File.WriteAllLines(file, new string[] { Header }.Concat(lines));
            return file;
        }

        private DataTable Query(string sql)
        {
            using (SqliteCommand command = new SqliteCommand(sql, m_db))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                DataTable table = new DataTable();
                table.Load(reader);
                return table;
            }
        }

        /// <summary>
        /// Returns the first column of the first row. SQLite integers come back as long, hence 3L
        /// and 0L in the asserts.
        /// </summary>
        private object Scalar(string sql)
        {
            return this.Query(sql).Rows[0][0];
        }

        #endregion
    }
}
