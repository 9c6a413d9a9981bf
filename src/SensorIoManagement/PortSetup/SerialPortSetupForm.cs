/*
 * Builds the baud rate dialog for one serial port: a proxy for that port's BaudRate, bound to a
 * five-item drop-down list, laid out by PortSetupLayout and subscribed on the given data source.
 */
using System;
using System.Windows.Forms;

using Lornevia.CommonAndInterfaces.Interop.ComponentManagement;
using Lornevia.CommonAndInterfaces.Utility;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;

namespace Lornevia.SensorIoManagement.PortSetup
{
    /// <summary>
    /// Edits the baud rate of one serial port. OK writes it to the parameter server, Cancel
    /// closes without writing.
    /// </summary>
    public class SerialPortSetupForm : Form
    {
        private ComboBox comboBoxBaudRate;
        private GUIStringParameter baudRate = new GUIStringParameter();

        public SerialPortSetupForm(string port, string serverApplicationPrefix, IComponentIntegrator integrator)
        {
            InitializeComponent();
            ParameterProxySet paramSet = new ParameterProxySet(integrator.ParameterServer);
            paramSet.Add(baudRate.Initialize("SensorIOControl/HWPortManager/" + port + "/BaudRate"));
            // Attach has to come before Subscribe: Subscribe polls the server at once, and only an
            // attached binding shows that first value.
            baudRate.Attach(this.comboBoxBaudRate);
            PortSetupLayout.Lay(this, port, "Baud rate:", this.comboBoxBaudRate, paramSet);
            paramSet.Subscribe(serverApplicationPrefix);
        }

        private void InitializeComponent()
        {
            this.comboBoxBaudRate = new ComboBox();
            this.comboBoxBaudRate.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxBaudRate.Items.AddRange(new object[] { "4800", "9600", "19200", "38400", "115200" });
            this.comboBoxBaudRate.Name = "comboBoxBaudRate";
        }
    }
}
