/*
 * Join row assigning one variation family value (PvfvVfvId) to one product (PvfvPId), with both
 * navigations.
 */
namespace melneto.Models;

public partial class ProductsVariationFamiliesValue
{
    public long PvfvId { get; set; }

    public long PvfvPId { get; set; }

    public long PvfvVfvId { get; set; }

    public virtual Product PvfvP { get; set; } = null!;

    public virtual VariationFamiliesValue PvfvVfv { get; set; } = null!;
}
