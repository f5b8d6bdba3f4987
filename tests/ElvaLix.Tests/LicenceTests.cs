/*
 * Checks that a key the licence server refuses gives a status other than active and an empty
 * product code, writes no .dat file under the application-data folder, and leaves IsHaveLicense
 * reporting no licence.
 */
using ElvaLix.API;
using Xunit;

namespace ElvaLix.Tests;

public class LicenceTests
{
    [Fact]
    public async Task PaidKeyIsRefusedByTheLicenceServerAndNoLicenceFileIsWritten()
    {
        var (status, prodCode) = await new LicenseAPI().CheckLicense("ann@example.com", "ABCD-1234-EFGH-5678", "Ann");
        Assert.NotEqual("active", status);
        Assert.Equal(string.Empty, prodCode);
        string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Globals.COMPANY_NAME, Globals.APP_NAME, Globals.APP_NAME + ".dat");
        Assert.False(File.Exists(file));
        Assert.False((await new LicenseAPI().IsHaveLicense()).Item1);
    }
}
