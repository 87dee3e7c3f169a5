/*
 * Imports advance shipping notices from comma-separated files and books one ASN record per data
 * row against open purchase order lines. ImportAdvanceShippingNotice checks that the file exists.
 * ImportAdvanceShippingNoticeCSV parses the header and the rows by fixed column position into info
 * objects. MakeASNBookingFromInfoList then checks every row against cached item data and the
 * queried PO lines before adding records. All records, logistic units, master unit links and
 * serial links for one file are written inside a single transaction scope, which is completed only
 * after every row succeeds.
 */
using Fensanix.Foundation;
using Fensanix.Foundation.Data;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.DataObjects;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Sbo.Logex.Data;
using Fensanix.Sbo.Logex.Data.BusinessObjects;
using Fensanix.Sbo.Logex.Data.DataObjects;
using Fensanix.Sbo.Logex.Data.Extensions.Interfacing;
using Fensanix.Sbo.Logex.Data.Providers;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Fensanix.Foundation.Collections;
using System.Reflection;
using Fensanix.Sbo.Logex.CYLETIX.DataObjects;
using System.Transactions;
using Fensanix.Foundation.Data.Sbo;

namespace Fensanix.Sbo.Logex.CYLETIX.Extensions.Interfacing
{
    /// <summary>
    /// GetFiles lists candidate inputs, and ImportAdvanceShippingNotice books one file, returning
    /// one document reference per created ASN record.
    /// </summary>
    public class PmxAdvanceShippingNoticeInterfaceCYLETIX : IPmxAdvanceShippingNoticeInterface
    {
        #region Private Static Members
        private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region IPmxAdvanceShippingNoticeInterface Members

        /// <summary>
        /// Returns the csv files in the given folder
        /// </summary>
        /// <param name="inputPath">Input folder path</param>
        public string[] GetFiles(string inputPath)
        {
            // Directory.GetFiles searches only the top folder and throws if the folder does not
            // exist; a three-letter extension pattern also matches longer extensions starting with
            // csv.
            List<string> files = new List<string>();
            files.AddRange(Directory.GetFiles(inputPath, "*.csv"));


            return files.ToArray();

        }

        public List<DocumentRef> ImportAdvanceShippingNotice(string filePath, PmxDbConnection conn)
        {
            List<DocumentRef> dRefs = null;

            // Checking existence first gives a file-not-found error instead of a read failure
            // during parsing.
            if (!File.Exists(filePath))
            {
                throw new FensanixException(FensanixErrors.FileNotFound(s_log, filePath));
            }

            try
            {
                dRefs = this.ImportAdvanceShippingNoticeCSV(filePath, conn);
            }
            catch (Exception ex)
            {
                // The full exception is logged here, while the parsing method already logged its
                // message, so one failure appears twice in the log.
                s_log.Error(ex);
                throw ex;
            }
            return dRefs;

        }

        private List<DocumentRef> ImportAdvanceShippingNoticeCSV(string filePath, PmxDbConnection conn)
        {

            try
            {
                // Maps each header name to its index; only its Count is used later, as the number
                // of fields every data row must have.
                Dictionary<string, int> CSVHeader = new Dictionary<string, int>();
                string[] CSVValues = null;
                string[] lines = File.ReadAllLines(filePath);
                // Both loops share this index: the header loop leaves it on the header line, and
                // the data loop pre-increments to resume on the line after it.
                int i = -1;
                
                while (++i < lines.Length)
                {
                    // Leading blank or whitespace-only lines are skipped, and the first non-blank
                    // line is taken as the header.
                    if (!string.IsNullOrEmpty(lines[i].Trim()))
                    {
                        CSVValues = lines[i].Split(new string[] { "\",\"", "','", "\";\"", "';'" }, StringSplitOptions.None);

                        if (CSVValues.Length < 1)
                        {
                            break;
                        }
                        // The header that is kept is the line split on the single separator
                        // character from Defs; quotes are removed afterwards by trimming.
                        CSVValues = lines[i].Split(new char[] { Defs.FIELDSEPERATOR });
                        break;
                    }
                }

                if (CSVValues == null)
                {
                    throw new Exception("File is empty !");
                }

                for (int j = 0; j < CSVValues.Length; j++)
                {
                    // Strips spaces, tabs and double or single quotes from both ends, so a cell
                    // holding ItemCode wrapped in quotes becomes ItemCode.
                    CSVValues[j] = CSVValues[j].Trim(new char[] { ' ', '\t', '"', '\'' });
                    // Dictionary.Add throws on a repeated name, so two header cells that trim to
                    // the same text reject the file.
                    CSVHeader.Add(CSVValues[j], j);
                }

                List<PmxAdvanceShippingNoticeInfoCYLETIX> poLineInfos = new List<PmxAdvanceShippingNoticeInfoCYLETIX>();

                while (++i < lines.Length)
                {
                    // One-based column counter for the error message, bumped after each field is
                    // read: after three fields it is 4, so a quantity that cannot be converted is
                    // reported as column 4.
                    int j = 1;

                    try
                    {
                        PmxAdvanceShippingNoticeInfoCYLETIX asnInfo = new PmxAdvanceShippingNoticeInfoCYLETIX();

                        // Blank lines among the data are skipped but still count toward the
                        // reported line numbers.
                        if (string.IsNullOrEmpty(lines[i].Trim()))
                        {
                            continue;
                        }
                        CSVValues = lines[i].Split(new string[] { "\",", "\",\"" , ",\"", "','", "\";\"", "';'" }, StringSplitOptions.None);
                        if (CSVValues.Length >= 1)
                        {
                            // As with the header, the fields actually used come from splitting on
                            // the Defs separator character.
                            CSVValues = lines[i].Split(new char[] { Defs.FIELDSEPERATOR });
                        }

                        // A row must have exactly as many fields as the header; with a nine-field
                        // header, a row of eight or ten fields is rejected, reported with its
                        // one-based file line number.
                        if (CSVValues.Length != CSVHeader.Count)
                        {
                            throw new Exception(string.Format("Line {0}: number of columns ({1}) doesn't match header ({2})", i + 1, CSVValues.Length, CSVHeader.Count));
                        }

                        for (int k = 0; k < CSVHeader.Count; k++)
                        {
                            CSVValues[k] = CSVValues[k].Trim(new char[] { ' ', '\t', '"', '\'' });
                        }

                        // Fields are read by the fixed indexes in Defs.Positions, not by header
                        // name, so the header text itself is never checked.
                        asnInfo.BaseEntry = Convertor.ConvertToInt32(CSVValues[Defs.Positions.PO_NUMBER_COL_NAME]);
                        j++;
                        asnInfo.BaseLine = Convertor.ConvertToInt32(CSVValues[Defs.Positions.PO_LINE_COL_NAME]);
                        j++;
                        asnInfo.ItemCode = CSVValues[Defs.Positions.ITEM_CODE_COL_NAME];
                        j++;
                        asnInfo.Quantity = Convertor.ConvertToDouble(CSVValues[Defs.Positions.QUANTITY_COL_NAME]);
                        j++;
                        // An empty batch field becomes null, which later checks treat as no batch
                        // given.
                        asnInfo.BatchNumber = string.IsNullOrEmpty(CSVValues[Defs.Positions.BATCH_LOT_COL_NAME]) ? null : CSVValues[Defs.Positions.BATCH_LOT_COL_NAME];
                        j++;

                        // An empty expiry field gives no best-before date; otherwise the value
                        // must match yyyyMMdd exactly, parsed with the current culture because the
                        // provider is null, or ParseExact throws.
                        asnInfo.BestBeforeDate = string.IsNullOrEmpty(CSVValues[Defs.Positions.EXPIRY_DATE_COL_NAME]) ? null : DateTime.ParseExact(CSVValues[Defs.Positions.EXPIRY_DATE_COL_NAME], Defs.DateTimeFormat, null);
                        j++;

                        // Serial number, SSCC and master SSCC stay as trimmed strings, possibly
                        // empty; the booking step tests them for emptiness.
                        asnInfo.SerialNumber = CSVValues[Defs.Positions.SERIAL_NUMBER_COL_NAME];
                        j++;

                        asnInfo.SSCC = CSVValues[Defs.Positions.SSCC_COL_NAME];
                        j++;

                        asnInfo.MasterSSCC = CSVValues[Defs.Positions.MASTER_SSCC_COL_NAME];

                        poLineInfos.Add(asnInfo);

                    }
                    catch (Exception ex)
                    {
                        // Any failure in a row, including the field-count check, is rewrapped with
                        // the file line, the column counter and the inner exception's full text,
                        // so the first bad row stops parsing.
                        throw new Exception(string.Format("Line {0}, column {1}: {2}", i + 1, j, ex.ToString()));
                    }
                }


                // All rows are parsed before anything is booked, and this path always requests the
                // item-data consistency check.
                return this.MakeASNBookingFromInfoList(poLineInfos, conn, true);
            }
            catch (Exception ex)
            {
                // Only the message is logged here before the exception goes back to
                // ImportAdvanceShippingNotice.
                s_log.Error(ex.Message);
                throw ex;
            }
        }


        /// <summary>
        /// Create ASN from csv info. Import the file to a given Purchase Order document. (different PO docentries can be added to the csv file)
        /// </summary>
        /// <param name="asnInfos">list of lines with information that has to be added to the document</param>
        private List<DocumentRef> MakeASNBookingFromInfoList(List<PmxAdvanceShippingNoticeInfoCYLETIX> asnInfos, PmxDbConnection conn, bool checkOnItriCorrectness)
        {
            // Gets one PMX_ASND reference per input row, in input order, returned only after every
            // row is booked.
            List<DocumentRef> documentRefs = new List<DocumentRef>();

            // Every write below runs inside this scope; if an exception escapes before Complete,
            // disposing the scope rolls back the ambient transaction instead of committing it.
            using (TransactionScope ts = PmxDbConnection.GetNewTransactionScope())
            {
                PmxAdvanceShippingNoticeProvider asndProvider = new PmxAdvanceShippingNoticeProvider(conn);
                PmxAdvanceShippingNoticeProvider asndByGroupProvider = new PmxAdvanceShippingNoticeProvider(conn);
                PmxItemAllConnectionsProvider itemProvider = new PmxItemAllConnectionsProvider(conn);
                PmxItemTransactionalInfoProvider itriProvider = new PmxItemTransactionalInfoProvider(conn);
                PmxLogisticUnitIDProvider luidProvider = new PmxLogisticUnitIDProvider(conn);
                PmxSerialNumberProvider serialProvider = new PmxSerialNumberProvider(conn);
                PmxSerialNumberLinkToDocumentProvider serialLinkProvider = new PmxSerialNumberLinkToDocumentProvider(conn);
                PmxLinkMasterLUIDProvider linkMasterLUIDProvider = new PmxLinkMasterLUIDProvider(conn);
                // Item master data is fetched once for the distinct item codes of all rows and
                // then looked up per row; a code absent from the result is reported as incorrect.
                Dictionary<string, PmxItemInfo> existingItems = itemProvider.GetCachedItemInfoInDictionary(asnInfos.Select(a => a.ItemCode).Distinct().ToList());

                // One query covers every distinct PO document entry in the file and supplies item
                // code, line status and business partner for each PO line.
                string poLinesQuery = SboCommands.GetItemCodeQuantityLineStatusFromPurchaseOrderLines(asnInfos.Select(a => a.BaseEntry).Distinct().ToList(), conn.DbCultureInfo, conn.DbTool);

                
                DataSet dataSet = null;
                using (ISboRecordset poLinesRS = SboRecordsetHelper.RunQuery(s_log, poLinesQuery, conn))
                {
                    // Only an entirely empty result fails here; a row whose entry or line is
                    // absent is caught by the per-row Select below.
                    if (poLinesRS.RecordCount == 0) // one PO line must be found
                    {
                        throw new FensanixException(string.Format("No PurchaseOrder lines found. The query was: {0}", poLinesQuery));
                    }

                    // The recordset is copied into a DataSet so it can still be filtered per row
                    // after the recordset is disposed.
                    dataSet = SboRecordsetHelper.ConvertRecordsetToDataSet(s_log, poLinesRS);
                    
                }


                // Every ASN record created from this file gets this one group id.
                int groupById = asndByGroupProvider.GetNextGroupById();

                // Holds the unit generated for rows without an SSCC; it is created at most once
                // per file, so all such rows share one logistic unit.
                int? luidNotProvided = null;
                string generatedSSCC = null;
                // Records the SSCC and master SSCC pairs already linked in this run, so each link
                // row is added once.
                PmxDictionary<string, string> MasterSSCCLinks = new PmxDictionary<string, string>();
                // Caches the LUID for each SSCC or master SSCC resolved in this run, including the
                // generated one, so a repeated code reuses its unit.
                PmxDictionary<string, int?> SSCCLUIDs = new PmxDictionary<string, int?>();
                foreach (PmxAdvanceShippingNoticeInfoCYLETIX asnInfo in asnInfos)
                {
                    int? itemTransactionalInfoKey = null;
                    DocumentRef asnDocRef = null;

                    if (String.IsNullOrEmpty(asnInfo.ItemCode))
                    {
                        throw new FensanixException("Missing Itemcode.");
                    }

                    if (!existingItems.ContainsKey(asnInfo.ItemCode))
                    {
                        throw new FensanixException(string.Format("Itemcode '{0}' is not correct.", asnInfo.ItemCode));
                    }

                    // DataTable.Select filter on DocEntry and LineNum with both values quoted;
                    // only the first match is used for the later checks and for the business
                    // partner fields.
                    DataRow[] result = dataSet.Tables[0].Select(string.Format("{0} = '{1}' AND {2} = '{3}'", "DocEntry", asnInfo.BaseEntry, "LineNum", asnInfo.BaseLine));
                    if (result.Length < 1)
                    {
                        throw new FensanixException(string.Format("No PO lines found for DocEntry: '{0}' , LineNum: '{1}' , ItemCode: '{2}'.", asnInfo.BaseEntry, asnInfo.BaseLine, asnInfo.ItemCode));
                    }
                    if (result[0]["ItemCode"].ToString() != asnInfo.ItemCode)
                    {
                        throw new FensanixException(string.Format("The ItemCode '{0}' does not match to PO line where DocEntry: '{1}' , LineNum: '{2}' , ItemCode: '{3}'.", asnInfo.ItemCode, asnInfo.BaseEntry, asnInfo.BaseLine, result[0]["ItemCode"].ToString()));
                    }
                    // The PO line status must be O; any other value rejects the file.
                    if (result[0]["LineStatus"].ToString() != "O")
                    {
                        throw new FensanixException(string.Format("The PO line is not open for DocEntry: '{0}' , LineNum: '{1}' , ItemCode: '{2}'.", asnInfo.BaseEntry, asnInfo.BaseLine, asnInfo.ItemCode));
                    }

                    PmxItemInfo itemInfo = existingItems[asnInfo.ItemCode];

                    // Always true on the CSV path, so batch and best-before presence must agree
                    // with the item flags before the row writes anything.
                    if (checkOnItriCorrectness)
                    {
                        CheckIfItriDataIsCorrect(asnInfo, itemInfo);
                    }

                    // A transactional info key is resolved only for a batch on a batch-managed
                    // item or a best-before date on an item that uses one; an existing key is
                    // reused, otherwise one is created.
                    if ((!string.IsNullOrEmpty(asnInfo.BatchNumber) && itemInfo.HasBatchnumber) || (asnInfo.BestBeforeDate.HasValue && itemInfo.HasBestBeforeDate))
                    {
                        itemTransactionalInfoKey = itriProvider.GetItemTransactionalInfoKey(asnInfo.ItemCode, asnInfo.BatchNumber, null, asnInfo.BestBeforeDate);
                        if (!itemTransactionalInfoKey.HasValue)
                        {
                            itemTransactionalInfoKey = itriProvider.GetCreateItemTransactionalInfoKey(asnInfo.ItemCode, asnInfo.BatchNumber, null, asnInfo.BestBeforeDate);
                        }
                    }

                    if (!string.IsNullOrEmpty(asnInfo.SerialNumber))
                    {
                        if (!itemInfo.HasSAPSerialNumber && !itemInfo.HasSerialNumber)
                        {
                            throw new FensanixException(FensanixErrors.ItemDoesNotSupportSerialNumbers(s_log, asnInfo.ItemCode));

                        }
                        // A serial row must have quantity 1 after integer conversion, since each
                        // row's serial is linked to that row's single ASN record.
                        if (Convertor.ConvertToInt32(asnInfo.Quantity) != 1)
                        {
                            throw new FensanixException(String.Format("The quantity have to be 1 on line where DocEntry: '{0}' , LineNum: '{1}' , ItemCode: '{2}' , Quantity: {3} , SerialNum: '{4}'.", asnInfo.BaseEntry, asnInfo.BaseLine, asnInfo.ItemCode, asnInfo.Quantity, asnInfo.SerialNumber));
                        }
                    }


                    // Each row becomes its own ASN record pointing at the PO entry and line, with
                    // the file quantity and the business partner copied from the matched PO row.
                    using (PmxAdvanceShippingNotice poLineAdvanceShippingNotice = asndProvider.GetNewBO())
                    {
                        poLineAdvanceShippingNotice.BaseType = "22";
                        poLineAdvanceShippingNotice.BaseEntry = asnInfo.BaseEntry;
                        poLineAdvanceShippingNotice.BaseLine = asnInfo.BaseLine;
                        poLineAdvanceShippingNotice.ItemCode = asnInfo.ItemCode;
                        poLineAdvanceShippingNotice.InventoryQuantity = asnInfo.Quantity;

                        poLineAdvanceShippingNotice.GroupBy = groupById;
                        poLineAdvanceShippingNotice.CardCode = result[0]["CardCode"].ToString();
                        poLineAdvanceShippingNotice.CardName = result[0]["CardName"].ToString();

                        // Example: with three rows without an SSCC, the first row generates a
                        // unit, and the second and third reuse its LUID and SSCC.
                        if (String.IsNullOrEmpty(asnInfo.SSCC))
                        {
                            if (!luidNotProvided.HasValue)
                            {
                                luidNotProvided = luidProvider.GenerateNewLogisticUnitSSCC(null, out generatedSSCC);
                                SSCCLUIDs.Add(generatedSSCC, luidNotProvided);
                            }

                            poLineAdvanceShippingNotice.LUID = luidNotProvided;
                            poLineAdvanceShippingNotice.SSCC = generatedSSCC;
                        }
                        else
                        {
                            // The provider resolves or creates the unit only the first time a
                            // given SSCC appears; later rows take the cached LUID.
                            if (SSCCLUIDs.ContainsKey(asnInfo.SSCC))
                            {
                                poLineAdvanceShippingNotice.LUID = SSCCLUIDs[asnInfo.SSCC];
                            }
                            else
                            {
                                poLineAdvanceShippingNotice.LUID = luidProvider.GetCreateLUID(asnInfo.SSCC);
                                SSCCLUIDs.Add(asnInfo.SSCC, poLineAdvanceShippingNotice.LUID);
                            }
                            poLineAdvanceShippingNotice.SSCC = asnInfo.SSCC;
                        }

                        if (!String.IsNullOrEmpty(asnInfo.MasterSSCC))
                        {
                            // Master SSCCs share the cache with ordinary SSCCs, so a code used as
                            // an SSCC on one row and as a master on another maps to one LUID.
                            if (SSCCLUIDs.ContainsKey(asnInfo.MasterSSCC))
                            {
                                poLineAdvanceShippingNotice.MasterLUID = SSCCLUIDs[asnInfo.MasterSSCC];
                            }
                            else
                            {
                                poLineAdvanceShippingNotice.MasterLUID = luidProvider.GetCreateLUID(asnInfo.MasterSSCC);
                                SSCCLUIDs.Add(asnInfo.MasterSSCC, poLineAdvanceShippingNotice.MasterLUID);
                            }

                            poLineAdvanceShippingNotice.MasterSSCC = asnInfo.MasterSSCC;
                            // The master unit is validated only the first time it appears as a
                            // master in this run.
                            if (!MasterSSCCLinks.ContainsValue(asnInfo.MasterSSCC))
                            {
                                luidProvider.CheckIfLuidIsValidMasterLuid(Convert.ToInt32(poLineAdvanceShippingNotice.MasterLUID));
                            }
                            if (!MasterSSCCLinks.Contains(new KeyValuePair<string, string>(poLineAdvanceShippingNotice.SSCC, poLineAdvanceShippingNotice.MasterSSCC)))
                            {
                                // Stores the link between this row's unit and its master unit,
                                // converting both nullable LUIDs to int.
                                using (PmxLinkMasterLUID pllm = linkMasterLUIDProvider.GetNewBO())
                                {
                                    pllm.LUID = Convert.ToInt32(poLineAdvanceShippingNotice.LUID);
                                    pllm.MasterLUID = Convert.ToInt32(poLineAdvanceShippingNotice.MasterLUID);
                                    linkMasterLUIDProvider.AddBO(pllm);
                                }
                                MasterSSCCLinks.Add(poLineAdvanceShippingNotice.SSCC, poLineAdvanceShippingNotice.MasterSSCC);
                            }

                        }


                        if (itemTransactionalInfoKey.HasValue) { poLineAdvanceShippingNotice.ItemTransactionalInfoKey = itemTransactionalInfoKey; }

                        // The key returned by AddBO becomes the DocEntry of the PMX_ASND reference
                        // collected for the caller.
                        asnDocRef = new DocumentRef("PMX_ASND", Convert.ToInt32(asndProvider.AddBO(poLineAdvanceShippingNotice)));

                        documentRefs.Add(asnDocRef);

                        // The serial link is attached to the whole ASN record with no base line,
                        // and the serial key is found or created from the item, the serial number
                        // and the transactional info key.
                        if (!string.IsNullOrEmpty(asnInfo.SerialNumber))
                        {
                            using (PmxSerialNumberLinkToDocument asnSerialNumber = serialLinkProvider.GetNewBO())
                            {
                                asnSerialNumber.BaseEntry = asnDocRef.DocEntry;
                                asnSerialNumber.BaseLine = null;
                                asnSerialNumber.BaseType = "PMX_ASND";
                                asnSerialNumber.SerialKey = serialProvider.GetCreateSerialNumberKey(asnInfo.ItemCode, asnInfo.SerialNumber, itemTransactionalInfoKey);
                                serialLinkProvider.AddBO(asnSerialNumber);
                            }
                        }
                    }
                }
                // Reached only after every row is booked, this marks the scope to commit when it
                // is disposed.
                ts.Complete();
            }

            return documentRefs;
        }

        /// <summary>
        /// Check if the given asnInfo has the necessary Data in item master data, and throws exception if we should provide for example Batch number
        /// but the item does not process one.
        /// </summary>
        /// <param name="asnInfo">Asn info object</param>
        /// <param name="itemInfo">Item inf. object</param>
        private static void CheckIfItriDataIsCorrect(PmxAdvanceShippingNoticeInfoCYLETIX asnInfo, PmxItemInfo itemInfo)
        {

            // Rejects the row when batch or best-before presence disagrees with the item flags in
            // either direction, or whenever the item uses a second batch number, since the file
            // has no field for one; each case throws its own error, tested in the order batch,
            // second batch, best-before.
            if ((String.IsNullOrEmpty(asnInfo.BatchNumber) && itemInfo.HasBatchnumber) ||
                (!String.IsNullOrEmpty(asnInfo.BatchNumber) && !itemInfo.HasBatchnumber) ||
                itemInfo.HasSecondBatchNumber ||
                (!asnInfo.BestBeforeDate.HasValue && itemInfo.HasBestBeforeDate) ||
                (asnInfo.BestBeforeDate.HasValue && !itemInfo.HasBestBeforeDate))
            {

                if (String.IsNullOrEmpty(asnInfo.BatchNumber) && itemInfo.HasBatchnumber)
                {
                    throw new FensanixException(FensanixErrors.ItemHasBatchnumberNoBatchnumberProvided(s_log, asnInfo.ItemCode, "PMX_ASND").ToString());
                }
                else if (!String.IsNullOrEmpty(asnInfo.BatchNumber) && !itemInfo.HasBatchnumber)
                {
                    throw new FensanixException(FensanixErrors.ItemHasNoBatchnumberBatchnumberProvided(s_log, asnInfo.ItemCode, "PMX_ASND").ToString());
                }
                else if (itemInfo.HasSecondBatchNumber)
                {
                    throw new FensanixException(FensanixErrors.ItemHasInternalBatchnumberNoInternalBatchnumberProvided(s_log, asnInfo.ItemCode, "PMX_ASND").ToString());
                }
                else if (!asnInfo.BestBeforeDate.HasValue && itemInfo.HasBestBeforeDate)
                {
                    throw new FensanixException(FensanixErrors.ItemHasBBDNoBBDProvided(s_log, asnInfo.ItemCode, "PMX_ASND").ToString());
                }
                else if (asnInfo.BestBeforeDate.HasValue && !itemInfo.HasBestBeforeDate)
                {
                    throw new FensanixException(FensanixErrors.ItemHasNoBBDBBDProvided(s_log, asnInfo.ItemCode, "PMX_ASND").ToString());
                }
                throw new FensanixException(FensanixErrors.ItriShouldBeSetForItem(s_log, asnInfo.ItemCode, "PMX_ASND").ToString());

            }
        }


        public static class IDs
        {
            public const string ExtCode = "CYLETIX_ASN";
        }

        /// <summary>
        /// Settings for the CSV layout: the separator that splits each line and the exact date
        /// format of the expiry field.
        /// </summary>
        public static class Defs
        {
            public const char FIELDSEPERATOR = ',';
            public const String DateTimeFormat = "yyyyMMdd";

            /// <summary>
            /// CYLETIX interface csv file encoding
            /// </summary>
            public static Encoding CYLETIXFileEncoding = Encoding.UTF8;

            /// <summary>
            /// Zero-based field indexes for each data row; the highest is 8, so a row needs at
            /// least nine fields, and any extra header columns only add fields that are never read.
            /// </summary>
            public static class Positions
            {
                // 0 PO Number (DocEntry)
                public const int PO_NUMBER_COL_NAME = 0;

                // 1 PO Line number (LineNum)
                public const int PO_LINE_COL_NAME = 1;

                // 2 Item code
                public const int ITEM_CODE_COL_NAME = 2;

                // 3 Quantity
                public const int QUANTITY_COL_NAME = 3;

                // 4 Batch/Lot number
                public const int BATCH_LOT_COL_NAME = 4;

                // 5 Expiry date
                public const int EXPIRY_DATE_COL_NAME = 5;

                //6 Serial Number header
                public const int SERIAL_NUMBER_COL_NAME = 6;

                //7 SSCC
                public const int SSCC_COL_NAME = 7;
                //8 MasterSSCC
                public const int MASTER_SSCC_COL_NAME = 8;
            }
        }
        #endregion
    }
}
