/*
 * Input for one defect, with the same columns as Defect but without DId and the navigation
 * properties.
 */
using System;

namespace melneto.Models.Request;

public partial class DefectRequest
{
    public DateTime DInspectionDate { get; set; }

    public string? DComment { get; set; }

    public long DDtId { get; set; }

    public long DDsId { get; set; }

    public long DUId { get; set; }

    public long DPId { get; set; }
}
