// Stands in for the host application's component integrator: hands a component the host's
// parameter server and help manager.
using System;
using Lornevia.CommonAndInterfaces.Interop.ComponentManagement;
using Lornevia.CommonAndInterfaces.Interop.HelpManagement;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;

namespace HostStandIn
{
    public class ComponentIntegrator : IComponentIntegrator
    {
        private readonly IParameterServer parameterServer;
        private readonly IHelpMgr helpMgr;

        public ComponentIntegrator(IParameterServer parameterServer, IHelpMgr helpMgr)
        {
            this.parameterServer = parameterServer;
            this.helpMgr = helpMgr;
        }

        public IParameterServer ParameterServer
        {
            get { return parameterServer; }
        }

        public IHelpMgr HelpMgr
        {
            get { return helpMgr; }
        }
    }
}
