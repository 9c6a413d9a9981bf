using System;

namespace Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement
{
    /// <summary>
    /// Told by the host which server application is the active data source.
    /// </summary>
    public interface IDataSourceObserver
    {
        void NotifyActiveSourceChanged(string bstrServerApplication);
    }
}
