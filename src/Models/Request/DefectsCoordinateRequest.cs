/*
 * Input for one coordinate row: type, coordinate string and owning defect id.
 */
namespace melneto.Models.Request;

public partial class DefectsCoordinateRequest
{
    public string DcType { get; set; } = null!;

    public string DcCoordinates { get; set; } = null!;

    public long DcDId { get; set; }
}
