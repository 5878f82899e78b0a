/*
 * Simpler search input: a date range and a required model id, with optional defect type and size
 * ids.
 */
using System;

namespace melneto.Models.Request;

public partial class SearchRequest
{
    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }

    public Int64 ModelId { get; set; }

    public Int64? typeDefect{ get; set; }

    public Int64? sizeDefect{ get; set; }
}
