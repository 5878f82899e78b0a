/*
 * Input pairing a model id with a variation family id for a join row.
 */
namespace melneto.Models.Request;

public partial class ModelVariationFamiliesRequest
{
    public long MvfMpId { get; set; }

    public long MvfVfId { get; set; }
}
