/*
 * Tests every controller action over HTTP against real tenant databases and Redis. The class
 * shares one App fixture, so all tests share one tenant. Each test isolates itself through fresh
 * ids from App.Store and NewId. Results are checked in the JSON responses, in the ERP rows read
 * directly, in Redis and in the captured app log.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using BRIVELIN.AspNetCore.Mvc.Extensions;
using BRIVELIN.Common.Base.Models;
using BRIVELIN.Common.Web.Extensions;
using BRIVELIN.Common.Web.Models;
using BRIVELIN.Core.Domain;
using BRIVELIN.EntityFrameworkCore.DbContexts;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace Tests;

/// <summary>
/// One test a job of the library, through the example app, then the rules that the jobs rest on.
/// </summary>
public class JobTests : IClassFixture<App>
{
    /// <summary>
    /// Shared by every test in the class, so nothing may depend on rows made by another test.
    /// </summary>
    private readonly App _app;

    public JobTests(App app)
    {
        _app = app;
    }

    /// <summary>
    /// The enums are sent by name, which model binding parses. The string body is the new request's
    /// key.
    /// </summary>
    private static async Task<string> Create(HttpClient client, long store) =>
        await (await client.PostAsync($"/Create?storeId={store}&module={EnumAuthModule.书店POS}&bizType={EnumAuthBizType.SaleOrderGoodsReturn}&content=return", null)).Content.ReadAsStringAsync();

    /// <summary>
    /// long.Parse throws on the empty 204 body, so this only works for known keys.
    /// </summary>
    private static async Task<long> IdOf(HttpClient client, string key) => long.Parse(await client.GetStringAsync($"/KeyToId?key={key}"));

    private static async Task<JsonElement> Get(HttpClient client, string url) => await client.GetFromJsonAsync<JsonElement>(url);

    private static async Task<JsonElement> Post(HttpClient client, string url, HttpContent? body = null) =>
        await (await client.PostAsync(url, body)).Content.ReadFromJsonAsync<JsonElement>();

    /// <summary>
    /// The property is lower-case because the API's JSON is camelCase.
    /// </summary>
    private static string? Message(JsonElement result) => result.GetProperty("message").GetString();

    /// <summary>
    /// For example, Amount(200) sends {"amount":200}, which SaleReturn's ContinueFunc compares with
    /// 100.
    /// </summary>
    private static StringContent Amount(int amount) => new($"{{\"amount\":{amount}}}", Encoding.UTF8, "application/json");

    /// <summary>
    /// A new store's till user and supervisor, signed in, and a request that the till user created.
    /// </summary>
    private async Task<(long Store, long Till, long Supervisor, HttpClient TillClient, HttpClient SupervisorClient, string Key, long Id)> Request()
    {
        // Store sets up the till user, who has no permission, and the supervisor, whose role holds
        // the POS sale-return menu.
        var (store, till, supervisor) = _app.Store();
        var tillClient = await _app.SignIn(till);
        var key = await Create(tillClient, store);
        // The key must exist before IdOf can turn it into the log id.
        return (store, till, supervisor, tillClient, await _app.SignIn(supervisor), key, await IdOf(tillClient, key));
    }

    /// <summary>
    /// Reads the status straight from the ERP table, bypassing the API.
    /// </summary>
    private EnumAuthBizStatus Status(long id) => _app.Erp<EnumAuthBizStatus>("SELECT auth_status FROM erp_auth_biz_log WHERE id = @id", new { id });

    [Fact]
    public async Task Create_PendingAndPushedToTheSupervisors_OrAuthorizedAtOnce()
    {
        var r = await Request();
        Assert.Equal(EnumAuthBizStatus.待授权, Status(r.Id));
        // The template push goes to the app log, which names the supervisor's open id and the
        // request id.
        Assert.Contains(_app.Log.Lines, line => line.Contains($"open-{r.Supervisor}") && line.Contains($"id={r.Id}"));
        // The key's Redis entry must exist with a TTL between 1 and 1800 seconds.
        Assert.InRange(RedisHelper.Ttl($"auth_code:{r.Key}"), 1, 1800);

        // A request created by a user who holds the permission is authorized at once, with that
        // user recorded as the authorizer.
        var own = await IdOf(r.SupervisorClient, await Create(r.SupervisorClient, r.Store));
        Assert.Equal(EnumAuthBizStatus.已授权, Status(own));
        Assert.Equal(r.Supervisor, _app.Erp<long>("SELECT auth_user_id FROM erp_auth_biz_log WHERE id = @own", new { own }));
    }

    [Fact]
    public async Task Audit_AuthorizesOrRefuses()
    {
        var r = await Request();
        Assert.True((await Post(r.SupervisorClient, $"/Audit?id={r.Id}&status={EnumAuthBizStatus.已授权}")).GetProperty("success").GetBoolean());
        Assert.Equal(EnumAuthBizStatus.已授权, Status(r.Id));
        // Get exposes the entity's snake_case property names, such as auth_status.
        Assert.Equal(EnumAuthBizStatus.已授权, (await Get(r.TillClient, $"/Get?id={r.Id}")).GetProperty("data").GetProperty("auth_status").Deserialize<EnumAuthBizStatus>());

        var refused = await IdOf(r.TillClient, await Create(r.TillClient, r.Store));
        // The reason given with a refusal is stored on the row.
        await Post(r.SupervisorClient, $"/Audit?id={refused}&status={EnumAuthBizStatus.已拒绝}&reason=no");
        Assert.Equal("no", _app.Erp<string>("SELECT reason FROM erp_auth_biz_log WHERE id = @refused AND auth_status = @status", new { refused, status = EnumAuthBizStatus.已拒绝 }));
    }

    [Fact]
    public async Task Audit_RefusedForAnotherStoreNoPermissionHandledOrUnknown()
    {
        var r = await Request();
        // The supervisor of a second, fresh store is refused.
        Assert.Equal("非当前门店账号不可授权", Message(await Post(await _app.SignIn(_app.Store().Supervisor), $"/Audit?id={r.Id}&status={EnumAuthBizStatus.已授权}")));
        // The till user is refused because no role of theirs holds the menu.
        Assert.Equal("当前账号无授权权限", Message(await Post(r.TillClient, $"/Audit?id={r.Id}&status={EnumAuthBizStatus.已授权}")));
        // Neither refused audit changed the status.
        Assert.Equal(EnumAuthBizStatus.待授权, Status(r.Id));

        await Post(r.SupervisorClient, $"/Audit?id={r.Id}&status={EnumAuthBizStatus.已拒绝}");
        // A decided request cannot be audited again, even with the opposite status.
        Assert.Equal("授权请求已处理", Message(await Post(r.SupervisorClient, $"/Audit?id={r.Id}&status={EnumAuthBizStatus.已授权}")));
        // The id -1 never exists, since NewId only yields positive ids.
        Assert.Equal("授权请求已过期或不存在", Message(await Post(r.SupervisorClient, $"/Audit?id=-1&status={EnumAuthBizStatus.已授权}")));
    }

    [Fact]
    public async Task Get_ReturnsTheRequestWithItsKey_UnknownRefused()
    {
        var r = await Request();
        var request = (await Get(r.TillClient, $"/Get?id={r.Id}")).GetProperty("data");
        Assert.Equal((r.Key, r.Store), (request.GetProperty("key").GetString(), request.GetProperty("store_id").GetInt64()));
        Assert.Equal("授权请求已过期或不存在", Message(await Get(r.TillClient, "/Get?id=-1")));
    }

    [Fact]
    public async Task Check_FollowsTheRequest()
    {
        var r = await Request();
        // A pending request answers the polling code.
        Assert.Equal(EnumStateCode.polling, (await Get(r.TillClient, $"/Check?key={r.Key}")).GetProperty("code").Deserialize<EnumStateCode>());
        await Post(r.SupervisorClient, $"/Audit?id={r.Id}&status={EnumAuthBizStatus.已授权}");
        // Once authorized, data holds the authorizer's user id.
        Assert.Equal(r.Supervisor, (await Get(r.TillClient, $"/Check?key={r.Key}")).GetProperty("data").GetInt64());

        var refused = await Create(r.TillClient, r.Store);
        await Post(r.SupervisorClient, $"/Audit?id={await IdOf(r.TillClient, refused)}&status={EnumAuthBizStatus.已拒绝}");
        // A refused request answers the unauthorized code.
        Assert.Equal(EnumStateCode.unauthorized, (await Get(r.TillClient, $"/Check?key={refused}")).GetProperty("code").Deserialize<EnumStateCode>());
    }

    [Fact]
    public async Task Check_RefusesAnotherUserAnotherIpAnEmptyAndAnUnknownKey()
    {
        var r = await Request();
        Assert.Equal("非当前用户的授权请求", Message(await Get(r.SupervisorClient, $"/Check?key={r.Key}")));
        // The same user is signed in again from another forwarded IP, so only the IP differs.
        Assert.Equal("发起授权请求IP发生变化", Message(await Get(await _app.SignIn(r.Till, "10.9.9.9"), $"/Check?key={r.Key}")));
        // An empty key reaches the library as an empty string.
        Assert.Equal("授权代码为空", Message(await Get(r.TillClient, "/Check?key=")));
        Assert.Equal("授权请求已过期", Message(await Get(r.TillClient, "/Check?key=unknown")));
    }

    [Fact]
    public async Task KeyToId_GivesTheLogId_OrNothing()
    {
        var r = await Request();
        Assert.Equal(r.Store, _app.Erp<long>("SELECT store_id FROM erp_auth_biz_log WHERE id = @Id", new { r.Id }));
        // An unknown key gets 204 No Content.
        Assert.Equal(HttpStatusCode.NoContent, (await r.TillClient.GetAsync("/KeyToId?key=unknown")).StatusCode);
    }

    [Fact]
    public async Task BizNo_IsStored_FalseForAnUnknownId()
    {
        var r = await Request();
        // The JSON body is a bare boolean.
        Assert.True((await Post(r.TillClient, $"/BizNo?id={r.Id}&bizNo=R-{r.Id}")).GetBoolean());
        Assert.Equal($"R-{r.Id}", _app.Erp<string>("SELECT biz_no FROM erp_auth_biz_log WHERE id = @Id", new { r.Id }));
        Assert.False((await Post(r.TillClient, "/BizNo?id=-1&bizNo=R")).GetBoolean());
    }

    [Fact]
    public async Task AuthCheck_RunsOncePerAuthorizedCode_AndOnlyWhereContinueFuncHolds()
    {
        var r = await Request();
        // Without the BL-AUTH-CODE header, an amount of 200 is refused.
        Assert.Equal("授权信息不存在", Message(await Post(r.TillClient, "/SaleReturn", Amount(200))));
        // An amount of 50 fails the ContinueFunc, so no code is needed.
        Assert.True((await Post(r.TillClient, "/SaleReturn", Amount(50))).GetProperty("success").GetBoolean());

        await Post(r.SupervisorClient, $"/Audit?id={r.Id}&status={EnumAuthBizStatus.已授权}");
        // The header stays on this client for the rest of the test.
        r.TillClient.DefaultRequestHeaders.Add("BL-AUTH-CODE", r.Key);
        Assert.True((await Post(r.TillClient, "/SaleReturn", Amount(200))).GetProperty("success").GetBoolean());
        // The same authorized code is refused on its second use.
        Assert.Equal("授权请求已被使用", Message(await Post(r.TillClient, "/SaleReturn", Amount(200))));
    }

    [Fact]
    public async Task OperateLog_WritesTheRequestAndCompletesItWithTheResponse()
    {
        var (store, till, _) = _app.Store();
        var tillClient = await _app.SignIn(till, "10.1.2.3");
        // The stored store_id is asserted to equal this header's value.
        tillClient.DefaultRequestHeaders.Add("BL-SID", store.ToString());
        await tillClient.PostAsync("/SaleReturn", Amount(50));
        // emp_id matches only this test's rows, because the till user's id is new.
        var log = _app.Erp<(string Url, long Store, string User, string Ip, string Request, string Response, DateTime? Complete)>(
            "SELECT action_url, store_id, emp_name, source_ip, request_content, response_content, complete_time FROM erp_operate_log WHERE emp_id = @till",
            new { till });
        // action_url holds the full URL, including the test server's host.
        Assert.Equal(("http://localhost/SaleReturn", store, $"u{till}", "10.1.2.3", "{\"amount\":50}"), (log.Url, log.Store, log.User, log.Ip, log.Request));
        // The stored response uses PascalCase names, unlike the API's camelCase JSON.
        Assert.Contains("\"Success\":true", log.Response);
        Assert.NotNull(log.Complete);
    }

    [Fact]
    public async Task AddDbContenxts_GivesTheTenantsDatabases()
    {
        // Starting the server fills AppConst.Configuration, which the contexts read.
        _ = _app.Server;
        var services = new ServiceCollection();
        services.AddDbContenxts();
        using var provider = services.BuildServiceProvider();
        // HttpContextAccessor keeps the context in async-local state shared by all its instances,
        // so the library's accessor sees this user's org.
        new HttpContextAccessor().HttpContext = new DefaultHttpContext
        {
            User = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(HttpContextExtensions.OrgIdClaim, _app.Org.ToString()) }, "test"))
        };
        using var scope = provider.CreateScope();
        var main = scope.ServiceProvider.GetRequiredService<EfCoreDbContext>();
        // The fresh collection lacks the host's MariaDB override, so the library's own provider is
        // checked. The connection string is only compared, and no connection to SQL Server is
        // made.
        Assert.Equal("Microsoft.EntityFrameworkCore.SqlServer", main.Database.ProviderName);
        Assert.Equal(AppConst.SQLServerConnectionString(_app.Org), main.Database.GetConnectionString());
        // The ERP context actually connects to this tenant's database.
        Assert.True(await scope.ServiceProvider.GetRequiredService<EfCoreOtherDbContext>().Database.CanConnectAsync());
    }

    [Fact]
    public async Task AddCSRedisClient_GivesEachRequestOfATenantAWorkingClient()
    {
        var client = await _app.SignIn(_app.NewId());
        Assert.Equal("授权请求已过期", Message(await Get(client, "/Check?key=unknown")));
        // A second request by the same tenant also gets an answer, so a client still works after
        // the first request ends.
        Assert.Equal("授权请求已过期", Message(await Get(client, "/Check?key=unknown")));
    }
}
