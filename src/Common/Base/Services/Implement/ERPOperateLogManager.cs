/*
 * Writes operation log rows in two steps: each entry is inserted and saved at once so that its id
 * is set, and later the row is completed by that id with the response and the local time.
 */
using BRIVELIN.Common.Base.Models.Entitys.OperateLog;
using BRIVELIN.Common.Base.Services.Interface;
using BRIVELIN.Core.Dependency;
using BRIVELIN.EntityFrameworkCore.Repositories;

namespace BRIVELIN.Common.Base.Services.Implement;

public class ERPOperateLogManager : IERPOperateLogManager, IDependency
{
    private readonly IOtherRepository<ERPOperateLog, long> _operateLogRepository;

    public ERPOperateLogManager(IOtherRepository<ERPOperateLog, long> operateLogRepository)
    {
        _operateLogRepository = operateLogRepository;
    }

    public void InsertOperateLogs(List<ERPOperateLog> operateLogs)
    {
        // With autoSave each entry is committed separately, so if a later insert fails, the
        // earlier rows stay saved.
        operateLogs.ForEach(operateLog => _operateLogRepository.Insert(operateLog, true));
    }

    public void OperateLogComplete(long id, string? response)
    {
        var operateLog = _operateLogRepository.Get(id);
        // An unknown id is ignored, and nothing is written.
        if (operateLog == null)
        {
            return;
        }

        operateLog.response_content = response;
        // Local server time, not UTC.
        operateLog.complete_time = DateTime.Now;
        _operateLogRepository.Update(operateLog, true);
    }
}
