/*
 * One coordinate entry for a defect, as a type string and a coordinates string, linked by DcDId.
 */
namespace melneto.Models;

public partial class DefectsCoordinate
{
    public long DcId { get; set; }

    public string DcType { get; set; } = null!;

    public string DcCoordinates { get; set; } = null!;

    public long DcDId { get; set; }

    public virtual Defect DcD { get; set; } = null!;
}
