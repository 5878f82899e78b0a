/*
 * Holds two ids, MdtMpId and MdtDtId, with the same shape as ModelsDefectsTypeRequest.
 */
namespace melneto.Models.Request;

public partial class ModelsVariationFamilyRequest
{
    public long MdtMpId { get; set; }

    public long MdtDtId { get; set; }

}
