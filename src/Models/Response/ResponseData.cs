/*
 * Holds one value of any type in Data, set by the constructor.
 */
namespace melneto.Models.Response;

public class ResponseData<T>
{
    public ResponseData(T data)
    {
        Data = data;
    }

    public T Data { get; set; }
}
