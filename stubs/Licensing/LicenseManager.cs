// Stand-in for the licence server, which cannot be reached from here. It always refuses: no
// key, setting or date makes it answer Licensed.
namespace Licensing
{
    public enum LicenseStatus { Licensed, Unlicensed }

    public static class LicenseManager
    {
        const string Refused = "the licence server refused the request";

        public static LicenseStatus getStatus() { return LicenseStatus.Unlicensed; }

        public static LicenseStatus checkStatus(ref string message)
        {
            message = Refused;
            return LicenseStatus.Unlicensed;
        }

        public static LicenseStatus requestLicense(ref string message)
        {
            message = Refused;
            return LicenseStatus.Unlicensed;
        }

        public static LicenseStatus updateLicense(ref string message)
        {
            message = Refused;
            return LicenseStatus.Unlicensed;
        }
    }
}
