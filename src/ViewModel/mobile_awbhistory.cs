/*
 * Three plain data holders with only auto-properties and no logic. One is a wide flat record
 * mixing dates, codes, their matching description texts, and charge values. The other two are
 * grid-row shapes carrying Origin and Destination with rate and charge columns. Nothing here
 * validates, converts or computes, so values are read back exactly as they were set.
 */
using System;

namespace ValvoLix.ViewModel
{
    public  class mobile_awbhistory
    {
        public long airwaybill_id { get; set; }
        public DateTime departure_date { get; set; }
        /// <summary>
        /// arrival_date is nullable so a record can lack it, while departure_date is not and reads
        /// as DateTime.MinValue if never assigned.
        /// </summary>
        public DateTime? arrival_date { get; set; }
        /// <summary>
        /// agent_name is typed long while agent_namedesc holds text, so this field carries a number
        /// and the readable form sits in agent_namedesc.
        /// </summary>
        public long agent_name { get; set; }
        public string agent_address { get; set; }
        public string shipper_name { get; set; }
        public string shipper_address { get; set; }
        public string carrier_name { get; set; }
        public string carrier_number { get; set; }
        public string typecd { get; set; }
        public string origin_code { get; set; }
        public string destination_code { get; set; }
        /// <summary>
        /// Only rate is a decimal; the other amount fields are strings and need parsing before any
        /// arithmetic.
        /// </summary>
        public decimal? rate { get; set; }
        public string basic_amount { get; set; }
        public string gst { get; set; }
        public string other_charges { get; set; }
        public string airway_charge { get; set; }
        /// <summary>
        /// Unlike ManifestGrid's int?, this piece count is non-nullable and defaults to 0 when
        /// unset.
        /// </summary>
        public int no_of_pieces { get; set; }
        public string actual_weight { get; set; }
        public string createby {  get; set; }
        public string updateby { get; set; }
        public string airwaybill_no { get; set; }
        public string total_charge { get; set; }
        public string discount { get; set; }
        public string manifest_number { get; set; }
        public string origindesc { get; set; }
        public string destinationdesc { get; set; }
        public string typedesc { get; set; }
        public string agent_namedesc { get; set; }
        public string status { get; set; }
        public string modeoftransportdesc { get; set; }
        public string chargeable_weight { get; set; }
        public string consignee_name { get; set; }
    }

    /// <summary>
    /// Every rate and charge column is decimal?, so a missing value stays null rather than becoming
    /// zero.
    /// </summary>
    public class DirectTariffDetailsGridSelection
    {
        #region"Property"
        public string Origin { get; set; }
        public string Destination { get; set; }
        public decimal? min { get; set; }
        public decimal? n { get; set; }
        public decimal? C_45 { get; set; }
        public decimal? C_100 { get; set; }
        public decimal? C_250 { get; set; }
        public decimal? C_500 { get; set; }
        public decimal? OtherChargesMinimum { get; set; }
        public decimal? OtherChargesAbove100 { get; set; }
        public decimal? AirlineBillChargeMinimum { get; set; }
        public decimal? AirlineBillChargeAbove100 { get; set; }
        #endregion
    }
    /// <summary>
    /// Rows are keyed by Console_id, with one nullable minimum charge and Net_ssp_rate alongside
    /// Flight_no text.
    /// </summary>
    public class ConsoleTariffDetailsGridSelection
    {
        #region"Property"
        public long Console_id { get; set; }
        public string Agent_name { get; set; }
        public string Origin { get; set; }
        public string Destination { get; set; }
        public decimal? AirlineChargesMin { get; set; }
        public string Flight_no { get; set; }
        public decimal? Net_ssp_rate { get; set; }
        #endregion
    }
}
