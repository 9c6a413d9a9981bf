/*
 * Tests ParameterProxySet against a ParameterServer, with the test class subscribed as observer so
 * each ValueChanged call is recorded as name=value for the final comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HostStandIn;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Utility;
using Xunit;

/// <summary>
/// The rules of ParameterProxySet that Apply rests on.
/// </summary>
public class ParameterProxySetTests : IParameterObserver
{
    /// <summary>
    /// One entry per ValueChanged call in call order, compared later as an ordered sequence.
    /// </summary>
    private readonly List<string> written = new List<string>();

    void IParameterObserver.ValueChanged(string bstrName, object vValue)
    {
        written.Add(bstrName + "=" + vValue);
    }

    [Fact]
    public void AcceptChangesWritesOnlyPendingEditsAndRollbackRestoresTheServersValue()
    {
        ParameterServer server = new ParameterServer(new[] { "Local/A=x", "Local/B=y" });
        // C is not among the server's initial entries but is subscribed, so its write via SetStr
        // is still recorded.
        foreach (string name in new[] { "Local/A", "Local/B", "Local/C" })
        {
            server.Subscribe(name, this);
        }
        ParameterProxySet set = new ParameterProxySet(server);
        StringParameterProxy a = new StringParameterProxy();
        StringParameterProxy b = new StringParameterProxy();
        set.Add(a.Initialize("A"));
        set.Add(b.Initialize("B"));
        set.PollValues("Local");
        a.SetValue("edited");
        // The edit is dropped, so A should keep the polled x and never be written.
        a.RejectChanges();
        set.SetStr("B", "z");
        set.SetStr("C", "w");
        set.AcceptChanges();
        Assert.Equal("x", a.GetValue());
        Assert.Equal("z", b.GetValue());
        Assert.Equal(new[] { "Local/B=z", "Local/C=w" }, written);
        // Three, so SetStr on the unknown name C is expected to add it to the set.
        Assert.Equal(3, set.Parameters.Count());
        Assert.False(set.HasChanges());
    }
}
