/*
 * One value string belonging to a variation family, referenced by products through join rows. Both
 * ids are nullable, so a value can be posted without them, as VariationFamilyPutRequest does.
 */
using System.Collections.Generic;

namespace melneto.Models;

public partial class VariationFamiliesValue
{
    public long? VfvId { get; set; }

    public string VfvValue { get; set; } = null!;

    public long? VfvVfId { get; set; }

    public virtual ICollection<ProductsVariationFamiliesValue> ProductsVariationFamiliesValues { get; } = new List<ProductsVariationFamiliesValue>();

    public virtual VariationFamily VfvVf { get; } = null!;
}
