using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using BRIVELIN.Common.Base.Models;
using BRIVELIN.Common.Web.Models;
using Dapper;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Logging;
using MySqlConnector;

namespace Tests;

/// <summary>
/// The example app over the services that the README's test command starts. Each test makes its
/// rows under new ids, in one tenant of this run's own.
/// </summary>
public class App : WebApplicationFactory<Program>
{
    public readonly Guid Org = Guid.NewGuid();
    public readonly LogSink Log = new();
    private long _lastId = Random.Shared.NextInt64(1, 1L << 40) * 1000;

    public long NewId() => Interlocked.Increment(ref _lastId);

    protected override void ConfigureWebHost(IWebHostBuilder builder) =>
        builder.ConfigureLogging(logging => logging.AddProvider(Log));

    /// <summary>
    /// A client signed in as the user, its requests coming from the IP.
    /// </summary>
    public async Task<HttpClient> SignIn(long userId, string ip = "10.0.0.1")
    {
        var client = CreateClient();
        var token = await client.PostAsync($"/signin?userId={userId}&userName=u{userId}&orgId={Org}", null);
        var accessToken = (await token.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("accessToken").GetString();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        client.DefaultRequestHeaders.Add("X-Forwarded-For", ip);
        return client;
    }

    /// <summary>
    /// A store with a till user and a supervisor whose role holds the menu of sale returns on the POS.
    /// </summary>
    public (long Store, long Till, long Supervisor) Store()
    {
        _ = Server;
        long store = NewId(), till = NewId(), supervisor = NewId(), role = NewId(), menu = NewId();
        using var connection = new MySqlConnection(AppConst.SQLServerConnectionString(Org));
        connection.Execute(@"INSERT INTO tb_sto_store (id, name) VALUES (@store, 'Store');
INSERT INTO tb_sys_user (id, store_id, mp_open_id) VALUES (@till, @store, NULL), (@supervisor, @store, @openId);
INSERT INTO tb_sys_user_role (sysuser_id, role_id) VALUES (@supervisor, @role);
INSERT INTO tb_sys_role_menu_rel (role_id, menu_id) VALUES (@role, @menu);
INSERT INTO tb_sys_model_menu (id, model, serial_no) VALUES (@menu, @module, @action);",
            new { store, till, supervisor, role, menu, openId = $"open-{supervisor}", module = EnumAuthModule.书店POS, action = EnumAuthBizType.SaleOrderGoodsReturn.ToString() });
        return (store, till, supervisor);
    }

    public T Erp<T>(string sql, object param)
    {
        using var connection = new MySqlConnection(AppConst.ERPMySQLConnectionString(Org));
        return connection.QuerySingle<T>(sql, param);
    }
}
