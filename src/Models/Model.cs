/*
 * Product model owned by one user through MpUId, with an optional image as raw bytes; it lists its
 * products and, through join rows, its defect types and variation families.
 */
using System.Collections.Generic;

namespace melneto.Models;

public partial class Model
{
    public long MpId { get; set; }

    public string MpName { get; set; } = null!;

    public byte[]? MpImage { get; set; }

    public long MpUId { get; set; }

    public virtual ICollection<ModelsDefectsType> ModelsDefectsTypes { get; } = new List<ModelsDefectsType>();

    public virtual ICollection<ModelsVariationFamily> ModelsVariationFamilies { get; } = new List<ModelsVariationFamily>();

    public virtual ICollection<Product> Products { get; } = new List<Product>();

    public virtual User MpU { get; set; } = null!;
}
