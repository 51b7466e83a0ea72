using System.Data;
using U4_AccountAnalyser;
using Xunit;

public class FormsCoreTests
{
    // The SQL Server plugs test the State of what OpenConnection returns: a server that cannot be
    // reached gives a closed connection, never null or an exception, and no saved password.
    [Fact]
    public void SqlConnectorGivesAClosedConnectionWhenTheServerCannotBeReached()
    {
        U4_SqlConnector sc = new U4_SqlConnector();
        sc.ShowError = false;
        sc.AllowSavePassword = true;

        var con = sc.OpenConnection("localhost,1", "master", "sa", "secret");

        Assert.NotNull(con);
        Assert.Equal(ConnectionState.Closed, con.State);
        Assert.Equal("sa", sc.UID);
        Assert.False(sc.SavePassword);
    }
}
