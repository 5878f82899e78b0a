/*
 * Named defect size with a numeric DsPx value, and the defects that use this size.
 */
using System.Collections.Generic;

namespace melneto.Models;

public partial class DefectsSize
{
    public long DsId { get; set; }

    public string DsName { get; set; } = null!;

    public double DsPx { get; set; }

    public virtual ICollection<Defect> Defects { get; } = new List<Defect>();
}
