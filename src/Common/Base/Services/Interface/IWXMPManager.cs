namespace BRIVELIN.Common.Base.Services.Interface;

/// <summary>
/// WeChat official account messages.
/// </summary>
public interface IWXMPManager
{
    /// <summary>
    /// Pushes a business change template message to one open id, opening the page of the
    /// mini-program with the given app id.
    /// </summary>
    void PushBizChangeTemplateMsg(Guid orgId, string bizName, string openId, string title, string content,
        string? remark, string? miniProgramAppId, string pagePath);
}
