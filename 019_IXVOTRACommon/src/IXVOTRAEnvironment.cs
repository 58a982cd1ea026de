/*
 * Keeps the system status in static state shared by the whole process; assigning a different
 * status first copies the current one into LastSystemStatus.
 */
using IXVOTRA.Common.Enum;

namespace IXVOTRA.Common
{
    public static class IXVOTRAEnvironment
    {
        private static SystemStatus _SystemStatus;
        /// <summary>
        /// 上次系统状态
        /// </summary>
        public static SystemStatus LastSystemStatus { get; set; }
        /// <summary>
        /// 系统状态
        /// </summary>
        public static SystemStatus SystemStatus
        {
            get
            {
                return _SystemStatus;
            }

            set
            {
                // Re-assigning the same status is ignored, so the earlier status is not
                // overwritten.
                if (_SystemStatus != value)
                {
                    // Must precede the assignment below, or the old status would be lost.
                    IXVOTRAEnvironment.LastSystemStatus = _SystemStatus;
                    _SystemStatus = value;
                }
            }
        }
    }
}
