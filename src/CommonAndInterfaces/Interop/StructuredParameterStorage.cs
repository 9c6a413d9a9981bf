using System;

namespace Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage
{
    /// <summary>
    /// Named values of a component's saved state. GetValue returns null for an absent name.
    /// </summary>
    public interface IStructuredParameterStorage2
    {
        object GetValue(string bstrName);
        void SetValue(string bstrName, object vValue);
    }
}
