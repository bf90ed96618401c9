using System;

namespace ValvoLix.ViewModel
{
    /// <summary>
    /// One parcel row of a volumetric booking: pieces and their dimensions in cm.
    /// </summary>
    public class VolumetricGridSelection
    {
        public string consignment_no { get; set; }
        public int NoofPieces { get; set; }
        public decimal Length { get; set; }
        public decimal Width { get; set; }
        public decimal Height { get; set; }
        public string PackageType { get; set; }
    }
}
