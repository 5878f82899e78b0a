/*
 * Search criteria: a required date range plus optional filters for model, a list of products,
 * defect type, defect size and up to three variation family ids. Any optional filter that is left
 * out of the input arrives as null.
 */
using System;
using System.Collections.Generic;

namespace melneto.Models.Request;

public partial class SearchFilterRequest
{
    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }

    public long? ModelID { get; set; }

    public List <long>? ProductID { get; set; }

    public long? TypeDefectID { get; set; }

    public long? SizeDefectID { get; set; }
    
    public long? VariableFamiliyID1 { get; set; }

    public long? VariableFamiliyID2 { get; set; }

    public long? VariableFamiliyID3 { get; set; }
}
