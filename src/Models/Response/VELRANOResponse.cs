/*
 * Wraps one value of any type as an answer's Data property.
 */
namespace melneto.Models.Response;

public class VELRANOResponse<T>
{
    public VELRANOResponse(T data)
    {
        Data = data;
    }

    public T Data { get; set; }
}
