using System;

namespace Lornevia.CommonAndInterfaces.Interop.ComponentManagement
{
    /// <summary>
    /// The host's services, handed to a component through IFormControl.Initialize.
    /// </summary>
    public interface IComponentIntegrator
    {
        Parameter2.IParameterServer ParameterServer { get; }
        HelpManagement.IHelpMgr HelpMgr { get; }
    }
}
