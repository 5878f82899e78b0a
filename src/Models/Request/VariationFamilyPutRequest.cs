/*
 * Update input for a variation family: a new name and full value entities, whose ids may be null.
 */
using System.Collections.Generic;

namespace melneto.Models.Request;

public partial class VariationFamilyPutRequest
{
    public string VfName { get; set; } = null!;

    public List<VariationFamiliesValue> VfvValue { get; set; }
}
