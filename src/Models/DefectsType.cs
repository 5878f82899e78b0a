/*
 * Named defect type with optional R, G, B and A integer values, linked to its defects and models.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace melneto.Models;

public partial class DefectsType
{
    public long DtId { get; set; }

    public string DtName { get; set; } = null!;

    public int? DtR { get; set; }

    public int? DtG { get; set; }

    public int? DtB { get; set; }

    public int? DtA { get; set; }

    /// <summary>
    /// System.Text.Json skips both back-reference collections, so serializing a type does not walk
    /// into its defects or models.
    /// </summary>
    [JsonIgnore]
    public virtual ICollection<Defect> Defects { get; } = new List<Defect>();

    [JsonIgnore]
    public virtual ICollection<ModelsDefectsType> ModelsDefectsTypes { get; } = new List<ModelsDefectsType>();
}
