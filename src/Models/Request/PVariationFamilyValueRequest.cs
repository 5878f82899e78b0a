/*
 * Input naming a product, a variation family and a variation family value, all by id.
 */
namespace melneto.Models.Request;

public partial class PVariationFamilyValueRequest
{
    public long PvfvPId { get; set; }

    public long PvfvVfId { get; set; }

    public long PvfvVfvId { get; set; }
}
