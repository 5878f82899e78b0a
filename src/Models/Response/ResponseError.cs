/*
 * Holds one value of any type in Message, set by the constructor.
 */
namespace melneto.Models.Response;

public class ResponseError<T>
{
    public ResponseError(T message)
    {
        Message = message;
    }

    public T Message { get; set; }
}
