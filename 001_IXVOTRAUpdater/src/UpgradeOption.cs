/*
 * Carries the soft-reset choice for a firmware upgrade; ControllerUpdater passes false.
 */
namespace IXVOTRA.Updater
{
    public class UpgradeOption
    {
        public bool IsSoftReset { get; set; }

        public UpgradeOption(bool isSoftReset) 
        {
            IsSoftReset = isSoftReset;
        }
    }
}
