/*
 * Plain data holder pairing an awb_id and manifest_id with manifest number, optional piece count
 * and weight text.
 */
using System;

namespace ValvoLix.ViewModel
{
    public class ManifestGrid
    {
        public Int64 awb_id { get; set; }
        public Int64 manifest_id { get; set; }
        public string manifest_number { get; set; }
        public int? no_of_pieces { get; set; }
        public string weight { get; set; }
    }
}
