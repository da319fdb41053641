namespace BRIVELIN.Core.Domain;

/// <summary>
/// The outcome of a call: whether it succeeded, a message and a state code.
/// </summary>
public class CallResult
{
    public bool Success { get; set; }

    public string? Message { get; set; }

    public EnumStateCode Code { get; set; }

    public static CallResult Ok() => new() { Success = true, Code = EnumStateCode.success };

    public static CallResult<T> Ok<T>(T data, string? message = null) =>
        new() { Success = true, Code = EnumStateCode.success, Data = data, Message = message };

    public static CallResult Fail(string? message, EnumStateCode code = EnumStateCode.fail) =>
        new() { Message = message, Code = code };

    public static CallResult<T> Fail<T>(string? message, EnumStateCode code = EnumStateCode.fail) =>
        new() { Message = message, Code = code };
}
