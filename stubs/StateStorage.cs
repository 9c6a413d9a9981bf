// Stands in for the host application's state storage: a component's saved state, kept in the
// parameter server under a prefix such as "State/NavigationForm/".
using System;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;
using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;

namespace HostStandIn
{
    public class StateStorage : IStructuredParameterStorage2
    {
        private readonly IParameterServer server;
        private readonly string prefix;

        public StateStorage(IParameterServer server, string prefix)
        {
            this.server = server;
            this.prefix = prefix;
        }

        public object GetValue(string bstrName)
        {
            return server.GetValue(prefix + bstrName);
        }

        public void SetValue(string bstrName, object vValue)
        {
            server.SetValue(prefix + bstrName, vValue);
        }
    }
}
