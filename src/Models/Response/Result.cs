/*
 * Holds one value of any type in Data, given to the constructor.
 */
namespace melneto.Models.Response;

public class Result<T>
{
    public Result(T data)
    {
        Data = data;
    }

    public T Data { get; set; }
}
