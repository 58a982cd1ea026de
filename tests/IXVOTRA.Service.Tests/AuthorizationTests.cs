/*
 * Tests the authorization-expiry rules: Manager builds an expiry manager with a seven-day advance
 * prompt and dates one tier a given number of days from today, and the facts check when a prompt
 * and a password are asked for. The last fact goes through the running service and checks that
 * moving the system date forward does not clear a tier that has already expired.
 */
using IXVOTRA.BLL.AuthoriaztionManager;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm.BusinessModel.SysData;

namespace IXVOTRA.Service.Tests;

[Collection("Service")]
public class AuthorizationTests
{
    readonly ServiceFixture _S;

    public AuthorizationTests(ServiceFixture fixture) => _S = fixture;

    /// <summary>
    /// Only tier number 2 gets a date. With daysLeft 7, equal to AdvancePrompt, the test expects
    /// the first day of prompting, while 8 is one day too early.
    /// </summary>
    static AuthorizationExpirationManager Manager(int daysLeft, bool authorized = false, bool enable = true)
    {
        var config = new AuthorizationExpirationConfig { Enable = enable, AdvancePrompt = 7 };
        var manager = new AuthorizationExpirationManager(config);
        manager.SetDateByNumber(2, DateTime.Today.AddDays(daysLeft), authorized);
        return manager;
    }

    [Fact]
    public void Prompt_StartsAdvancePromptDaysBeforeExpiry()
    {
        Assert.False(Manager(8).isNeedPrompt);
        var manager = Manager(7);
        Assert.True(manager.isNeedPrompt);
        Assert.False(manager.IsNeedPassword);
        Assert.Equal(7, manager.MinUnauthorizedToPrompt);
        manager.AuthorizePromptDate();
        Assert.False(manager.isNeedPrompt);
    }

    [Fact]
    public void Expired_NeedsPasswordAndKeepsPrompting()
    {
        var manager = Manager(0);
        // Once the expiry date is today, acknowledging the prompt does not stop prompting. The ID
        // code built from a serial and a model gives no authorization code.
        manager.AuthorizePromptDate();
        Assert.True(manager.IsNeedPassword);
        Assert.True(manager.isNeedPrompt);
        Assert.Null(manager.GetAuthorizationCode(manager.GetIDCode(false, "SN1", "M1")));
    }

    [Fact]
    public void AuthorizedOrDisabled_NeverPrompts()
    {
        Assert.False(Manager(-3, authorized: true).IsNeedPassword);
        Assert.False(Manager(-3, enable: false).isNeedPrompt);
        Assert.False(new AuthorizationExpirationManager(new AuthorizationExpirationConfig { Enable = true }).isNeedPrompt);
    }

    [Fact]
    public void SettingTheDate_WhenTheClockDidNotMove_LeavesAnExpiredTierExpired()
    {
        // Every tier but the third gets the largest date, so only that tier, dated yesterday, can
        // be expired. Index 3 is sent with it as given.
        var dates = Enumerable.Repeat(DateTime.MaxValue, 5).ToList();
        dates[2] = DateTime.Today.AddDays(-1);
        Assert.True(_S.Ok(MethodName.SetAuthorizationInfo, new NngAuthorizationInfo
        {
            Enabled = true, Index = 3, AuthorizedDates = dates, AuthorizedList = Enumerable.Repeat(false, 5).ToList()
        }));
        Assert.True(_S.Ok(MethodName.IsNeedAuthorizationPassword));
        var later = DateTime.Today.AddYears(5);
        Assert.True(_S.Ok(MethodName.SetSystemDate, new NngSystemDate { Year = later.Year, Month = later.Month, Day = later.Day }));
        Assert.True(_S.Ok(MethodName.IsNeedAuthorizationPassword));
        Assert.Equal(dates[2], _S.Call<NngAuthorizationInfo>(MethodName.ReadAuthorizationInfo).AuthorizedDates[2]);
    }
}
