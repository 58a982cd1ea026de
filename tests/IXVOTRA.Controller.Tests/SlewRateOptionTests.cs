/*
 * Checks which slew rate SlewRateOption reports for internal calculation and which for the control
 * command. Also checks that a cloned ControlOption compares equal until its copy is edited.
 */
using IXVOTRA.BLL.Controller;

namespace IXVOTRA.Controller.Tests;

public class SlewRateOptionTests
{
    [Fact]
    public void TheMaximumOrTheCustomRateIsUsedAndTheCommandNeverExceedsTheMaximum()
    {
        // 100 kPa/s is the maximum.
        var option = new SlewRateOption(100);
        option.Set(false, 10);
        Assert.Equal((10d, 10d), (option.SlewRate_kPa_sec_ForInternalCalc, option.SlewRate_kPa_sec_ForControlCommand));

        // With the maximum enabled, the command uses 100 whatever custom rate is passed.
        option.Set(true, 10);
        Assert.Equal(100, option.SlewRate_kPa_sec_ForControlCommand);

        option.Set(false, 500);
        // A custom 500 stays for internal calculation, but the command is capped at 100.
        Assert.Equal((500d, 100d), (option.SlewRate_kPa_sec_ForInternalCalc, option.SlewRate_kPa_sec_ForControlCommand));
    }

    [Fact]
    public void AClonedOptionCountsAsUnchangedUntilEdited()
    {
        // SetControlOption resends the rate only when the new option's rate differs.
        var option = new ControlOption(new IXVOTRA.BLL.Controller.Board.ControlBoardFeature());
        var copy = option.Clone();
        Assert.True(copy.ControlSlewRateOption == option.ControlSlewRateOption);

        copy.ControlSlewRateOption.Set(false, 1);
        Assert.True(copy.ControlSlewRateOption != option.ControlSlewRateOption);
        // Editing the copy leaves the original's option untouched.
        Assert.True(option.ControlSlewRateOption.MaxRateEnable);
    }
}
