/*
 * Writes an operation-log row in two phases around the decorated action. Before the action runs,
 * it captures the user, client IP, full URL, store id and request content, inserts the row, and
 * keeps the same instance in HttpContext.Items. When an object, content or JSON result is about to
 * execute, it reads that instance back, stamps the completion time, and reports the serialized
 * response to OperateLogComplete by the row's id. Results of any other type leave only the
 * first-phase row.
 */
using BRIVELIN.Core.Dependency;
using System.Text;
using Microsoft.Extensions.Primitives;
using BRIVELIN.AspNetCore.Mvc.Extensions;
using BRIVELIN.Common.Base.Models;
using BRIVELIN.Common.Base.Models.Entitys.OperateLog;
using BRIVELIN.Common.Base.Services.Interface;
using Autofac;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace BRIVELIN.Common.Web.Filters;

public class OperateLogAttribute : ActionFilterAttribute
{
    /// <summary>
    /// The Items key that links the two phases; both methods must use the same value.
    /// </summary>
    private const string OPERATE_LOG_KEY = "OperateLog";
    
    /// <summary>
    ///     业务类型
    /// </summary>
    public EnumOperateLogSourceBizType BizType { get; set; }

    /// <summary>
    /// 模块类型
    /// </summary>
    public EnumOperateLogModuleType ModuleType { get; set; }
    
    public override async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        var currentUser = context.HttpContext.CurrentUser();

        var ip = context.HttpContext.GetClientIp();
        var content = "";
        var request = context.HttpContext.Request;
        // For a POST, the raw body is logged and the stream is rewound before and after reading,
        // so the action still sees the full body. Other verbs log the path plus the query string,
        // for example "/api/order" and "?id=5" give "/api/order?id=5".
        if (context.HttpContext.Request.Method.ToLower() == "post")
        {
            var streamReader = new StreamReader(request.Body);
            request.Body.Position = 0;
            content = await streamReader.ReadToEndAsync();
            request.Body.Position = 0;
        }
        else
        {
            content = new StringBuilder().Append(request.Path).Append(request.QueryString).ToString();
        }

        long storeId = 0;
        // The header is tried as given and in lower case. A missing header leaves storeId at 0. A
        // non-numeric value makes long.Parse throw before any row is written.
        if (context.HttpContext.Request.Headers.TryGetValue("BL-SID", out StringValues value) ||
            context.HttpContext.Request.Headers.TryGetValue("BL-SID".ToLower(), out value))
            storeId = long.Parse(value.FirstOrDefault() ?? "0");

        var operateLog = new ERPOperateLog
        {
            action_url = new StringBuilder().Append(request.Scheme).Append("://").Append(request.Host).Append(request.PathBase).Append(request.Path).Append(request.QueryString).ToString(),
            source_biz_type = BizType,
            module_type = ModuleType,
            create_time = DateTime.Now,
            emp_id = currentUser.UserId,
            emp_name = currentUser.UserName,
            source_ip = ip,
            request_content = content,
            source_biz_name = BizType.ToString(),
            store_id = storeId,
        };

 
        using var scope = IocManager.Container.BeginLifetimeScope();
        // The row is inserted before the action runs, so it exists even when the action later
        // fails or produces no loggable result.
        scope.Resolve<IERPOperateLogManager>().InsertOperateLogs(new List<ERPOperateLog> { operateLog });
        // 将 operateLog 存储在 HttpContext 的 Items 中
        context.HttpContext.Items[OPERATE_LOG_KEY] = operateLog;
        await base.OnActionExecutionAsync(context, next);
    }

   
    public override async Task OnResultExecutionAsync(ResultExecutingContext context, ResultExecutionDelegate next)
    {
        // 先保存结果,因为后边过滤器可能会更改结果,导致获取不到显示结果
        // 你可以在这里将结果写入数据库
        var objectResult = context.Result as ObjectResult;
        var contentResult = context.Result as ContentResult;
        var jsonResult = context.Result as JsonResult;
        // Only these three result types give response content; file, status-code or redirect
        // results skip completion.
        if (objectResult != null || contentResult != null || jsonResult != null)
        {
            if (context.HttpContext.Items.TryGetValue(OPERATE_LOG_KEY, out var operateLogObj))
            {
                if (operateLogObj is ERPOperateLog operateLog)
                {
                    operateLog.complete_time = DateTime.Now;

                    // ObjectResult and JsonResult values are serialized with Newtonsoft, while
                    // ContentResult text is stored verbatim. For example,
                    // JsonResult(CallResult.Fail("x")) is stored as its JSON form.
                    if (objectResult != null)
                        operateLog.response_content = Newtonsoft.Json.JsonConvert.SerializeObject(objectResult.Value);
                    else if (contentResult != null)
                        operateLog.response_content = contentResult.Content;
                    else if (jsonResult != null)
                        operateLog.response_content = Newtonsoft.Json.JsonConvert.SerializeObject(jsonResult.Value);

                    // 使用现有的 operateLog，而不是创建一个新的实例
                    using var scope = IocManager.Container.BeginLifetimeScope();
                    // Only the id and the response content are passed on; complete_time is set on
                    // the instance but is not among the arguments.
                    scope.Resolve<IERPOperateLogManager>().OperateLogComplete(operateLog.id, operateLog.response_content);
                }
            }

        }

        await base.OnResultExecutionAsync(context, next);


    }
}
