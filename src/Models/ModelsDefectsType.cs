/*
 * Join row linking one model (MdtMpId) to one defect type (MdtDtId), with both navigations.
 */
namespace melneto.Models;

public partial class ModelsDefectsType
{
    public long MdtId { get; set; }

    public long MdtMpId { get; set; }

    public long MdtDtId { get; set; }

    public virtual DefectsType MdtDt { get; set; } = null!;

    public virtual Model MdtMp { get; set; } = null!;
}
