using System;
using System.Windows.Forms;

using Lornevia.CommonAndInterfaces.Interop.ComponentManagement;
using Lornevia.CommonAndInterfaces.Utility;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;

namespace Lornevia.SensorIoManagement.PortSetup
{
    /// <summary>
    /// Edits the UDP port number of one LAN port. OK writes it to the parameter server, Cancel
    /// closes without writing.
    /// </summary>
    public class LanPortSetupForm : Form
    {
        private TextBox textBoxLocalPort;
        private GUIStringParameter localPort = new GUIStringParameter();

        /// <summary>
        /// editable enables the port number. The dialog's one caller shows it modally, so
        /// modeless and owner are not used.
        /// </summary>
        public LanPortSetupForm(string port, string serverApplicationPrefix, IComponentIntegrator integrator,
                                bool editable, bool modeless, object owner)
        {
            InitializeComponent();
            this.textBoxLocalPort.Enabled = editable;
            ParameterProxySet paramSet = new ParameterProxySet(integrator.ParameterServer);
            paramSet.Add(localPort.Initialize("SensorIOControl/HWPortManager/" + port + "/LocalPort"));
            localPort.Attach(this.textBoxLocalPort);
            PortSetupLayout.Lay(this, port, "UDP port:", this.textBoxLocalPort, paramSet);
            paramSet.Subscribe(serverApplicationPrefix);
        }

        private void InitializeComponent()
        {
            this.textBoxLocalPort = new TextBox();
            this.textBoxLocalPort.Name = "textBoxLocalPort";
        }
    }
}
