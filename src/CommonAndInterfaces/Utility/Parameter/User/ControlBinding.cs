using System;
using System.Windows.Forms;

namespace Lornevia.CommonAndInterfaces.Utility.Parameter.User
{
    /// <summary>
    /// Shows each value that a proxy gets from the server on a control, on the control's thread,
    /// and tells the display of such a value from the user's edit.
    /// </summary>
    internal class ControlBinding
    {
        private bool showing;

        internal ControlBinding(ParameterProxy proxy, Control control, MethodInvoker show)
        {
            MethodInvoker showValue = delegate
            {
                showing = true;
                try
                {
                    show();
                }
                finally
                {
                    showing = false;
                }
            };
            proxy.ValueChangeEvent += delegate(object sender, ParameterProxy.ValueChangeEventArgs args)
            {
                if (args.changeType != ParameterProxy.ChangeType.ByServer)
                {
                    return;
                }
                if (control.InvokeRequired)
                {
                    control.BeginInvoke(showValue);
                }
                else
                {
                    showValue();
                }
            };
        }

        /// <summary>
        /// True while the control is showing a value from the server.
        /// </summary>
        internal bool Showing
        {
            get { return showing; }
        }
    }
}
