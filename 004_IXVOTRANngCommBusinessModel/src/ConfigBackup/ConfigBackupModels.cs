using IXVOTRA.Common.Enum;

// Message models: plain data that travels between the service (017) and its clients (022, 023, 027).
namespace IXVOTRA.NngComm.BusinessModel.ConfigBackup
{
    public class NngConfigBackup
    {
        public string Name { get; set; }
        public PasswordRole Role { get; set; }
    }
}
