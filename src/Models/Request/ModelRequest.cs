/*
 * Form input for a model: its name, an optional uploaded image file, an owner id, and the
 * variation families and defect types to attach.
 */
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;

namespace melneto.Models.Request;

public partial class ModelRequest
{
    public string MpName { get; set; } = null!;

    public IFormFile? MpImage { get; set; }

    public long? MpUId { get; set; }

    public List<VariationFamily> VariationF { get; set; }
    public List<DefectsType> DefectT { get; set; }

}
