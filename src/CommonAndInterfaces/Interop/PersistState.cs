using System;

namespace Lornevia.CommonAndInterfaces.Interop.PersistState
{
    /// <summary>
    /// Loads and saves a component's state in the storage that the host passes as context.
    /// </summary>
    public interface IPersistState
    {
        void LoadState(object pUnkStateContext, bool bPartialLoad, object pIUnkClientsEnum);
        void SaveState(object pUnkStateContext, bool bPartialSave, object pIUnkClientsEnum);
    }
}
