// Stand-in for the WeChat template message push, which can't be sent from here: each message it is
// asked to push is written to the app's log.
using BRIVELIN.Common.Base.Services.Interface;
using BRIVELIN.Core.Dependency;

namespace Example.Stubs;

public class WXMPManager : IWXMPManager, IDependency
{
    private readonly ILogger<WXMPManager> _logger;

    public WXMPManager(ILogger<WXMPManager> logger)
    {
        _logger = logger;
    }

    public void PushBizChangeTemplateMsg(Guid orgId, string bizName, string openId, string title, string content,
        string? remark, string? miniProgramAppId, string pagePath)
    {
        _logger.LogInformation("WeChat template message to {OpenId} of org {OrgId}: {Title} {Content} {Remark} (app {AppId}, page {Page})",
            openId, orgId, title, content, remark, miniProgramAppId, pagePath);
    }
}
