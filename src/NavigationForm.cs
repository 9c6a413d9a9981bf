/*
 * Shows a modal dialog that configures which ports and sentences feed the position, speed,
 * vessel-distance and heading sensors, and keeps its controls in step with a remote parameter
 * server. Initialize must run first: it binds parameter proxies to server paths and to controls,
 * wires change handlers and subscribes. Activate then restores the window position, shows the
 * dialog and tears the parameters down when it closes. Server callbacks are re-posted to the UI
 * thread, where they refresh combo lists, selections and enabled states from the playback bit and
 * the distance source mode. Apply checks each changed port for protocol conflicts, writes
 * protocols and sensor ports, and accepts the pending changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;

using Lornevia.CommonAndInterfaces.Interop;
using Lornevia.CommonAndInterfaces.Utility;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;
using Lornevia.SensorIoManagement.PortSetup;

namespace Lornevia.ShipAndEnvironmentData.Navigation
{
    /// <summary>
    /// The fixed Guid and ProgId are the identity under which COM clients create this class, so
    /// changing either one breaks existing registrations.
    /// </summary>
    [Guid("5F24B91A-F5A4-4b34-8546-E98448F64067"), ProgId("Lornevia.Installation.NavigationForm")]
    [ComVisible(true)]
    public class NavigationForm : Form, Lornevia.CommonAndInterfaces.Interop.RemoteCommandManagement.IDataSourceObserver, 
                                                Lornevia.CommonAndInterfaces.Interop.MmiManagement.IFormControl, 
                                                Lornevia.CommonAndInterfaces.Interop.PersistState.IPersistState
    {
        /// <summary>
        /// Sensor names used as the middle segment of "SensorIOControl/Sensors/&lt;sensor&gt;/..."
        /// paths. They are also compared with SensorPortParameter.sensor in buttonApply_Click, so
        /// each must match a name in the server's available-sensors list exactly.
        /// </summary>
        private const string DistanceSensorString = "DistanceLog";
        private const string SpeedSensorString = "SpeedLog";
        private const string PositionSensorString = "GPS";
        private const string SensorPortNoString = "PortNo";
        private const string ProtocolString = "Protocol";
        private const string TalkerIDString = "PreferedTalkerID";
        private const string HeadingSensorString = "Gyro";

        private const string VesselDistanceString = "VesselDistance";
        private const string VesselDistanceSourceString = "VesselDistanceSource";
        private const string VesselDistancePortString = "VesselDistancePort";
        private const string PositionSourceString = "PositionSource";
        private const string PositionPortString = "PositionPort";
        private const string HeadingSourceString = "HeadingSource";
        private const string HeadingPortString = "HeadingPort";
        private const string SpeedString = "Speed";
        private const string SpeedSourceString = "SpeedSource";
        private const string SpeedPortString = "SpeedPort";
        private const string AvailablePortsString = "AvailablePorts";

        /// <summary>
        /// A bit mask tested against the OperationMode value, where a set bit counts as offline
        /// (playback). 32 is 0x20, a single bit, so a mode of 33 (0x21) counts as offline and a
        /// mode of 31 (0x1F) does not.
        /// </summary>
        private const int PlaybackModeBit = 32;

        private System.ComponentModel.Container components = null;
        /// <summary>
        /// The host services are supplied by Initialize. Activate and ReleaseServices clear them
        /// again, and helpManager is the only one that stays set.
        /// </summary>
        private Lornevia.CommonAndInterfaces.Interop.ComponentManagement.IComponentIntegrator integrator = null;
        private Lornevia.CommonAndInterfaces.Interop.Parameter2.IParameterServer ParameterServer = null;
        /// <summary>
        /// Set by LoadState or SaveState from the context they receive. Activate and the Closing
        /// handler use it only when it is not null.
        /// </summary>
        private Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage.IStructuredParameterStorage2 stateStorage = null;
        private Lornevia.CommonAndInterfaces.Interop.HelpManagement.IHelpMgr helpManager = null;
        /// <summary>
        /// The main proxy set. Everything in it is subscribed together, and its HasChanges drives
        /// the Apply button. buttonApply_Click accepts its changes.
        /// </summary>
        private ParameterProxySet paramSet;
        /// <summary>
        /// Rebuilt on every AvailablePortsChanged, with one protocol proxy per available port.
        /// isPortChangeOK reads it, so it has to exist before Apply runs.
        /// </summary>
        private ParameterProxySet paramSetPortProtocols;
        /// <summary>
        /// Rebuilt on every AvailableSensorsChanged, with one PortNo proxy per sensor. It is used
        /// to list conflicting sensors and to write the chosen sensor ports on Apply.
        /// </summary>
        private ParameterProxySet paramSetSensorPorts;
        /// <summary>
        /// Starts as None (0). It changes when the server reports a distance source or when the
        /// user picks one, and it decides how PopulateDistancePort, UpdateControlState and
        /// buttonApply_Click treat the distance controls.
        /// </summary>
        private DistanceSourceMode currentDistanceSourceMode;
        /// <summary>
        /// The most recent AvailablePorts value, split on commas. It stays null until the first
        /// callback, and PopulateDistancePort checks for that.
        /// </summary>
        private string[] availablePortsList;
        private string[] installedTransceiversList;

        private Button OK;
        private Button Cancel;
        private TabControl tabVesselDistance;
        private ComboBox comboBoxVesselDistancePort;
        private Label labelVesselDistancePort;
        private Label labelVesselDistance;
        private NumericUpDown numericUpDownVesselDistance;
        private TabPage tabPageVesselDistance;
        private TabPage tabPagePosition;
        private TabPage tabPageSpeed;
        private Label labelPositionProtocol;
        private ComboBox comboBoxPositionPort;
        private ComboBox comboBoxSpeedPort;
        private Label labelSpeedPort;
        private Label labelSpeedProtocol;
        private Label labelVesselDistanceProtocol;
        private ComboBox comboBoxVesselDistanceProtocol;
        private Label labelPositionPort;
        private Button buttonSpeedSetup;
        private Button buttonPositionSetup;
        private Button buttonVesselDistanceSetup;
        private ComboBox comboBoxPositionProtocol;
        private ComboBox comboBoxSpeedProtocol;
        private Button buttonHelp;
        private Label label1;
        private Label label2;
        private TextBox textBoxTalkerIDPosition;
        private TextBox textBoxTalkerIDSpeed;
        private Label label3;
        private NumericUpDown numericUpDownSpeed;
        private Label label4;
        private ComboBox comboBoxDistanceSource;
        private CheckBox checkBoxManualSpeed;
        private TabPage tabPageHeading;
        private Label label5;
        private Label label6;
        private Label label7;
        private TextBox textBoxHeadingTalker;
        private ComboBox comboBoxHeadingPort;
        private ComboBox comboBoxHeadingSentence;
        private Button buttonHeadingSetup;
        private Button buttonApply;

        /// <summary>
        /// The numeric values equal the item indices of comboBoxDistanceSource, and
        /// PopulateDistanceSource relies on this when it casts the mode to an index. On the server,
        /// Datagram is stored as "SensorInput" and Hardware as "Hardware".
        /// </summary>
        private enum DistanceSourceMode {None = 0, Speed = 1, Datagram = 2, Hardware = 3};
        /// <summary>
        /// Used as the data source by Subscribe and PollValues and passed to the port setup forms.
        /// paramSet subscribes with whatever value this holds when InitializeParameters runs. A
        /// later NotifyActiveSourceChanged only affects sets and forms created after it.
        /// </summary>
        private string serverApplicationPrefix = "Local";

        /// <summary>
        /// Unlike the other proxies, this one is added to paramSet only after the Subscribe call.
        /// It gets its data source set directly and is polled once.
        /// </summary>
        private GUIDoubleParameter distance = new GUIDoubleParameter();

        private GUIStringParameter distanceSentenceOwnship = new GUIStringParameter();
        private StringParameterProxy distancePort = new StringParameterProxy();
        private StringParameterProxy distanceSourceOwnship = new StringParameterProxy();
        private StringParameterProxy distancePortOwnship = new StringParameterProxy();
        private GUIStringParameter positionSentenceOwnship = new GUIStringParameter();
        private StringParameterProxy positionPort = new GUIStringParameter();
        private GUIDoubleParameter speed = new GUIDoubleParameter();
        private GUIStringParameter speedSentenceOwnship = new GUIStringParameter();
        private StringParameterProxy speedPort = new StringParameterProxy();
        private StringParameterProxy availablePorts = new StringParameterProxy();
        private StringParameterProxy installedTransceivers = new StringParameterProxy();
 
        private IntParameterProxy operationMode = new IntParameterProxy();
        private StringParameterProxy availableSensors = new StringParameterProxy();

        private GUIIntParameter manualSpeed = new GUIIntParameter();

        private GUIStringParameter headingSentenceOwnship = new GUIStringParameter();
        private StringParameterProxy headingPort = new GUIStringParameter();
        private GUIStringParameter positionTalkerID = new GUIStringParameter();
        private GUIStringParameter headingTalkerID = new GUIStringParameter();
        private GUIStringParameter speedTalkerID = new GUIStringParameter();

        /// <summary>
        /// Carries the port name that the proxy was created for, so isPortChangeOK can match a
        /// protocol proxy to a port without parsing the parameter path.
        /// </summary>
        private class SerialPortProtocolParameter : StringParameterProxy
        {
            public string serialPort;
        }
        /// <summary>
        /// Carries the sensor name that the proxy was created for. That name is compared with the
        /// *SensorString constants and joined into the conflict message.
        /// </summary>
        private class SensorPortParameter : StringParameterProxy
        {
            public string sensor;
        }
        /// <summary>
        /// Nothing shown here reassigns this field, so the ME70/MS70 test in InitializeParameters
        /// is always true and installedTransceivers is always subscribed.
        /// </summary>
        string applicationName = "ER60";

        /// <summary>
        /// Default constructor
        /// </summary>
        public NavigationForm()
        {
            // Sets the invariant culture on the calling thread before the controls are built, so
            // number formatting and parsing on that thread no longer follow the system locale. The
            // setting lasts for the whole thread, not just this form.
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            InitializeComponent();

        }

        /// <summary>
        /// Wrapper code (clean up any resources being used)
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The usual dispose pattern: owned components are released only on an explicit
            // Dispose, never from the finalizer path.
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NavigationForm));
            this.OK = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.buttonApply = new System.Windows.Forms.Button();
            this.tabVesselDistance = new System.Windows.Forms.TabControl();
            this.tabPagePosition = new System.Windows.Forms.TabPage();
            this.textBoxTalkerIDPosition = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.labelPositionProtocol = new System.Windows.Forms.Label();
            this.comboBoxPositionPort = new System.Windows.Forms.ComboBox();
            this.buttonPositionSetup = new System.Windows.Forms.Button();
            this.labelPositionPort = new System.Windows.Forms.Label();
            this.comboBoxPositionProtocol = new System.Windows.Forms.ComboBox();
            this.tabPageSpeed = new System.Windows.Forms.TabPage();
            this.checkBoxManualSpeed = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.numericUpDownSpeed = new System.Windows.Forms.NumericUpDown();
            this.textBoxTalkerIDSpeed = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxSpeedProtocol = new System.Windows.Forms.ComboBox();
            this.buttonSpeedSetup = new System.Windows.Forms.Button();
            this.labelSpeedProtocol = new System.Windows.Forms.Label();
            this.comboBoxSpeedPort = new System.Windows.Forms.ComboBox();
            this.labelSpeedPort = new System.Windows.Forms.Label();
            this.tabPageVesselDistance = new System.Windows.Forms.TabPage();
            this.comboBoxDistanceSource = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.buttonVesselDistanceSetup = new System.Windows.Forms.Button();
            this.comboBoxVesselDistancePort = new System.Windows.Forms.ComboBox();
            this.labelVesselDistanceProtocol = new System.Windows.Forms.Label();
            this.comboBoxVesselDistanceProtocol = new System.Windows.Forms.ComboBox();
            this.labelVesselDistancePort = new System.Windows.Forms.Label();
            this.labelVesselDistance = new System.Windows.Forms.Label();
            this.numericUpDownVesselDistance = new System.Windows.Forms.NumericUpDown();
            this.tabPageHeading = new System.Windows.Forms.TabPage();
            this.textBoxHeadingTalker = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBoxHeadingPort = new System.Windows.Forms.ComboBox();
            this.buttonHeadingSetup = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.comboBoxHeadingSentence = new System.Windows.Forms.ComboBox();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.tabVesselDistance.SuspendLayout();
            this.tabPagePosition.SuspendLayout();
            this.tabPageSpeed.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSpeed)).BeginInit();
            this.tabPageVesselDistance.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownVesselDistance)).BeginInit();
            this.tabPageHeading.SuspendLayout();
            this.SuspendLayout();
            // 
            // OK
            // 
            resources.ApplyResources(this.OK, "OK");
            this.OK.Name = "OK";
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // Cancel
            // 
            resources.ApplyResources(this.Cancel, "Cancel");
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Name = "Cancel";
            // 
            // buttonApply
            // 
            resources.ApplyResources(this.buttonApply, "buttonApply");
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // tabVesselDistance
            // 
            this.tabVesselDistance.Controls.Add(this.tabPagePosition);
            this.tabVesselDistance.Controls.Add(this.tabPageSpeed);
            this.tabVesselDistance.Controls.Add(this.tabPageVesselDistance);
            this.tabVesselDistance.Controls.Add(this.tabPageHeading);
            resources.ApplyResources(this.tabVesselDistance, "tabVesselDistance");
            this.tabVesselDistance.Name = "tabVesselDistance";
            this.tabVesselDistance.SelectedIndex = 0;
            // 
            // tabPagePosition
            // 
            this.tabPagePosition.Controls.Add(this.textBoxTalkerIDPosition);
            this.tabPagePosition.Controls.Add(this.label1);
            this.tabPagePosition.Controls.Add(this.labelPositionProtocol);
            this.tabPagePosition.Controls.Add(this.comboBoxPositionPort);
            this.tabPagePosition.Controls.Add(this.buttonPositionSetup);
            this.tabPagePosition.Controls.Add(this.labelPositionPort);
            this.tabPagePosition.Controls.Add(this.comboBoxPositionProtocol);
            resources.ApplyResources(this.tabPagePosition, "tabPagePosition");
            this.tabPagePosition.Name = "tabPagePosition";
            // 
            // textBoxTalkerIDPosition
            // 
            resources.ApplyResources(this.textBoxTalkerIDPosition, "textBoxTalkerIDPosition");
            this.textBoxTalkerIDPosition.Name = "textBoxTalkerIDPosition";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // labelPositionProtocol
            // 
            resources.ApplyResources(this.labelPositionProtocol, "labelPositionProtocol");
            this.labelPositionProtocol.Name = "labelPositionProtocol";
            // 
            // comboBoxPositionPort
            // 
            resources.ApplyResources(this.comboBoxPositionPort, "comboBoxPositionPort");
            this.comboBoxPositionPort.Items.AddRange(new object[] {
            resources.GetString("comboBoxPositionPort.Items")});
            this.comboBoxPositionPort.Name = "comboBoxPositionPort";
            this.comboBoxPositionPort.SelectionChangeCommitted += new System.EventHandler(this.comboBoxPositionPort_SelectionChangeCommitted);
            // 
            // buttonPositionSetup
            // 
            resources.ApplyResources(this.buttonPositionSetup, "buttonPositionSetup");
            this.buttonPositionSetup.Name = "buttonPositionSetup";
            this.buttonPositionSetup.Click += new System.EventHandler(this.buttonPositionSetup_Click);
            // 
            // labelPositionPort
            // 
            resources.ApplyResources(this.labelPositionPort, "labelPositionPort");
            this.labelPositionPort.Name = "labelPositionPort";
            // 
            // comboBoxPositionProtocol
            // 
            resources.ApplyResources(this.comboBoxPositionProtocol, "comboBoxPositionProtocol");
            this.comboBoxPositionProtocol.Items.AddRange(new object[] {
            resources.GetString("comboBoxPositionProtocol.Items"),
            resources.GetString("comboBoxPositionProtocol.Items1"),
            resources.GetString("comboBoxPositionProtocol.Items2"),
            resources.GetString("comboBoxPositionProtocol.Items3")});
            this.comboBoxPositionProtocol.Name = "comboBoxPositionProtocol";
            // 
            // tabPageSpeed
            // 
            this.tabPageSpeed.Controls.Add(this.checkBoxManualSpeed);
            this.tabPageSpeed.Controls.Add(this.label3);
            this.tabPageSpeed.Controls.Add(this.numericUpDownSpeed);
            this.tabPageSpeed.Controls.Add(this.textBoxTalkerIDSpeed);
            this.tabPageSpeed.Controls.Add(this.label2);
            this.tabPageSpeed.Controls.Add(this.comboBoxSpeedProtocol);
            this.tabPageSpeed.Controls.Add(this.buttonSpeedSetup);
            this.tabPageSpeed.Controls.Add(this.labelSpeedProtocol);
            this.tabPageSpeed.Controls.Add(this.comboBoxSpeedPort);
            this.tabPageSpeed.Controls.Add(this.labelSpeedPort);
            resources.ApplyResources(this.tabPageSpeed, "tabPageSpeed");
            this.tabPageSpeed.Name = "tabPageSpeed";
            // 
            // checkBoxManualSpeed
            // 
            resources.ApplyResources(this.checkBoxManualSpeed, "checkBoxManualSpeed");
            this.checkBoxManualSpeed.Name = "checkBoxManualSpeed";
            this.checkBoxManualSpeed.CheckedChanged += new System.EventHandler(this.checkBoxManualSpeed_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // numericUpDownSpeed
            // 
            this.numericUpDownSpeed.DecimalPlaces = 2;
            this.numericUpDownSpeed.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            resources.ApplyResources(this.numericUpDownSpeed, "numericUpDownSpeed");
            this.numericUpDownSpeed.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numericUpDownSpeed.Name = "numericUpDownSpeed";
            // 
            // textBoxTalkerIDSpeed
            // 
            this.textBoxTalkerIDSpeed.AcceptsReturn = true;
            resources.ApplyResources(this.textBoxTalkerIDSpeed, "textBoxTalkerIDSpeed");
            this.textBoxTalkerIDSpeed.Name = "textBoxTalkerIDSpeed";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBoxSpeedProtocol
            // 
            resources.ApplyResources(this.comboBoxSpeedProtocol, "comboBoxSpeedProtocol");
            this.comboBoxSpeedProtocol.Items.AddRange(new object[] {
            resources.GetString("comboBoxSpeedProtocol.Items"),
            resources.GetString("comboBoxSpeedProtocol.Items1"),
            resources.GetString("comboBoxSpeedProtocol.Items2"),
            resources.GetString("comboBoxSpeedProtocol.Items3")});
            this.comboBoxSpeedProtocol.Name = "comboBoxSpeedProtocol";
            // 
            // buttonSpeedSetup
            // 
            resources.ApplyResources(this.buttonSpeedSetup, "buttonSpeedSetup");
            this.buttonSpeedSetup.Name = "buttonSpeedSetup";
            this.buttonSpeedSetup.Click += new System.EventHandler(this.buttonSpeedSetup_Click);
            // 
            // labelSpeedProtocol
            // 
            resources.ApplyResources(this.labelSpeedProtocol, "labelSpeedProtocol");
            this.labelSpeedProtocol.Name = "labelSpeedProtocol";
            // 
            // comboBoxSpeedPort
            // 
            resources.ApplyResources(this.comboBoxSpeedPort, "comboBoxSpeedPort");
            this.comboBoxSpeedPort.Items.AddRange(new object[] {
            resources.GetString("comboBoxSpeedPort.Items")});
            this.comboBoxSpeedPort.Name = "comboBoxSpeedPort";
            this.comboBoxSpeedPort.SelectionChangeCommitted += new System.EventHandler(this.comboBoxSpeedPort_SelectionChangeCommitted);
            // 
            // labelSpeedPort
            // 
            resources.ApplyResources(this.labelSpeedPort, "labelSpeedPort");
            this.labelSpeedPort.Name = "labelSpeedPort";
            // 
            // tabPageVesselDistance
            // 
            this.tabPageVesselDistance.Controls.Add(this.comboBoxDistanceSource);
            this.tabPageVesselDistance.Controls.Add(this.label4);
            this.tabPageVesselDistance.Controls.Add(this.buttonVesselDistanceSetup);
            this.tabPageVesselDistance.Controls.Add(this.comboBoxVesselDistancePort);
            this.tabPageVesselDistance.Controls.Add(this.labelVesselDistanceProtocol);
            this.tabPageVesselDistance.Controls.Add(this.comboBoxVesselDistanceProtocol);
            this.tabPageVesselDistance.Controls.Add(this.labelVesselDistancePort);
            this.tabPageVesselDistance.Controls.Add(this.labelVesselDistance);
            this.tabPageVesselDistance.Controls.Add(this.numericUpDownVesselDistance);
            resources.ApplyResources(this.tabPageVesselDistance, "tabPageVesselDistance");
            this.tabPageVesselDistance.Name = "tabPageVesselDistance";
            // 
            // comboBoxDistanceSource
            // 
            this.comboBoxDistanceSource.Items.AddRange(new object[] {
            resources.GetString("comboBoxDistanceSource.Items"),
            resources.GetString("comboBoxDistanceSource.Items1"),
            resources.GetString("comboBoxDistanceSource.Items2"),
            resources.GetString("comboBoxDistanceSource.Items3")});
            resources.ApplyResources(this.comboBoxDistanceSource, "comboBoxDistanceSource");
            this.comboBoxDistanceSource.Name = "comboBoxDistanceSource";
            this.comboBoxDistanceSource.SelectedIndexChanged += new System.EventHandler(this.comboBoxDistanceSource_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // buttonVesselDistanceSetup
            // 
            resources.ApplyResources(this.buttonVesselDistanceSetup, "buttonVesselDistanceSetup");
            this.buttonVesselDistanceSetup.Name = "buttonVesselDistanceSetup";
            this.buttonVesselDistanceSetup.Click += new System.EventHandler(this.buttonVesselDistanceSetup_Click);
            // 
            // comboBoxVesselDistancePort
            // 
            resources.ApplyResources(this.comboBoxVesselDistancePort, "comboBoxVesselDistancePort");
            this.comboBoxVesselDistancePort.Items.AddRange(new object[] {
            resources.GetString("comboBoxVesselDistancePort.Items")});
            this.comboBoxVesselDistancePort.Name = "comboBoxVesselDistancePort";
            this.comboBoxVesselDistancePort.SelectionChangeCommitted += new System.EventHandler(this.comboBoxVesselDistancePort_SelectionChangeCommitted);
            // 
            // labelVesselDistanceProtocol
            // 
            resources.ApplyResources(this.labelVesselDistanceProtocol, "labelVesselDistanceProtocol");
            this.labelVesselDistanceProtocol.Name = "labelVesselDistanceProtocol";
            // 
            // comboBoxVesselDistanceProtocol
            // 
            resources.ApplyResources(this.comboBoxVesselDistanceProtocol, "comboBoxVesselDistanceProtocol");
            this.comboBoxVesselDistanceProtocol.Items.AddRange(new object[] {
            resources.GetString("comboBoxVesselDistanceProtocol.Items")});
            this.comboBoxVesselDistanceProtocol.Name = "comboBoxVesselDistanceProtocol";
            // 
            // labelVesselDistancePort
            // 
            resources.ApplyResources(this.labelVesselDistancePort, "labelVesselDistancePort");
            this.labelVesselDistancePort.Name = "labelVesselDistancePort";
            // 
            // labelVesselDistance
            // 
            resources.ApplyResources(this.labelVesselDistance, "labelVesselDistance");
            this.labelVesselDistance.Name = "labelVesselDistance";
            // 
            // numericUpDownVesselDistance
            // 
            this.numericUpDownVesselDistance.DecimalPlaces = 3;
            this.numericUpDownVesselDistance.Increment = new decimal(new int[] {
            5,
            0,
            0,
            196608});
            resources.ApplyResources(this.numericUpDownVesselDistance, "numericUpDownVesselDistance");
            this.numericUpDownVesselDistance.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numericUpDownVesselDistance.Name = "numericUpDownVesselDistance";
            // 
            // tabPageHeading
            // 
            this.tabPageHeading.Controls.Add(this.textBoxHeadingTalker);
            this.tabPageHeading.Controls.Add(this.label5);
            this.tabPageHeading.Controls.Add(this.label6);
            this.tabPageHeading.Controls.Add(this.comboBoxHeadingPort);
            this.tabPageHeading.Controls.Add(this.buttonHeadingSetup);
            this.tabPageHeading.Controls.Add(this.label7);
            this.tabPageHeading.Controls.Add(this.comboBoxHeadingSentence);
            resources.ApplyResources(this.tabPageHeading, "tabPageHeading");
            this.tabPageHeading.Name = "tabPageHeading";
            // 
            // textBoxHeadingTalker
            // 
            resources.ApplyResources(this.textBoxHeadingTalker, "textBoxHeadingTalker");
            this.textBoxHeadingTalker.Name = "textBoxHeadingTalker";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // comboBoxHeadingPort
            // 
            resources.ApplyResources(this.comboBoxHeadingPort, "comboBoxHeadingPort");
            this.comboBoxHeadingPort.Items.AddRange(new object[] {
            resources.GetString("comboBoxHeadingPort.Items")});
            this.comboBoxHeadingPort.Name = "comboBoxHeadingPort";
            this.comboBoxHeadingPort.SelectionChangeCommitted += new System.EventHandler(this.comboBoxHeadingPort_SelectionChangeCommitted);
            // 
            // buttonHeadingSetup
            // 
            resources.ApplyResources(this.buttonHeadingSetup, "buttonHeadingSetup");
            this.buttonHeadingSetup.Name = "buttonHeadingSetup";
            this.buttonHeadingSetup.Click += new System.EventHandler(this.buttonHeadingSetup_Click);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // comboBoxHeadingSentence
            // 
            resources.ApplyResources(this.comboBoxHeadingSentence, "comboBoxHeadingSentence");
            this.comboBoxHeadingSentence.Items.AddRange(new object[] {
            resources.GetString("comboBoxHeadingSentence.Items"),
            resources.GetString("comboBoxHeadingSentence.Items1"),
            resources.GetString("comboBoxHeadingSentence.Items2"),
            resources.GetString("comboBoxHeadingSentence.Items3"),
            resources.GetString("comboBoxHeadingSentence.Items4")});
            this.comboBoxHeadingSentence.Name = "comboBoxHeadingSentence";
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // NavigationForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.tabVesselDistance);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NavigationForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.NavigationForm_Closing);
            this.tabVesselDistance.ResumeLayout(false);
            this.tabPagePosition.ResumeLayout(false);
            this.tabPagePosition.PerformLayout();
            this.tabPageSpeed.ResumeLayout(false);
            this.tabPageSpeed.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSpeed)).EndInit();
            this.tabPageVesselDistance.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownVesselDistance)).EndInit();
            this.tabPageHeading.ResumeLayout(false);
            this.tabPageHeading.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #region RemoteCommandManagement.IDataSourceObserver Members
        /// <summary>
        /// Only stores the new prefix. Existing subscriptions are not renewed, so the change takes
        /// effect the next time a set is polled or a setup form is opened.
        /// </summary>
        public void NotifyActiveSourceChanged(System.String bstrServerApplication)
        {
            this.serverApplicationPrefix = bstrServerApplication;
        }
        #endregion

        /// <summary>
        /// Runs the dialog modally whatever lModeless holds, and always returns 0. Any exception is
        /// swallowed, including the one TerminateParameters would raise if Initialize had not
        /// created paramSet.
        /// </summary>
        public UInt32 Activate(Int32 lModeless)
        {
            try
            {
                if (stateStorage != null)
                {
                    // Restores the saved window position before the window first appears, passing
                    // the storage kept by an earlier LoadState or SaveState.
                    LoadState(stateStorage, false, null);
                }
                // Blocks until the form closes. By then the Closing handler has already saved the
                // position and released the services, and only after that are the parameters
                // terminated here.
                ShowDialog();
                TerminateParameters();
                this.integrator = null;
                this.ParameterServer = null;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Takes the host's services and reads the parameters from its parameter server.
        /// </summary>
        public void Initialize(Lornevia.CommonAndInterfaces.Interop.ComponentManagement.IComponentIntegrator pIntegrator)
        {
            // pIntegrator must not be null, because its members are read straight away. This call
            // has to come before Activate, which terminates the sets created here.
            this.integrator = pIntegrator;
            this.ParameterServer = pIntegrator.ParameterServer;
            this.helpManager = pIntegrator.HelpMgr;
            InitializeParameters(this.ParameterServer);
        }

        #region PersistState.IPersistState Members
        /// <summary>
        /// Restores only Top and Left. Height and Width are kept from the current bounds, even
        /// though SaveState also writes them. The current coordinates serve as defaults when a
        /// value is absent, and any failure leaves the bounds as they were.
        /// </summary>
        public void LoadState(object pUnkStateContext,  //IStructuredParameterStorage2
                                bool bPartialLoad,
                                object pIUnkClientsEnum)
        {
            try
            {
                // The as cast yields null when the context lacks this interface. Activate and the
                // Closing handler then skip loading and saving.
                this.stateStorage = pUnkStateContext as Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage.IStructuredParameterStorage2;
                ParamStg ps = new ParamStg(pUnkStateContext);
                int top = ps.GetLongValue("Top", this.Bounds.Top);
                int left = ps.GetLongValue("Left", this.Bounds.Left);
                int height = this.Bounds.Height;
                int width = this.Bounds.Width;
                this.SetBounds(left, top, width, height);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes all four bounds and keeps the context for the Closing handler. Errors are
        /// swallowed, so a failed save does not stop the form from closing.
        /// </summary>
        public void SaveState(object pUnkStateContext,  //IStructuredParameterStorage2
                                bool bPartialSave,
                                object pIUnkClientsEnum)
        {
            try
            {
                this.stateStorage = pUnkStateContext as Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage.IStructuredParameterStorage2;
                ParamStg ps = new ParamStg(pUnkStateContext);
                ps.SetLongValue("Top", this.Bounds.Top);
                ps.SetLongValue("Left", this.Bounds.Left);
                ps.SetLongValue("Height", this.Bounds.Height);
                ps.SetLongValue("Width", this.Bounds.Width);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Private functions

        /// <summary>
        /// Chooses the setup dialog by the start of the port name: names starting "Serial" get the
        /// serial form and names starting "Lan" get the LAN form. Any other name, "None" included,
        /// only shows a message box with the port name as its caption. Each form is shown modally
        /// and disposed once it closes.
        /// </summary>
        private void PortSetupForm(string sPort)
        {
            if (sPort.StartsWith("Serial"))
            {
                SerialPortSetupForm spsf = new SerialPortSetupForm(sPort, this.serverApplicationPrefix, this.integrator);
                spsf.ShowDialog();
                spsf.Dispose();
            }
            else if (sPort.StartsWith("Lan"))
            {
                LanPortSetupForm psf = new LanPortSetupForm(sPort, this.serverApplicationPrefix, this.integrator, true, false, null);
                psf.ShowDialog();
                psf.Dispose();
            }
            else
                MessageBox.Show("Invalid Port", sPort);
        }

        /// <summary>
        /// The order matters here. Each proxy is bound to its path and added, the handlers and
        /// controls are attached, and only then is the set subscribed. Handlers that return on a
        /// ByInit change ignore whatever the proxies report with that type, so they react only to
        /// later changes.
        /// </summary>
        private void InitializeParameters(object srv)
        {
            // Debug.Assert is compiled only into debug builds. In a release build a null srv
            // reaches the ParameterProxySet constructor unchecked.
            Debug.Assert(srv != null);
            paramSet = new ParameterProxySet(srv);
            string sensorsName = "SensorIOControl/Sensors/";
            paramSet.Add(operationMode.Initialize("OperationControl/OperationMode"));
            paramSet.Add(availablePorts.Initialize("SensorIOControl/HWPortManager/AvailablePorts"));
            if (this.applicationName != "ME70" && this.applicationName != "MS70")
            {
                paramSet.Add(installedTransceivers.Initialize("TransceiverInstallationMgr/InstalledTransceivers"));
            }
            paramSet.Add(distanceSourceOwnship.Initialize("OwnShip/VesselDistanceSource")); // Only used in the local (ER60) server

            // These handlers are attached before paramSet.Subscribe below, so they are already in
            // place for any value that the subscription delivers.
            this.availablePorts.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(AvailablePortsChanged);
            this.installedTransceivers.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(InstalledTransceiversChanged);
            this.distanceSourceOwnship.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(DistanceSourceOwnshipChanged);

            // Builds each sensor's port path. For the position sensor this is
            // "SensorIOControl/Sensors/GPS/PortNo".
            paramSet.Add(distancePort.Initialize(sensorsName + DistanceSensorString + "/" + SensorPortNoString));
            paramSet.Add(positionPort.Initialize(sensorsName + PositionSensorString + "/" + SensorPortNoString));
            paramSet.Add(speedPort.Initialize(sensorsName + SpeedSensorString + "/" + SensorPortNoString));
            paramSet.Add(headingPort.Initialize(sensorsName + HeadingSensorString + "/" + SensorPortNoString));

            // The talker paths follow the same pattern, for example
            // "SensorIOControl/Sensors/Gyro/PreferedTalkerID" for heading.
            paramSet.Add(positionTalkerID.Initialize(sensorsName + PositionSensorString + "/" + TalkerIDString));
            paramSet.Add(headingTalkerID.Initialize(sensorsName + HeadingSensorString + "/" + TalkerIDString));
            paramSet.Add(speedTalkerID.Initialize(sensorsName + SpeedSensorString + "/" + TalkerIDString));

            paramSet.Add(availableSensors.Initialize("SensorIOControl/AvailableSensors"));
            paramSet.Add(distancePortOwnship.Initialize("OwnShip/VesselDistancePort")); // Only used in the local (ER60) server
            distance.Initialize("OwnShip/VesselDistance");
            paramSet.Add(speed.Initialize("OwnShip/Speed")); // Only used in the local (ER60) server
            paramSet.Add(speedSentenceOwnship.Initialize("OwnShip/SpeedSource")); // Only used in the local (ER60) server
            paramSet.Add(positionSentenceOwnship.Initialize("OwnShip/PositionSource")); // Only used in the local (ER60) server
            paramSet.Add(distanceSentenceOwnship.Initialize("OwnShip/VesselDistanceSentence")); // Only used in the local (ER60) server
            paramSet.Add(manualSpeed.Initialize("OwnShip/ManualSpeed")); // Only used in the local (ER60) server
            paramSet.Add(headingSentenceOwnship.Initialize("OwnShip/HeadingSource")); // Only used in the local (ER60) server

            // Attach binds each proxy to its control. From this point the control and the proxy
            // value are kept together by the proxy classes.
            this.speedSentenceOwnship.Attach(this.comboBoxSpeedProtocol);
            this.positionSentenceOwnship.Attach(this.comboBoxPositionProtocol);
            this.distanceSentenceOwnship.Attach(this.comboBoxVesselDistanceProtocol);
            this.headingSentenceOwnship.Attach(this.comboBoxHeadingSentence);

            this.distance.Attach(this.numericUpDownVesselDistance);
            this.speed.Attach(this.numericUpDownSpeed);
            this.manualSpeed.Attach(this.checkBoxManualSpeed);
            this.positionTalkerID.Attach(this.textBoxTalkerIDPosition);
            this.headingTalkerID.Attach(this.textBoxHeadingTalker);
            this.speedTalkerID.Attach(this.textBoxTalkerIDSpeed);

            this.speed.scaleFactor = 1.9438444924406m;

            this.distancePortOwnship.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(DistancePortOwnshipChanged);
            this.distancePort.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(DistancePortChanged);
            this.positionPort.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(PositionPortChanged);
            this.speedPort.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(SpeedPortChanged);
            this.operationMode.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(OperationModeChanged);
            this.availableSensors.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(AvailableSensorsChanged);
            this.manualSpeed.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(ManualSpeedChanged);
            this.headingPort.ValueChangeEvent += new ParameterProxy.ValueChangeEventHandler(HeadingPortChanged);

            // Every state change of the set updates the Apply button through
            // ParameterSetStateChanged.
            paramSet.StateChanged += new ParameterProxySet.StateChangeEventHandler(this.ParameterSetStateChanged);

            // Subscribes with the prefix held at this moment, which is "Local" unless
            // NotifyActiveSourceChanged arrived earlier.
            paramSet.Subscribe(this.serverApplicationPrefix);
            // Because distance is added after the Subscribe call, it is not part of it. Its data
            // source is set by hand here and a single poll fetches its value.
            paramSet.Add(distance);
            distance.DataSource = this.serverApplicationPrefix;
            distance.PollValue();
        }

        /// <summary>
        /// Removes the StateChanged handler before terminating, so ParameterSetStateChanged is no
        /// longer called during or after termination. Both dynamic sets are terminated only if
        /// their callbacks ever built them.
        /// </summary>
        private void TerminateParameters()
        {
            // Removing a newly created delegate works because delegates compare equal when they
            // share the same target and method.
            paramSet.StateChanged -= new ParameterProxySet.StateChangeEventHandler(ParameterSetStateChanged);
            paramSet.Terminate();
            if (this.paramSetPortProtocols != null)
            {
                this.paramSetPortProtocols.Terminate();
            }
            if (this.paramSetSensorPorts != null)
            {
                this.paramSetSensorPorts.Terminate();
            }
        }

        /// <summary>
        /// Drops the host service references so they are not used after close. helpManager is not
        /// cleared.
        /// </summary>
        private void ReleaseServices()
        {
            this.integrator = null;
            this.ParameterServer = null;
            this.stateStorage = null;
        }

        /// <summary>
        /// Derives every enabled state from three inputs: the playback bit, each port combo's
        /// selection, and the distance source mode. Index 0 ("None") disables that sensor's
        /// protocol, talker and setup controls. Example: offline with speed port index 2 leaves the
        /// protocol and talker enabled but the setup button disabled. An index of -1 is not 0, so
        /// it enables them.
        /// </summary>
        private void UpdateControlState()
        {
            bool offline = (operationMode.GetValue() & PlaybackModeBit) != 0;
            this.comboBoxPositionPort.Enabled = !offline;
            this.comboBoxSpeedPort.Enabled = !offline;
            this.comboBoxVesselDistancePort.Enabled = !offline;
            // The vessel distance port combo set here is overridden by the distance-mode block
            // below.
            this.comboBoxHeadingPort.Enabled = !offline;

            this.comboBoxSpeedProtocol.Enabled = (this.comboBoxSpeedPort.SelectedIndex == 0) ? false : true;
            this.textBoxTalkerIDSpeed.Enabled = (this.comboBoxSpeedPort.SelectedIndex == 0) ? false : true;
            this.buttonSpeedSetup.Enabled = (this.comboBoxSpeedPort.SelectedIndex == 0) ? false : !offline;

            // In None or Speed mode the distance port, protocol and setup are disabled. In
            // Datagram or Hardware mode the port is enabled only while online. Hardware mode also
            // disables protocol and setup, and Datagram mode enables them once a real port (index
            // > 0) is chosen.
            if (this.currentDistanceSourceMode == DistanceSourceMode.Speed || this.currentDistanceSourceMode == DistanceSourceMode.None)
            {
                this.comboBoxVesselDistancePort.Enabled = false;
                this.comboBoxVesselDistanceProtocol.Enabled = false;
                this.buttonVesselDistanceSetup.Enabled = false;
            }
            else
            {
                if (!offline)
                {
                    this.comboBoxVesselDistancePort.Enabled = true;
                }
                if (this.currentDistanceSourceMode == DistanceSourceMode.Hardware)
                {
                    this.comboBoxVesselDistanceProtocol.Enabled = false;
                    this.buttonVesselDistanceSetup.Enabled = false;
                }
                else
                {
                    this.comboBoxVesselDistanceProtocol.Enabled = (this.comboBoxVesselDistancePort.SelectedIndex <= 0) ? false : true;
                    this.buttonVesselDistanceSetup.Enabled = (this.comboBoxVesselDistancePort.SelectedIndex <= 0) ? false : !offline;
                }
            }

            // The manual distance value can be edited in every mode except Datagram.
            this.numericUpDownVesselDistance.Enabled = (this.currentDistanceSourceMode == DistanceSourceMode.Datagram) ? false : true;

            this.buttonPositionSetup.Enabled = (this.comboBoxPositionPort.SelectedIndex == 0) ? false : !offline;
            this.comboBoxPositionProtocol.Enabled = (this.comboBoxPositionPort.SelectedIndex == 0) ? false : true;
            this.textBoxTalkerIDPosition.Enabled = (this.comboBoxPositionPort.SelectedIndex == 0) ? false : true;

            // The speed box is enabled only when the server's manualSpeed value is positive.
            // checkBoxManualSpeed_CheckedChanged also sets this state directly from the checkbox.
            this.numericUpDownSpeed.Enabled = (this.manualSpeed.GetValue() <= 0)? false : true;
            this.buttonHeadingSetup.Enabled = (this.comboBoxHeadingPort.SelectedIndex == 0) ? false : !offline;
            this.comboBoxHeadingSentence.Enabled = (this.comboBoxHeadingPort.SelectedIndex == 0) ? false : true;
            this.textBoxHeadingTalker.Enabled = (this.comboBoxHeadingPort.SelectedIndex == 0) ? false : true;
        }

        /// <summary>
        /// Rebuilds the distance port list with "None" always at index 0. Clearing the list removes
        /// any selection, so callers must set one again. Example with ports "Serial1,Lan1,Replay1"
        /// while online: Datagram gives None, Serial1, Lan1; Hardware gives None, Serial1 and then
        /// each installed transceiver; None and Speed give only "None".
        /// </summary>
        private void PopulateDistancePort()
        {
            comboBoxVesselDistancePort.Items.Clear();
            comboBoxVesselDistancePort.Items.Add("None");
            if (this.currentDistanceSourceMode == DistanceSourceMode.Datagram)
            {
                string[] coms = this.availablePortsList;
                bool offline = (operationMode.GetValue() & PlaybackModeBit) != 0;
                if (coms != null)
                {
                    foreach (string com in coms)
                    {
                        // A port containing "eplay" is listed only while offline. Every other port
                        // is always listed.
                        if (com.Contains("eplay") == false || offline == true)
                        {
                            this.comboBoxVesselDistancePort.Items.Add(com);
                        }
                    }
                }
            }
            else if (this.currentDistanceSourceMode == DistanceSourceMode.Hardware)
            {
                string[] coms = this.availablePortsList;
                if (coms != null)
                {
                    foreach (string com in coms)
                    {
                        if (com.StartsWith("Serial"))
                        {
                            this.comboBoxVesselDistancePort.Items.Add(com);
                        }
                    }
                }
                coms = this.installedTransceiversList;
                if (coms != null)
                {
                    foreach (string com in coms)
                    {
                        this.comboBoxVesselDistancePort.Items.Add(com);
                    }
                }
            }
        }

        private void PopulateDistanceSource()
        {
            comboBoxDistanceSource.Items.Clear();
            // Clearing Text as well as Items ensures that no stale entry text stays shown when the
            // new index turns out to be -1.
            comboBoxDistanceSource.Text = "";
            comboBoxDistanceSource.Items.Add("None");
            comboBoxDistanceSource.Items.Add("Speed");
            comboBoxDistanceSource.Items.Add("Datagram");
            bool offline = (operationMode.GetValue() & PlaybackModeBit) != 0;
            if (offline == false)
            {
                comboBoxDistanceSource.Items.Add("Hardware pulse");
            }
            // The enum value is used as the index: None 0, Speed 1, Datagram 2, Hardware 3.
            // "Hardware pulse" is listed only outside playback, so in playback Hardware mode
            // selects nothing and the mode is kept.
            int index = (int)this.currentDistanceSourceMode;
            // Setting SelectedIndex raises SelectedIndexChanged, but that handler returns unless
            // the combo has focus. So the mode is not written back to the server from here.
            comboBoxDistanceSource.SelectedIndex = (index < comboBoxDistanceSource.Items.Count) ? index : -1;
        }

        /// <summary>
        /// Requires a sentence for each of speed, position and heading whenever that sensor's port
        /// is anything other than index 0. This includes -1 (no selection). The first failing
        /// sensor is reported and the rest are not checked. The distance sensor is not checked.
        /// </summary>
        private bool isDataValid()
        {
            if (comboBoxSpeedPort.SelectedIndex != 0 && comboBoxSpeedProtocol.SelectedIndex == -1)
            {
                MessageBox.Show(this, "Both port and NMEA sentence must be specified", "Speed sensor");
                return false;
            }
            if (comboBoxPositionPort.SelectedIndex != 0 && comboBoxPositionProtocol.SelectedIndex == -1)
            {
                MessageBox.Show(this, "Both port and NMEA sentence must be specified", "Position sensor");
                return false;
            }
            if (comboBoxHeadingPort.SelectedIndex != 0 && comboBoxHeadingSentence.SelectedIndex == -1)
            {
                MessageBox.Show(this, "Both port and NMEA sentence must be specified", "Heading sensor");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks up the protocol proxy for the port. If the port already uses the wanted protocol
        /// or "None", or no sensor uses it, the change is allowed. Otherwise the user confirms, and
        /// the conflicting sensors are moved to "None". A port absent from the set is also allowed.
        /// The method expects AvailablePortsChanged to have built paramSetPortProtocols.
        /// </summary>
        private bool isPortChangeOK(string port, string protocol)
        {
            foreach (SerialPortProtocolParameter sppp in paramSetPortProtocols.Parameters)
            {
                if (sppp.serialPort == port)
                {
                    if (sppp.GetValue() == protocol || sppp.GetValue() == "None")
                    {
                        return true;
                    }
                    else
                    {
                        // Joins the names of every sensor currently on this port with commas. For
                        // example, GPS and Gyro on the same port give "GPS,Gyro".
                        string usedBy = null;
                        foreach (SensorPortParameter spp in paramSetSensorPorts.Parameters)
                        {
                            if (spp.GetValue() == port)
                            {
                                if (usedBy == null)
                                {
                                    usedBy = spp.sensor;
                                }
                                else
                                {
                                    usedBy += ",";
                                    usedBy += spp.sensor;
                                }
                            }
                        }
                        if (usedBy == null)
                        {
                            return true;
                        }
                        else
                        {
                            string confirmMessage = port + " is already used by the following sensor(s):\r\n\r\n" + usedBy + "\r\n\r\n";
                            confirmMessage += "Continue will release the port from the conflicting sensors(s)";
                            // On OK, each sensor listed is split back out of the joined string and
                            // its PortNo is set to "None" through paramSet. Cancel returns false,
                            // and the caller then rolls its own port back.
                            if (DialogResult.OK == MessageBox.Show(this, confirmMessage, "Port protocol conflict", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
                            {
                                string[] sensors = usedBy.Split(new char[] { ',' });
                                foreach (string sensor in sensors)
                                {
                                    string name = "SensorIOControl/Sensors/" + sensor + "/PortNo";
                                    this.paramSet.SetStr(name, "None");
                                }
                                return true;
                            }
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        #endregion

        #region Parameter changed callback functions

        /// <summary>
        /// Maps the server's distance source string to a mode and a combo index: "Hardware" gives
        /// 3, "SensorInput" gives 2, "Speed" gives 1, and any other non-empty value gives None (0).
        /// An empty value changes nothing.
        /// </summary>
        public void DistanceSourceOwnshipChanged(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if(args.changeType == ParameterProxy.ChangeType.ByInit)
            {
                return; // Ignore
            }
            // Server callbacks can arrive off the UI thread. In that case the same handler and
            // arguments are posted to the UI thread with BeginInvoke, which does not wait, and
            // this call returns.
            if (InvokeRequired)
            {
                BeginInvoke(new ParameterProxy.ValueChangeEventHandler(DistanceSourceOwnshipChanged), new object[] { sender, args });
            }
            else
            {
                string theValue = args.parameterValue.ToString();
                if (theValue.Length == 0)
                {
                    return;
                }
                if (theValue.CompareTo("Hardware") == 0)
                {
                    this.currentDistanceSourceMode = DistanceSourceMode.Hardware;
                    // Index 3 exists only when "Hardware pulse" is listed, which happens outside
                    // playback. In playback the combo is left with no selection.
                    this.comboBoxDistanceSource.SelectedIndex = (this.comboBoxDistanceSource.Items.Count > 3) ? 3 : -1;
                }
                else if (theValue.CompareTo("SensorInput") == 0)
                {
                    this.currentDistanceSourceMode = DistanceSourceMode.Datagram;
                    this.comboBoxDistanceSource.SelectedIndex = 2;
                }
                else if (theValue.CompareTo("Speed") == 0)
                {
                    this.currentDistanceSourceMode = DistanceSourceMode.Speed;
                    this.comboBoxDistanceSource.SelectedIndex = 1;
                }
                else
                {
                    this.currentDistanceSourceMode = DistanceSourceMode.None;
                    this.comboBoxDistanceSource.SelectedIndex = 0;
                }
                // Update port number field
                UpdateControlState();
                PopulateDistancePort();
            }
        }

        /// <summary>
        /// Applies the server's port only in Hardware mode, because the Datagram port comes through
        /// DistancePortChanged. FindStringExact returns -1 for an unlisted name, which clears the
        /// selection.
        /// </summary>
        public void DistancePortOwnshipChanged(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.changeType == ParameterProxy.ChangeType.ByInit)
            {
                return; // Ignore
            }
            if (InvokeRequired)
            {
                BeginInvoke(new ParameterProxy.ValueChangeEventHandler(DistancePortOwnshipChanged), new object[] { sender, args });
            }
            else
            {
                if (this.currentDistanceSourceMode == DistanceSourceMode.Hardware)
                {
                    this.comboBoxVesselDistancePort.SelectedIndex = this.comboBoxVesselDistancePort.FindStringExact(args.parameterValue.ToString());
                    UpdateControlState();
                }
            }
        }


        /// <summary>
        /// Handles every change type, including the initial one. A port is added to the speed,
        /// position and heading lists only if the speed list does not already hold it, so the three
        /// lists are expected to stay in step. Ports are never removed. The playback filter uses
        /// the mode at the time of the callback, and OperationModeChanged does not rebuild these
        /// lists.
        /// </summary>
        public void AvailablePortsChanged(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ParameterProxy.ValueChangeEventHandler(AvailablePortsChanged), new object[] { sender, args });
            }
            else
            {
                this.availablePortsList = args.parameterValue.ToString().Split(new char[] { ',' });

                if (this.availablePortsList != null)
                {
                    foreach (string com in this.availablePortsList)
                    {
                        // "eplay" matches both "Replay" and "replay". Such ports are listed only
                        // while the playback bit is set. A port already listed is not added again.
                        if ((com.Contains("eplay") == false || (operationMode.GetValue() & PlaybackModeBit) != 0) && this.comboBoxSpeedPort.FindStringExact(com) == -1)
                        {
                            this.comboBoxSpeedPort.Items.Add(com);
                            this.comboBoxPositionPort.Items.Add(com);
                            this.comboBoxHeadingPort.Items.Add(com);
                        }
                    }
                }
                PopulateDistancePort();

                if (this.availablePortsList != null && this.availablePortsList.Length > 0)
                {
                    // The protocol set is replaced rather than updated: the old set is terminated
                    // and a new one is built with one proxy per port path. For example, "Lan1"
                    // maps to "SensorIOControl/HWPortManager/Lan1/Protocol".
                    if (paramSetPortProtocols == null)
                    {
                        paramSetPortProtocols = new ParameterProxySet(this.ParameterServer);
                    }
                    else
                    {
                        paramSetPortProtocols.Terminate();
                        paramSetPortProtocols = null;
                        paramSetPortProtocols = new ParameterProxySet(this.ParameterServer);
                    }
                    foreach (string port in this.availablePortsList)
                    {
                        SerialPortProtocolParameter prm = new SerialPortProtocolParameter();
                        prm.serialPort = port;
                        paramSetPortProtocols.Add(prm.Initialize("SensorIOControl/HWPortManager/" + port + "/Protocol"));
                    }
                    this.paramSetPortProtocols.ParameterChanged += new ParameterProxySet.ParameterChangeEventHandler(this.SerialPortProtocolChanged);
                    // The handler is attached before the poll, so polled values are already
                    // reported through SerialPortProtocolChanged.
                    this.paramSetPortProtocols.PollValues(this.serverApplicationPrefix);
                }
            }
        }

        /// <summary>
        /// Rebuilds the sensor-port set in the same way as the protocol set, with one proxy per
        /// sensor at "SensorIOControl/Sensors/&lt;sensor&gt;/PortNo", and then polls it.
        /// </summary>
        public void AvailableSensorsChanged(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ParameterProxy.ValueChangeEventHandler(AvailableSensorsChanged), new object[] { sender, args });
            }
            else
            {
                string[] availableSensorsList = args.parameterValue.ToString().Split(new char[] { ',' });
                if (availableSensorsList != null && availableSensorsList.Length > 0)
                {
                    if (paramSetSensorPorts == null)
                    {
                        paramSetSensorPorts = new ParameterProxySet(this.ParameterServer);
                    }
                    else
                    {
                        paramSetSensorPorts.Terminate();
                        paramSetSensorPorts = null;
                        paramSetSensorPorts = new ParameterProxySet(this.ParameterServer);
                    }
                    foreach (string sensor in availableSensorsList)
                    {
                        SensorPortParameter prm = new SensorPortParameter();
                        prm.sensor = sensor;
                        paramSetSensorPorts.Add(prm.Initialize("SensorIOControl/Sensors/" + sensor + "/PortNo"));
                    }
                    this.paramSetSensorPorts.ParameterChanged += new ParameterProxySet.ParameterChangeEventHandler(this.SensorPortsChanged);
                    this.paramSetSensorPorts.PollValues(this.serverApplicationPrefix);
                }
            }
        }

        /// <summary>
        /// Returns before the thread check on an initial change or a null value, so neither is ever
        /// marshalled or split.
        /// </summary>
        public void InstalledTransceiversChanged(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.changeType == ParameterProxy.ChangeType.ByInit)
            {
                return; // Ignore
            }
            if (args.parameterValue == null)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new ParameterProxy.ValueChangeEventHandler(InstalledTransceiversChanged), new object[] { sender, args });
            }
            else
            {
                this.installedTransceiversList = args.parameterValue.ToString().Split(new char[] { ',' });
                PopulateDistancePort();
            }
        }

        /// <summary>
        /// The speed, position and heading port handlers all work the same way: they select the
        /// reported port by its exact text, or clear the selection if it is missing, and then
        /// recompute the enabled states.
        /// </summary>
        public void SpeedPortChanged(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.changeType == ParameterProxy.ChangeType.ByInit)
            {
                return; // Ignore
            }
            if (InvokeRequired)
            {
                BeginInvoke(new ParameterProxy.ValueChangeEventHandler(SpeedPortChanged), new object[] { sender, args });
            }
            else
            {
                this.comboBoxSpeedPort.SelectedIndex = this.comboBoxSpeedPort.FindStringExact(args.parameterValue.ToString());
                UpdateControlState();
            }
        }

        public void PositionPortChanged(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.changeType == ParameterProxy.ChangeType.ByInit)
            {
                return; // Ignore
            }
            if (InvokeRequired)
            {
                BeginInvoke(new ParameterProxy.ValueChangeEventHandler(PositionPortChanged), new object[] { sender, args });
            }
            else
            {
                this.comboBoxPositionPort.SelectedIndex = this.comboBoxPositionPort.FindStringExact(args.parameterValue.ToString());
                UpdateControlState();
            }
        }

        /// <summary>
        /// Applies the server's distance port only in Datagram mode. In Hardware mode the port
        /// shown comes from distancePortOwnship instead.
        /// </summary>
        public void DistancePortChanged(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.changeType == ParameterProxy.ChangeType.ByInit)
            {
                return; // Ignore
            }
            if (InvokeRequired)
            {
                BeginInvoke(new ParameterProxy.ValueChangeEventHandler(DistancePortChanged), new object[] { sender, args });
            }
            else
            {
                if (this.currentDistanceSourceMode == DistanceSourceMode.Datagram)
                {
                    this.comboBoxVesselDistancePort.SelectedIndex = this.comboBoxVesselDistancePort.FindStringExact(args.parameterValue.ToString());
                    UpdateControlState();
                }
            }
        }

        public void HeadingPortChanged(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.changeType == ParameterProxy.ChangeType.ByInit)
            {
                return; // Ignore
            }
            if (InvokeRequired)
            {
                BeginInvoke(new ParameterProxy.ValueChangeEventHandler(HeadingPortChanged), new object[] { sender, args });
            }
            else
            {
                this.comboBoxHeadingPort.SelectedIndex = this.comboBoxHeadingPort.FindStringExact(args.parameterValue.ToString());
                UpdateControlState();
            }
        }

        /// <summary>
        /// The Apply button is enabled exactly when the main set holds pending changes.
        /// </summary>
        private void ParameterSetStateChanged(object sender, EventArgs e)
        {
            this.buttonApply.Enabled = paramSet.HasChanges();
        }

        /// <summary>
        /// Runs IsValid on the protocol set once it is on the UI thread. No other state is touched.
        /// </summary>
        public void SerialPortProtocolChanged(object sender, ParameterProxySet.ParameterChangeEventArgs args)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ParameterProxySet.ParameterChangeEventHandler(this.SerialPortProtocolChanged), new object[] { sender, args });
            }
            else
            {
                this.paramSetPortProtocols.IsValid();
            }
        }
        public void SensorPortsChanged(object sender, ParameterProxySet.ParameterChangeEventArgs args)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ParameterProxySet.ParameterChangeEventHandler(SensorPortsChanged), new object[] { sender, args });
            }
            else
            {
                this.paramSetSensorPorts.IsValid();
            }
        }

        /// <summary>
        /// Rebuilds the distance source list, because "Hardware pulse" depends on the playback bit,
        /// and then recomputes the enabled states. The distance port list is not rebuilt here.
        /// </summary>
        public void OperationModeChanged(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.changeType == ParameterProxy.ChangeType.ByInit)
            {
                return; // Ignore
            }
            if (InvokeRequired)
            {
                BeginInvoke(new ParameterProxy.ValueChangeEventHandler(OperationModeChanged), new object[] { sender, args });
            }
            else
            {
                PopulateDistanceSource();
                UpdateControlState();
            }
        }

        /// <summary>
        /// On the initial value, a positive manual-speed setting sets the speed box Minimum to zero
        /// before the change is ignored. Later changes only recompute the enabled states.
        /// </summary>
        public void ManualSpeedChanged(object sender, ParameterProxy.ValueChangeEventArgs args)
        {
            if (args.changeType == ParameterProxy.ChangeType.ByInit)
            {
                if ((int)args.parameterValue > 0)
                {
                    numericUpDownSpeed.Minimum = 0.0m;
                }
                return; // Ignore
            }
            if (InvokeRequired)
            {
                BeginInvoke(new ParameterProxy.ValueChangeEventHandler(ManualSpeedChanged), new object[] { sender, args });
            }
            else
            {
                UpdateControlState();
            }
        }

        #endregion

        #region GUI event handler functions
        private void comboBoxPositionPort_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // This function will not be called by MMI (only by the user) !!!
            this.positionPort.SetValue(this.comboBoxPositionPort.SelectedItem.ToString());
            UpdateControlState();
        }

        private void comboBoxSpeedPort_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // This function will not be called by MMI (only by the user) !!!
            this.speedPort.SetValue(this.comboBoxSpeedPort.SelectedItem.ToString());
            UpdateControlState();
        }

        private void comboBoxVesselDistancePort_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // This function will not be called by MMI (only by the user) !!!
            string portName = this.comboBoxVesselDistancePort.SelectedItem.ToString();
            // The same name goes into both distance port proxies. Apply uses distancePort for the
            // Datagram protocol check and distancePortOwnship for the Hardware transceiver source.
            this.distancePort.SetValue(portName);
            this.distancePortOwnship.SetValue(portName);
            UpdateControlState();
        }

        private void comboBoxHeadingPort_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // This function will not be called by MMI (only by the user) !!!
            this.headingPort.SetValue(this.comboBoxHeadingPort.SelectedItem.ToString());
            UpdateControlState();
        }

        private void comboBoxDistanceSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index changes made while the combo lacks focus, such as those from
            // PopulateDistanceSource and DistanceSourceOwnshipChanged, do nothing here. This keeps
            // server-driven updates from being written back.
            if (!comboBoxDistanceSource.Focused)
            {
                return;
            }
            switch (this.comboBoxDistanceSource.SelectedIndex)
            {
                case 0:
                    this.currentDistanceSourceMode = DistanceSourceMode.None;
                    this.distanceSourceOwnship.SetValue("None");
                    break;
                case 1:
                    this.currentDistanceSourceMode = DistanceSourceMode.Speed;
                    this.distanceSourceOwnship.SetValue("Speed");
                    break;
                case 2:
                    this.currentDistanceSourceMode = DistanceSourceMode.Datagram;
                    this.distanceSourceOwnship.SetValue("SensorInput");
                    // Marks the port and sentence as changed even when their values are the same,
                    // so they count as pending changes after a switch to Datagram.
                    this.distancePort.SetChanged();
                    this.distanceSentenceOwnship.SetChanged();
                    break;
                case 3:
                    this.currentDistanceSourceMode = DistanceSourceMode.Hardware;
                    this.distanceSourceOwnship.SetValue("Hardware");
                    break;
                default:
                    break;
            }

            PopulateDistancePort();

            // Tries to reselect the stored port. If it is no longer listed, the proxy falls back
            // to the first item, which is always "None". Example: a stored "Serial3" that is not
            // in the list becomes "None" at index 0. Hardware mode does the same with
            // distancePortOwnship.
            if (this.currentDistanceSourceMode == DistanceSourceMode.Datagram)
            {
                int index = this.comboBoxVesselDistancePort.FindStringExact(this.distancePort.GetValue());
                if (index == -1 && this.comboBoxVesselDistancePort.Items.Count > 0)
                {
                    this.distancePort.SetValue(this.comboBoxVesselDistancePort.Items[0].ToString());
                    index = 0;
                }
                this.comboBoxVesselDistancePort.SelectedIndex = index;
            }
            else if (this.currentDistanceSourceMode == DistanceSourceMode.Hardware)
            {
                int index = this.comboBoxVesselDistancePort.FindStringExact(this.distancePortOwnship.GetValue());
                if (index == -1 && this.comboBoxVesselDistancePort.Items.Count > 0)
                {
                    this.distancePortOwnship.SetValue(this.comboBoxVesselDistancePort.Items[0].ToString());
                    index = 0;
                }
                this.comboBoxVesselDistancePort.SelectedIndex = index;
            }
            
            UpdateControlState();
        }

        private void buttonPositionSetup_Click(object sender, System.EventArgs e)
        {
            // Each setup button passes the combo's text to PortSetupForm. The buttons are disabled
            // when "None" is selected, so normally a real port name is passed.
            PortSetupForm(this.comboBoxPositionPort.Text);
        }

        private void buttonSpeedSetup_Click(object sender, System.EventArgs e)
        {
            PortSetupForm(this.comboBoxSpeedPort.Text);
        }

        private void buttonVesselDistanceSetup_Click(object sender, System.EventArgs e)
        {
            PortSetupForm(this.comboBoxVesselDistancePort.Text);
        }

        private void buttonHeadingSetup_Click(object sender, System.EventArgs e)
        {
            PortSetupForm(this.comboBoxHeadingPort.Text);
        }

        /// <summary>
        /// Validates first, then runs the full Apply (which validates again) and closes with OK. If
        /// a port conflict is cancelled during Apply, that port is rolled back but the dialog still
        /// closes.
        /// </summary>
        private void OK_Click(object sender, System.EventArgs e)
        {
            if (!isDataValid())
            {
                return;
            }
            buttonApply_Click(sender, e);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// After validation, each changed port other than "None" is checked for a protocol
        /// conflict. If the check passes, its hardware port is switched to "Nmea"; if it fails, the
        /// change is rejected and the value polled again. The chosen ports are then copied into the
        /// sensor-port proxies, and the main set accepts its changes.
        /// </summary>
        private void buttonApply_Click(object sender, System.EventArgs e)
        {
            if (!isDataValid())
            {
                return;
            }
            if (this.positionPort.HasChanged() && this.positionPort.GetValue().CompareTo("None") != 0)
            {
                if (isPortChangeOK(this.positionPort.GetValue(), "Nmea"))
                {
                    // For position port "Serial1" this writes "Nmea" to
                    // "SensorIOControl/HWPortManager/Serial1/Protocol".
                    string psn = "SensorIOControl/HWPortManager/" + this.positionPort.GetValue()+"/";
                    this.paramSet.SetStr(psn + ProtocolString, "Nmea");
                }
                else
                {
                    this.positionPort.RejectChanges();
                    this.positionPort.PollValue();
                }
            }

            if (this.speedPort.HasChanged() && this.speedPort.GetValue().CompareTo("None") != 0)
            {
                if (isPortChangeOK(this.speedPort.GetValue(), "Nmea"))
                {
                    string psn = "SensorIOControl/HWPortManager/" + this.speedPort.GetValue()  + "/";
                    this.paramSet.SetStr(psn + ProtocolString, "Nmea");
                }
                else
                {
                    this.speedPort.RejectChanges();
                    this.speedPort.PollValue();
                }
            }

            // Updates the transceiver distance source when the distance port or distance source
            // changed. Only Hardware mode with a port not starting "Ser" or "Lan" writes the port
            // name, for example a transceiver name. Every other case writes an empty string.
            if (this.distancePortOwnship.HasChanged() || this.distanceSourceOwnship.HasChanged())
            {
                string psn = "TransceiverMgr/TransceiverDistanceSensorSource";
                if (this.currentDistanceSourceMode == DistanceSourceMode.Hardware)
                {
                    if (this.distancePortOwnship.GetValue().StartsWith("Ser") || this.distancePortOwnship.GetValue().StartsWith("Lan"))
                    {
                        this.paramSet.SetStr(psn, "");
                    }
                    else
                    {
                        this.paramSet.SetStr(psn, this.distancePortOwnship.GetValue());
                    }
                }
                else
                {
                    this.paramSet.SetStr(psn, "");
                }
            }
            // Hardware mode discards any pending Datagram port or sentence change. Only Datagram
            // mode runs the protocol check for the distance port, and a failed check rolls back
            // both distance port proxies.
            if (this.currentDistanceSourceMode == DistanceSourceMode.Hardware)
            {
                this.distancePort.RejectChanges(); // Never Change this value when in hardware mode
                this.distanceSentenceOwnship.RejectChanges(); // Never Change this value when in hardware mode
            }
            else if (this.currentDistanceSourceMode == DistanceSourceMode.Datagram)
            {
                if (this.distancePort.HasChanged() && this.distancePort.GetValue().CompareTo("None") != 0)
                {
                    if (isPortChangeOK(this.distancePort.GetValue(), "Nmea"))
                    {
                        string psn = "SensorIOControl/HWPortManager/" + this.distancePort.GetValue() + "/";
                        this.paramSet.SetStr(psn + ProtocolString, "Nmea");
                    }
                    else
                    {
                        this.distancePort.RejectChanges();
                        this.distancePort.PollValue();
                        this.distancePortOwnship.RejectChanges();
                        this.distancePortOwnship.PollValue();
                    }
                }
            }

            if (this.headingPort.HasChanged() && this.headingPort.GetValue().CompareTo("None") != 0)
            {
                if (isPortChangeOK(this.headingPort.GetValue(), "Nmea"))
                {
                    string psn = "SensorIOControl/HWPortManager/" + this.headingPort.GetValue() + "/";
                    this.paramSet.SetStr(psn + ProtocolString, "Nmea");
                }
                else
                {
                    this.headingPort.RejectChanges();
                    this.headingPort.PollValue();
                }
            }

            // Copies each changed port into the matching sensor's PortNo proxy. HasChanged is
            // checked again at this point, after the RejectChanges calls above. This loop needs
            // AvailableSensorsChanged to have built paramSetSensorPorts.
            foreach (SensorPortParameter spp in this.paramSetSensorPorts.Parameters)
            {
                if (spp.sensor == PositionSensorString && this.positionPort.HasChanged())
                {
                    spp.SetValue(this.positionPort.GetValue());
                }
                if (spp.sensor == SpeedSensorString && this.speedPort.HasChanged())
                {
                    spp.SetValue(this.speedPort.GetValue());
                }
                if (spp.sensor == DistanceSensorString && this.distancePort.HasChanged())
                {
                    spp.SetValue(this.distancePort.GetValue());
                }
                if (spp.sensor == HeadingSensorString && this.headingPort.HasChanged())
                {
                    spp.SetValue(this.headingPort.GetValue());
                }
            }

            // Accepts the main set's changes and refreshes the Apply button from what remains
            // pending.
            paramSet.AcceptChanges();
            this.buttonApply.Enabled = paramSet.HasChanges();
        }

        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            // Help is shown only when the host supplied a help manager.
            if (this.helpManager != null)
            {
                this.helpManager.ShowHelp(this, "ek6_para_navigation.html");
            }
        }

        /// <summary>
        /// Runs for every way of closing, Cancel included. The position is saved while the storage
        /// reference still exists, and only then are the services released.
        /// </summary>
        private void NavigationForm_Closing(object sender, CancelEventArgs e)
        {
            if (stateStorage != null)
            {
                SaveState(stateStorage, false, null);
            }
            ReleaseServices();
        }
        /// <summary>
        /// Enables the speed box straight from the checkbox. Checked unsubscribes speed and marks
        /// it changed, so a typed value counts as a pending change. Unchecked subscribes speed
        /// again.
        /// </summary>
        private void checkBoxManualSpeed_CheckedChanged(object sender, EventArgs e)
        {
            numericUpDownSpeed.Enabled = checkBoxManualSpeed.Checked;
            if (numericUpDownSpeed.Enabled == true)
            {
                this.speed.Unsubscribe();
                this.speed.SetChanged();
            }
            else
            {
                this.speed.Subscribe();
            }
        }

        #endregion

    }
}
