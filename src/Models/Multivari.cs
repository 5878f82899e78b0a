/*
 * Flat row of a serial number, a defect type string and its defect count.
 */
namespace melneto.Models;

public partial class Multivari
{
    public string SerialNumber { get; set; } = null!;

    public int DefectCount { get; set; }

    public string DefectType { get; set; } = null!;
}
