using IXVOTRA.BLL.AuthoriaztionManager;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm.BusinessModel.SysData;

namespace IXVOTRA.Service.Tests;

public class AuthorizationTests
{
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
    public void SettingTheClockBack_GainsNoTime_UntilReset()
    {
        var manager = Manager(5);
        var today = DateTime.Today;
        var back = today.AddDays(-30);
        manager.OnDateTimeSettingChanged_Handler(new NngSystemDateChange
        {
            OldSystemDate = new NngSystemDate { Year = today.Year, Month = today.Month, Day = today.Day },
            NewSystemDate = new NngSystemDate { Year = back.Year, Month = back.Month, Day = back.Day },
        });
        Assert.Equal(today.AddDays(-25), manager.GetDateByNumber(2));
        Assert.Equal(DateTime.MaxValue, manager.GetDateByNumber(0));
        manager.ResetSingleDate(2);
        Assert.Equal(today.AddDays(5), manager.GetDateByNumber(2));
    }
}
