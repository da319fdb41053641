namespace BRIVELIN.Core.Domain;

/// <summary>
/// A call's outcome with the data that it returns.
/// </summary>
public class CallResult<T> : CallResult
{
    public T Data { get; set; } = default!;
}
