using System;

namespace Lornevia.CommonAndInterfaces.Interop.Parameter2
{
    /// <summary>
    /// Named parameters of the host. A name is the data source, "/" and the parameter path, for
    /// example "Local/OwnShip/Speed". GetValue returns null for a name the server does not have.
    /// </summary>
    public interface IParameterServer
    {
        object GetValue(string bstrName);
        void SetValue(string bstrName, object vValue);
        void Subscribe(string bstrName, IParameterObserver pObserver);
        void Unsubscribe(string bstrName, IParameterObserver pObserver);
    }

    /// <summary>
    /// Called for every SetValue of a subscribed name, on the thread that made the change.
    /// </summary>
    public interface IParameterObserver
    {
        void ValueChanged(string bstrName, object vValue);
    }
}
