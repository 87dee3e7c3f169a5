/*
 * Holds one parsed line of an advance shipping notice import, tying a purchase order line to a
 * quantity plus optional batch, best-before, serial and logistic unit codes.
 */
using System;

namespace Fensanix.Sbo.Logex.CYLETIX.DataObjects
{
    /// <summary>
    /// Additional ASN info class
    /// </summary>
    public class PmxAdvanceShippingNoticeInfoCYLETIX
    {
        public int BaseEntry { get; set; }

        public int BaseLine { get; set; }

        public string ItemCode { get; set; }

        public double Quantity { get; set; }

        public string BatchNumber { get; set; }

        public DateTime? BestBeforeDate { get; set; }

        public string SerialNumber { get; set; }

        public string SSCC { get; set; }

        public string MasterSSCC { get; set; }
    }
}
