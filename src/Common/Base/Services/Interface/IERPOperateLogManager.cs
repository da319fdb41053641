using BRIVELIN.Common.Base.Models.Entitys.OperateLog;

namespace BRIVELIN.Common.Base.Services.Interface;

/// <summary>
/// Writes the operation log.
/// </summary>
public interface IERPOperateLogManager
{
    /// <summary>
    /// Saves the logs, so that each has its id.
    /// </summary>
    void InsertOperateLogs(List<ERPOperateLog> operateLogs);

    /// <summary>
    /// Stores the response and the time of completion.
    /// </summary>
    void OperateLogComplete(long id, string? response);
}
