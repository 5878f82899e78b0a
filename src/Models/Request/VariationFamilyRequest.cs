/*
 * Input for a variation family given as a name and plain value strings.
 */
using System.Collections.Generic;

namespace melneto.Models.Request;

public partial class VariationFamilyRequest
{
    public string VfName { get; set; }

    public List<string> VfvValue { get; set; }
}
