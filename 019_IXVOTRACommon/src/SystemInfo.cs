namespace IXVOTRA.Common
{
    /// <summary>
    /// What the program reports about itself at start (012 fills it, the service hands it out).
    /// </summary>
    public class SystemInfo
    {
        /// <summary>Power-on self test progress, 0 to 100.</summary>
        public int PowerOnSeflTestProgress { get; set; }
    }
}
