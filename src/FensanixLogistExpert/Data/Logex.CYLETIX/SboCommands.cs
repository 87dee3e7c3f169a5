/*
 * Builds the text of a SELECT over POR1 rows whose DocEntry is in the given list, left-joined to
 * OPOR on DocEntry to add CardCode and CardName to each line.
 */
using Fensanix.Foundation.Data.DbClient;
using Fensanix.Foundation.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Fensanix.Sbo.Logex.CYLETIX
{
    public static class SboCommands
    {
        /// <summary>
        /// Returns a query for the given docEntries that selects DocEntry, LineNum, Item code, Quantity, CardCode, CardName and Line Status from Purchase Order Lines.
        /// </summary>
        public static string GetItemCodeQuantityLineStatusFromPurchaseOrderLines(List<Int32> docEntries, CultureInfo cultureInfo, DbTool dbTool)
        {
            // The builder comes from dbTool, so how EscTableName and EscTableColumnName quote
            // names depends on that tool.
            DbQueryBuilder builder = dbTool.GetQueryBuilder();
            // The LEFT JOIN keeps a POR1 row even when no OPOR row matches, and CardCode and
            // CardName are then null. The docEntries values are formatted inline with cultureInfo
            // between "( " and " )".
            builder.Select
                   .CRLF
                   .EscTableColumnName("POR1", "DocEntry")
                   .Comma.EscTableColumnName("POR1", "LineNum")
                   .Comma.EscTableColumnName("POR1", "ItemCode")
                   .Comma.EscTableColumnName("POR1", "Quantity")
                   .Comma.EscTableColumnName("OPOR", "CardCode")
                   .Comma.EscTableColumnName("OPOR", "CardName")
                   .Comma.EscTableColumnName("POR1", "LineStatus")
                   .CRLF
                   .From.EscTableName("POR1")
                   .CRLF
                   .LeftJoin.EscTableName("OPOR")
                   .On.EscTableColumnName("OPOR", "DocEntry").Eq.EscTableColumnName("POR1", "DocEntry")
                   .CRLF
                   .Where.EscTableColumnName("POR1", "DocEntry").In.Append("( ").Append(SqlCommandHelper.FormatAndEscapeColumnValue(docEntries, cultureInfo)).Append(" )");

            // Only the SQL text is returned and nothing runs here, so the caller executes it and
            // reads the columns in the order selected above.
            return builder.ToString();
        }
    }
}
