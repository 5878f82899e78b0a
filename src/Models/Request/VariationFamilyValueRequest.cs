/*
 * Carries the same three ids as PVariationFamilyValueRequest: product, variation family and value.
 */
namespace melneto.Models.Request;

public partial class VariationFamilyValueRequest
{

    public long PvfvPId { get; set; }

    public long PvfvVfId { get; set; }

    public long PvfvVfvId { get; set; }
}
