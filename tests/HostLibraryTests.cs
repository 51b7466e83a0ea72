using System.IO;
using Xunit;

// The COBOL runtime and the mail client are hosts that are not here: both calls report failure.
public class HostLibraryTests
{
    [Fact]
    public void CobolLoadFailsWithoutRuntime()
    {
        Invoke.Cobol cb = new Invoke.Cobol();
        Assert.NotEqual(0, cb.Load("WRUN32.DLL"));
        cb.Exit();
        cb.Free();
    }

    [Fact]
    public void SendMailFailsWithoutMailClient()
    {
        string zip = Path.GetTempFileName();
        try { Assert.NotEqual(0, new SendMail.SendMail().SendMailWithAttachment("SMTP:a@example.org", "s", "b", zip)); }
        finally { File.Delete(zip); }
    }
}
