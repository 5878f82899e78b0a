/*
 * Input pairing a product id with a variation family value id.
 */
namespace melneto.Models.Request;

public partial class ProductsVariationFamiliesValuesRequest
{
    public long PvfvPId { get; set; }

    public long PvfvVfvId { get; set; }
}
