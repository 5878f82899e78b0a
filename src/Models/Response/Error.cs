/*
 * Wraps one value of any type as an answer's Message property.
 */
namespace melneto.Models.Response;

public class Error<T>
{
    public Error(T message)
    {
        Message = message;
    }

    public T Message { get; set; }
}
