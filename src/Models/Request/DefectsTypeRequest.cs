/*
 * Input for a defect type; unlike DefectsType, its R, G, B and A values are non-nullable ints.
 */
namespace melneto.Models.Request;

public partial class DefectsTypeRequest
{
    public string DtName { get; set; } = null!;

    public int DtR { get; set; }

    public int DtG { get; set; }

    public int DtB { get; set; }

    public int DtA { get; set; }
}
