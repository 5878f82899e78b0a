/*
 * Named variation family with a VfType string. Its model links and values are skipped by
 * System.Text.Json, so serializing a family emits only VfId, VfName and VfType.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace melneto.Models;

public partial class VariationFamily
{
    public long VfId { get; set; }

    public string VfName { get; set; } = null!;

    public string VfType { get; set; } = null!;

    [JsonIgnore]
    public virtual ICollection<ModelsVariationFamily> ModelsVariationFamilies { get; } = new List<ModelsVariationFamily>();

    [JsonIgnore]
    public virtual ICollection<VariationFamiliesValue> VariationFamiliesValues { get; } = new List<VariationFamiliesValue>();
}
