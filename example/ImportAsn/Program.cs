// Example host: does the Fensanix Logist Expert interfacing host's part of loading the CYLETIX extension and importing a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fensanix.Foundation.Data;
using Fensanix.Sbo.Logex.CYLETIX.Extensions.Interfacing;
using Fensanix.Sbo.Logex.Data;
using Fensanix.Sbo.Logex.Data.Extensions.Interfacing;

namespace ImportAsn
{
    public static class Program
    {
        /// <summary>
        /// Imports the ASN files of the folder (second argument) into the company database file (first argument).
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: ImportAsn <company database file> <input folder>");
                return 2;
            }

            PmxDbConnection conn = new PmxDbConnection(args[0]);
            IPmxAdvanceShippingNoticeInterface asnInterface = new PmxAdvanceShippingNoticeInterfaceCYLETIX();
            foreach (string file in asnInterface.GetFiles(args[1]))
            {
                try
                {
                    List<DocumentRef> documents = asnInterface.ImportAdvanceShippingNotice(file, conn);
                    Console.WriteLine("{0} {1}: {2}", PmxAdvanceShippingNoticeInterfaceCYLETIX.IDs.ExtCode, Path.GetFileName(file), string.Join(", ", documents.Select(d => string.Format("{0} {1}", d.ObjectType, d.DocEntry))));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("{0} {1}: error: {2}", PmxAdvanceShippingNoticeInterfaceCYLETIX.IDs.ExtCode, Path.GetFileName(file), ex.Message);
                }
            }
            return 0;
        }
    }
}
