/*
 * Input for a defect size: its name and DsPx value, without an id.
 */
namespace melneto.Models.Request;

public partial class DefectSizeRequest
{
    public string DsName { get; set; } = null!;

    public double DsPx { get; set; }
}
