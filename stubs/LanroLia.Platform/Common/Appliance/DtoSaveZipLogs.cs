// Stand-in for the vendor platform: location of a zipped log archive.
using LanroLia.DTO;

namespace LanroLia.Common.DTO.Appliance
{
    /// <summary>Location of a zipped log archive.</summary>
    public class DtoSaveZipLogs : DtoBase
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
    }
}
