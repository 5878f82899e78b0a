/*
 * Input pairing a model id with a defect type id for a join row.
 */
namespace melneto.Models.Request;

public partial class ModelsDefectsTypeRequest
{

    public long MdtMpId { get; set; }

    public long MdtDtId { get; set; }

}
