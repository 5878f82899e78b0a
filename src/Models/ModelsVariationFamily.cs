/*
 * Join row linking one model (MvfMpId) to one variation family (MvfVfId), with both navigations.
 */
namespace melneto.Models;

public partial class ModelsVariationFamily
{
    public long MvfId { get; set; }

    public long MvfMpId { get; set; }

    public long MvfVfId { get; set; }

    public virtual Model MvfMp { get; set; } = null!;

    public virtual VariationFamily MvfVf { get; set; } = null!;
}
