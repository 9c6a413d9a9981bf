using System;
using System.Globalization;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;

namespace Lornevia.CommonAndInterfaces.Utility
{
    /// <summary>
    /// One parameter of a parameter server: the last value from the server, a local edit of it,
    /// and whether that edit is pending. A ParameterProxySet hands it the server when it is added.
    /// Values from the server are raised as ByServer on the thread that brought them; local edits
    /// raise no ValueChangeEvent.
    /// </summary>
    public class ParameterProxy : IParameterObserver
    {
        public enum ChangeType { ByInit, ByServer }

        public class ValueChangeEventArgs : EventArgs
        {
            public ChangeType changeType;
            public object parameterValue;
        }

        public delegate void ValueChangeEventHandler(object sender, ValueChangeEventArgs args);
        public event ValueChangeEventHandler ValueChangeEvent;

        internal ParameterProxySet owner;
        protected object current;
        private object serverValue;
        private bool changed;
        private string path;
        private string dataSource;

        /// <summary>
        /// Takes the parameter path, without data source, and clears the value.
        /// </summary>
        public ParameterProxy Initialize(string name)
        {
            this.path = name;
            this.current = this.serverValue = null;
            this.changed = false;
            Raise(ChangeType.ByInit, null);
            return this;
        }

        public string DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        internal string Path
        {
            get { return path; }
        }

        internal string FullName
        {
            get { return dataSource + "/" + path; }
        }

        internal bool HasServerValue
        {
            get { return serverValue != null; }
        }

        internal object Value
        {
            get { return current; }
        }

        public void Subscribe()
        {
            owner.server.Subscribe(FullName, this);
            PollValue();
        }

        public void Unsubscribe()
        {
            owner.server.Unsubscribe(FullName, this);
        }

        /// <summary>
        /// Reads the server's value and raises it, even when it is unchanged.
        /// </summary>
        public void PollValue()
        {
            FromServer(owner.server.GetValue(FullName));
        }

        void IParameterObserver.ValueChanged(string bstrName, object vValue)
        {
            FromServer(vValue);
        }

        public void SetChanged()
        {
            SetChanged(true);
        }

        public bool HasChanged()
        {
            return changed;
        }

        /// <summary>
        /// Goes back to the last value from the server.
        /// </summary>
        public void RejectChanges()
        {
            current = serverValue;
            SetChanged(false);
        }

        internal void SetChanged(bool isChanged)
        {
            changed = isChanged;
            if (owner != null)
            {
                owner.OnStateChanged();
            }
        }

        protected void SetLocal(object value)
        {
            current = value;
            SetChanged(true);
        }

        /// <summary>
        /// Converts a value from the server, which may hold it as a string, to the proxy's type.
        /// </summary>
        protected virtual object Convert(object value)
        {
            return value;
        }

        private void FromServer(object value)
        {
            if (value == null)
            {
                return;
            }
            current = serverValue = Convert(value);
            Raise(ChangeType.ByServer, current);
            if (owner != null)
            {
                owner.OnParameterChanged();
            }
        }

        private void Raise(ChangeType changeType, object value)
        {
            ValueChangeEventHandler handler = ValueChangeEvent;
            if (handler != null)
            {
                ValueChangeEventArgs args = new ValueChangeEventArgs();
                args.changeType = changeType;
                args.parameterValue = value;
                handler(this, args);
            }
        }
    }

    public class StringParameterProxy : ParameterProxy
    {
        /// <summary>
        /// The value, or "" while there is none.
        /// </summary>
        public string GetValue()
        {
            return (current as string) ?? "";
        }

        public void SetValue(string value)
        {
            SetLocal(value);
        }

        protected override object Convert(object value)
        {
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public class IntParameterProxy : ParameterProxy
    {
        public int GetValue()
        {
            return current == null ? 0 : (int)current;
        }

        public void SetValue(int value)
        {
            SetLocal(value);
        }

        protected override object Convert(object value)
        {
            return System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
    }
}
