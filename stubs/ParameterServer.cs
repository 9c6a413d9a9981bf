// Stands in for the host application's parameter server: named values in memory, loaded from
// name=value lines. Each SetValue is printed as name=value on standard output and passed on to the
// observers of that name, on the thread that made it.
using System;
using System.Collections.Generic;
using System.Globalization;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;

namespace HostStandIn
{
    public class ParameterServer : IParameterServer
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly Dictionary<string, List<IParameterObserver>> observers = new Dictionary<string, List<IParameterObserver>>();

        /// <summary>
        /// Loads name=value lines with full names; other lines are skipped.
        /// </summary>
        public ParameterServer(IEnumerable<string> lines)
        {
            foreach (string line in lines)
            {
                int equals = line.IndexOf('=');
                if (equals > 0)
                {
                    values[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
        }

        public object GetValue(string bstrName)
        {
            lock (values)
            {
                object value;
                return values.TryGetValue(bstrName, out value) ? value : null;
            }
        }

        public void SetValue(string bstrName, object vValue)
        {
            IParameterObserver[] toNotify;
            lock (values)
            {
                values[bstrName] = vValue;
                List<IParameterObserver> list;
                toNotify = observers.TryGetValue(bstrName, out list) ? list.ToArray() : new IParameterObserver[0];
            }
            Console.WriteLine(bstrName + "=" + Convert.ToString(vValue, CultureInfo.InvariantCulture));
            foreach (IParameterObserver observer in toNotify)
            {
                observer.ValueChanged(bstrName, vValue);
            }
        }

        public void Subscribe(string bstrName, IParameterObserver pObserver)
        {
            lock (values)
            {
                List<IParameterObserver> list;
                if (!observers.TryGetValue(bstrName, out list))
                {
                    observers[bstrName] = list = new List<IParameterObserver>();
                }
                list.Add(pObserver);
            }
        }

        public void Unsubscribe(string bstrName, IParameterObserver pObserver)
        {
            lock (values)
            {
                List<IParameterObserver> list;
                if (observers.TryGetValue(bstrName, out list))
                {
                    list.Remove(pObserver);
                }
            }
        }
    }
}
