using System;
using System.Collections.Generic;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;

namespace Lornevia.CommonAndInterfaces.Utility
{
    /// <summary>
    /// Parameter proxies on one parameter server, read, edited and written together.
    /// </summary>
    public class ParameterProxySet
    {
        public delegate void StateChangeEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised whenever a proxy of the set becomes changed or unchanged.
        /// </summary>
        public event StateChangeEventHandler StateChanged;

        public class ParameterChangeEventArgs : EventArgs
        {
        }

        public delegate void ParameterChangeEventHandler(object sender, ParameterChangeEventArgs args);
        /// <summary>
        /// Raised when a proxy of the set gets a value from the server.
        /// </summary>
        public event ParameterChangeEventHandler ParameterChanged;

        internal readonly IParameterServer server;
        private readonly List<ParameterProxy> parameters = new List<ParameterProxy>();
        private string dataSource;

        public ParameterProxySet(object parameterServer)
        {
            this.server = (IParameterServer)parameterServer;
        }

        /// <summary>
        /// The proxies in the order added.
        /// </summary>
        public IEnumerable<ParameterProxy> Parameters
        {
            get { return parameters; }
        }

        public void Add(ParameterProxy parameter)
        {
            parameter.owner = this;
            parameters.Add(parameter);
        }

        public void Subscribe(string dataSource)
        {
            this.dataSource = dataSource;
            foreach (ParameterProxy parameter in parameters)
            {
                parameter.DataSource = dataSource;
                parameter.Subscribe();
            }
        }

        public void PollValues(string dataSource)
        {
            this.dataSource = dataSource;
            foreach (ParameterProxy parameter in parameters)
            {
                parameter.DataSource = dataSource;
                parameter.PollValue();
            }
        }

        public void Terminate()
        {
            foreach (ParameterProxy parameter in parameters)
            {
                parameter.Unsubscribe();
            }
        }

        /// <summary>
        /// Sets the value of the proxy for a path, first adding one where the set has none.
        /// </summary>
        public void SetStr(string name, string value)
        {
            StringParameterProxy parameter = parameters.Find(p => p.Path == name) as StringParameterProxy;
            if (parameter == null)
            {
                parameter = new StringParameterProxy();
                Add(parameter.Initialize(name));
                parameter.DataSource = dataSource;
            }
            parameter.SetValue(value);
        }

        /// <summary>
        /// Writes every changed proxy's value to the server.
        /// </summary>
        public void AcceptChanges()
        {
            foreach (ParameterProxy parameter in parameters.FindAll(p => p.HasChanged()))
            {
                server.SetValue(parameter.FullName, parameter.Value);
                parameter.SetChanged(false);
            }
        }

        public bool HasChanges()
        {
            return parameters.Exists(p => p.HasChanged());
        }

        /// <summary>
        /// True when every proxy of the set has a value from the server.
        /// </summary>
        public bool IsValid()
        {
            return parameters.TrueForAll(p => p.HasServerValue);
        }

        internal void OnStateChanged()
        {
            StateChangeEventHandler handler = StateChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        internal void OnParameterChanged()
        {
            ParameterChangeEventHandler handler = ParameterChanged;
            if (handler != null)
            {
                handler(this, new ParameterChangeEventArgs());
            }
        }
    }
}
