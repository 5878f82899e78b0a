/*
 * Wraps one value of any type as an answer's Data property.
 */
namespace melneto.Models.Response;

public class Response<T>
{
    public Response(T data)
    {
        Data = data;
    }

    public T Data { get; set; }
}
