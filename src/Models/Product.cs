/*
 * Produced item with a serial number and creation date, belonging to one model through PMpId; it
 * holds its defects and, through join rows, its variation family values.
 */
using System;
using System.Collections.Generic;

namespace melneto.Models;

public partial class Product
{
    public long PId { get; set; }

    public string PSerialNumber { get; set; } = null!;

    public DateTime PCreationDate { get; set; }

    public long PMpId { get; set; }

    public virtual ICollection<Defect> Defects { get; } = new List<Defect>();

    public virtual ICollection<ProductsVariationFamiliesValue> ProductsVariationFamiliesValues { get; } = new List<ProductsVariationFamiliesValue>();

    public virtual Model PMp { get; set; } = null!;
}
