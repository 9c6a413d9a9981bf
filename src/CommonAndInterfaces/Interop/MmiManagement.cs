using System;

namespace Lornevia.CommonAndInterfaces.Interop.MmiManagement
{
    /// <summary>
    /// A dialog that the host hands its services to and then shows.
    /// </summary>
    public interface IFormControl
    {
        UInt32 Activate(Int32 lModeless);
        void Initialize(ComponentManagement.IComponentIntegrator pIntegrator);
    }
}
