/*
 * Entity for one recorded defect with its inspection date and optional comment, holding foreign
 * key ids for its type, size, user and product, each with a matching navigation property.
 */
using System;
using System.Collections.Generic;

namespace melneto.Models;

public partial class Defect
{
    public long DId { get; set; }

    public DateTime DInspectionDate { get; set; }

    public string? DComment { get; set; }

    public long DDtId { get; set; }

    public long DDsId { get; set; }

    public long DUId { get; set; }

    public long DPId { get; set; }


    public virtual DefectsSize DDs { get; set; } = null!;

    public virtual DefectsType DDt { get; set; } = null!;

    /// <summary>
    /// Coordinates live in separate rows that point back through DcDId.
    /// </summary>
    public virtual ICollection<DefectsCoordinate> DefectsCoordinates { get; } = new List<DefectsCoordinate>();

    public virtual Product DP { get; set; } = null!;

    public virtual User DU { get; set; } = null!;
}
