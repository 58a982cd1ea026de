using System;

namespace Framework
{
    /// <summary>A U-disk the status bar knows: its drive root and, when it came with an insert event, its PNP device ID.</summary>
    public class UDiskInfo
    {
        public string Drive { get; set; }
        public string Guid { get; set; }
    }

    public class UDiskInstertedEventArgs : EventArgs
    {
        public UDiskInstertedEventArgs(string drive) => Drive = drive;
        public string Drive { get; }
    }

    public class UDiskRemovedEventArgs : EventArgs
    {
        public UDiskRemovedEventArgs(string drive) => Drive = drive;
        public string Drive { get; }
    }
}
