namespace BRIVELIN.Common.Base.Models.Entitys.OperateLog;

/// <summary>
/// 操作日志模块类型
/// </summary>
public enum EnumOperateLogModuleType
{
    书店POS = 1,
}
