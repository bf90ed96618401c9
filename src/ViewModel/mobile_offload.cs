using System;

namespace ValvoLix.ViewModel
{
    /// <summary>
    /// Offload of a consignment, manifest or air waybill, as sent to SaveOffload.
    /// </summary>
    public class mobile_offload
    {
        public string manifest_number { get; set; }
        public string airwaybill_no { get; set; }
        public string consignment_no { get; set; }
        public string remarks { get; set; }
    }
}
