/*
 * Input carrying a single serial number string.
 */
namespace melneto.Models.Request;

public partial class MultivariRequest
{
    public string SerialNumber { get; set; } = null!;
}
