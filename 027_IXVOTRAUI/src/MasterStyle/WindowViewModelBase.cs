namespace IXVOTRA.UI.MasterStyle
{
    /// <summary>
    /// Base of the application's window view models: the Framework window plumbing plus the
    /// navigation the home and tool screens override (settings, control centre, applications, save).
    /// </summary>
    public class WindowViewModelBase : Framework.WindowViewModelMainBase
    {
        public virtual void SystemSettings() { }

        public virtual void ControlCenter() { }

        public virtual void AppSettings() { }

        public virtual void Save() { }

        /// <summary>Closes the window without a result.</summary>
        public void Cancel()
        {
            RaiseCloseRequest(false);
        }
    }
}
