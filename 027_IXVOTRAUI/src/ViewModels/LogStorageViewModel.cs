/*
 * Holds one parsed log record. Header fields come from the text after the first colon on its first
 * eight lines, and AllContent holds the record text. The properties are plain auto-properties, so
 * setting them raises no change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace IXVOTRA.UI.ViewModels
{
    public class LogStorageViewModel : ObservableObject
    {
        public string LogTime { get; set; }

        public string LogType { get; set; }

        public string ComputerInfo { get; set; }

        public string ProcessInfo { get; set; }

        public string ThreadInfo { get; set; }

        public string MyProperty { get; set; }

        public string StackTrace { get; set; }

        public string CallSite { get; set; }

        public string Content { get; set; }

        public string AllContent { get; set; }
    }
}
