/*
 * Runs NavigationForm as a host does and checks what it writes to the stubs' parameter server.
 * Each test gets a new server loaded from parameters.txt and a new form, may set extra values,
 * then calls Initialize with this class as help manager. Private controls and handlers are reached
 * by reflection, and modal forms are answered by a timer that ticks inside their modal loop; that
 * timer looks through the process-wide Application.OpenForms, so tests are kept from running in
 * parallel.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using HostStandIn;
using Lornevia.CommonAndInterfaces.Interop.HelpManagement;
using Lornevia.ShipAndEnvironmentData.Navigation;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The dialog as a host runs it: the stubs' parameter server with stubs/parameters.txt,
/// Initialize, then the dialog's own controls and handlers.
/// </summary>
public class NavigationFormTests : IHelpMgr, IDisposable
{
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so every test starts from the file's
    /// values and an unused form.
    /// </summary>
    private readonly ParameterServer server = new ParameterServer(File.ReadAllLines("parameters.txt"));
    private readonly NavigationForm form = new NavigationForm();
    private string helpTopic;

    void IHelpMgr.ShowHelp(object pOwner, string bstrTopic)
    {
        helpTopic = bstrTopic;
    }

    public void Dispose()
    {
        // xUnit calls Dispose after each test, releasing the form and any window it has.
        form.Dispose();
    }

    private void Open(params string[] lines)
    {
        foreach (string line in lines)
        {
            // Each line is name=value with a full name; Split keeps only the text up to a second
            // '='. The values are set before Initialize, so the form reads them when it opens.
            server.SetValue(line.Split('=')[0], line.Split('=')[1]);
        }
        form.Initialize(new ComponentIntegrator(server, this));
    }

    private T Get<T>(string field)
    {
        // The name must be a private instance field of NavigationForm; otherwise GetField returns
        // null and the call throws.
        return (T)typeof(NavigationForm).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    private void Call(string handler)
    {
        // The handler must take (object, EventArgs); the form is passed as sender.
        typeof(NavigationForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
    }

    /// <summary>
    /// Selects an item of a combo box as the user does.
    /// </summary>
    private void Choose(string comboBox, string item)
    {
        Get<ComboBox>(comboBox).SelectedItem = item;
        // Setting SelectedItem from code does not raise SelectionChangeCommitted, which WinForms
        // raises only for the user's choice, so the handler is called by hand.
        Call(comboBox + "_SelectionChangeCommitted");
    }

    private string[] Items(string comboBox)
    {
        return Get<ComboBox>(comboBox).Items.Cast<object>().Select(i => i.ToString()).ToArray();
    }

    private object Stored(string name)
    {
        // Names are given without the Local data source.
        return server.GetValue("Local/" + name);
    }

    /// <summary>
    /// Hands the next modal form (a message box or dialog) to answer, from a timer that runs in
    /// its modal loop.
    /// </summary>
    private void WhenModal(Action<Form> answer)
    {
        // Named in full because System.Threading is imported too. This timer ticks on the UI
        // thread, and the message loop of a modal form keeps it ticking while the call under test
        // waits in that loop.
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        timer.Interval = 50;
        timer.Tick += delegate
        {
            // Ticks every 50 ms until a visible modal form is open, then takes the last one
            // opened.
            Form modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
            if (modal != null)
            {
                // Stopped before answering, so one timer answers one form only.
                timer.Dispose();
                answer(modal);
            }
        };
        timer.Start();
    }

    [Fact]
    public void OpeningShowsTheServersSettings()
    {
        Open();
        string[] controls = { "comboBoxPositionPort", "comboBoxPositionProtocol", "textBoxTalkerIDPosition",
                              "comboBoxSpeedPort", "comboBoxSpeedProtocol", "textBoxTalkerIDSpeed", "numericUpDownSpeed",
                              "comboBoxDistanceSource", "comboBoxVesselDistancePort", "comboBoxVesselDistanceProtocol", "numericUpDownVesselDistance",
                              "comboBoxHeadingPort", "comboBoxHeadingSentence", "textBoxHeadingTalker" };
        // Each expected text belongs to the control at the same position in the array above.
        Assert.Equal(new[] { "Serial1", "GGA", "GP", "Serial2", "VHW", "VW", "9.72", "Datagram", "Serial2", "VLW", "1234.500", "Lan1", "HDT", "HE" },
                     controls.Select(c => Get<Control>(c).Text));
    }

    /// <summary>
    /// Each row holds a sensor's port box, its sentence box and item, its talker box, the sensor's
    /// name on the server, and the OwnShip parameter for its sentence.
    /// </summary>
    [Theory]
    [InlineData("comboBoxPositionPort", "comboBoxPositionProtocol", "RMC", "textBoxTalkerIDPosition", "GPS", "PositionSource")]
    [InlineData("comboBoxSpeedPort", "comboBoxSpeedProtocol", "VBW", "textBoxTalkerIDSpeed", "SpeedLog", "SpeedSource")]
    [InlineData("comboBoxHeadingPort", "comboBoxHeadingSentence", "THS", "textBoxHeadingTalker", "Gyro", "HeadingSource")]
    public void ASensorsNewPortSentenceAndTalkerLandOnTheServer(string port, string sentence, string sentenceItem, string talker, string sensor, string source)
    {
        Open();
        // Only the port goes through its commit handler; the sentence and the talker are set
        // straight on their controls.
        Choose(port, "Serial4");
        Get<ComboBox>(sentence).SelectedItem = sentenceItem;
        Get<TextBox>(talker).Text = "II";
        Call("buttonApply_Click");
        Assert.Equal("Serial4", Stored("SensorIOControl/Sensors/" + sensor + "/PortNo"));
        Assert.Equal(sentenceItem, Stored("OwnShip/" + source));
        Assert.Equal("II", Stored("SensorIOControl/Sensors/" + sensor + "/PreferedTalkerID"));
        // Expects the protocol of the newly used port to be set to Nmea as well.
        Assert.Equal("Nmea", Stored("SensorIOControl/HWPortManager/Serial4/Protocol"));
    }

    [Fact]
    public void ManualSpeedTypedInKnotsLandsAsMetresPerSecond()
    {
        Open();
        Get<CheckBox>("checkBoxManualSpeed").Checked = true;
        Get<NumericUpDown>("numericUpDownSpeed").Value = 10m;
        Call("buttonApply_Click");
        // The stub keeps values as given, so this passes only if the form writes the boxed int 1,
        // not a string.
        Assert.Equal(1, Stored("OwnShip/ManualSpeed"));
        // 10 knots / 1.9438444924406 knots per m/s is about 5.1444 m/s, checked to 9 decimal
        // places.
        Assert.Equal(10 / 1.9438444924406, (double)Stored("OwnShip/Speed"), 9);
    }

    [Fact]
    public void VesselDistanceListsThePortsOfEachSourceAndAppliesTheChoice()
    {
        Open();
        // Shown so that the form has a handle and the source box can take focus; DoEvents lets the
        // focus change be processed.
        form.Show();
        Get<TabControl>("tabVesselDistance").SelectedIndex = 2;
        ComboBox source = Get<ComboBox>("comboBoxDistanceSource");
        source.Focus();
        Application.DoEvents();
        Assert.True(source.Focused);
        source.SelectedIndex = 1;
        // Each port list is read right after the source index changes, with the source box
        // focused.
        Assert.Equal(new[] { "None" }, Items("comboBoxVesselDistancePort"));
        source.SelectedIndex = 2;
        Assert.Equal(new[] { "None", "Serial1", "Serial2", "Serial3", "Serial4", "Lan1" }, Items("comboBoxVesselDistancePort"));
        source.SelectedIndex = 3;
        Assert.Equal(new[] { "None", "Serial1", "Serial2", "Serial3", "Serial4", "Transceiver1", "Transceiver2" }, Items("comboBoxVesselDistancePort"));
        Choose("comboBoxVesselDistancePort", "Transceiver2");
        Call("buttonApply_Click");
        // Index 3 is the Hardware source: the transceiver port goes to both the vessel distance
        // port and the transceiver manager, and the distance log keeps its Serial2.
        Assert.Equal("Hardware", Stored("OwnShip/VesselDistanceSource"));
        Assert.Equal("Transceiver2", Stored("OwnShip/VesselDistancePort"));
        Assert.Equal("Transceiver2", Stored("TransceiverMgr/TransceiverDistanceSensorSource"));
        Assert.Equal("Serial2", Stored("SensorIOControl/Sensors/DistanceLog/PortNo"));
        source.SelectedIndex = 2;
        Choose("comboBoxVesselDistancePort", "Serial4");
        Call("buttonApply_Click");
        // Back on index 2, SensorInput: the port moves to the distance log and the transceiver
        // source is cleared to an empty string.
        Assert.Equal("SensorInput", Stored("OwnShip/VesselDistanceSource"));
        Assert.Equal("Serial4", Stored("SensorIOControl/Sensors/DistanceLog/PortNo"));
        Assert.Equal("", Stored("TransceiverMgr/TransceiverDistanceSensorSource"));
    }

    [Theory]
    [InlineData(DialogResult.OK, "Serial3", "None")]
    [InlineData(DialogResult.Cancel, "Serial1", "Serial3")]
    public void APortProtocolConflictReleasesTheOtherSensorOrRollsBack(DialogResult answer, string gpsPort, string sounderPort)
    {
        Open();
        form.Show();
        Choose("comboBoxPositionPort", "Serial3");
        // Armed before the call, since Apply then waits in the message box's loop until the timer
        // answers.
        WhenModal(messageBox => messageBox.DialogResult = answer);
        Call("buttonApply_Click");
        // OK gives Serial3 to the GPS and sets the sounder, which held Serial3, to None; Cancel
        // leaves both as they were and puts the GPS box back on Serial1.
        Assert.Equal(gpsPort, Stored("SensorIOControl/Sensors/GPS/PortNo"));
        Assert.Equal(sounderPort, Stored("SensorIOControl/Sensors/Sounder/PortNo"));
        Assert.Equal(gpsPort, Get<ComboBox>("comboBoxPositionPort").Text);
    }

    [Fact]
    public void APortWithoutSentenceWritesNothingAndStaysOpen()
    {
        Open();
        form.Show();
        // Index -1 leaves the heading port without a sentence.
        Get<ComboBox>("comboBoxHeadingSentence").SelectedIndex = -1;
        Get<TextBox>("textBoxHeadingTalker").Text = "HC";
        string message = null;
        WhenModal(messageBox => { message = messageBox.Text; messageBox.DialogResult = DialogResult.OK; });
        Call("OK_Click");
        // The message box's caption names the sensor; the talker edit HC is not written and the
        // form stays open.
        Assert.Equal("Heading sensor", message);
        Assert.Equal("HE", Stored("SensorIOControl/Sensors/Gyro/PreferedTalkerID"));
        Assert.True(form.Visible);
    }

    [Fact]
    public void ApplyIsEnabledOnlyWhileChangesArePendingAndCancelWritesNothing()
    {
        Open();
        Button apply = Get<Button>("buttonApply");
        bool[] enabled = null;
        // Activate(0) shows the form modally and returns only once it closes, so the checks run
        // inside its loop and Cancel ends it.
        WhenModal(dialog =>
        {
            bool before = apply.Enabled;
            Get<TextBox>("textBoxHeadingTalker").Text = "HC";
            bool edited = apply.Enabled;
            Call("buttonApply_Click");
            bool applied = apply.Enabled;
            Get<TextBox>("textBoxHeadingTalker").Text = "HD";
            enabled = new[] { before, edited, applied };
            // HD is typed after Apply, so Cancel must leave the applied HC on the server.
            Get<Button>("Cancel").PerformClick();
        });
        form.Activate(0);
        Assert.Equal(new[] { false, true, false }, enabled);
        Assert.Equal("HC", Stored("SensorIOControl/Sensors/Gyro/PreferedTalkerID"));
    }

    [Fact]
    public void TheSerialAndLanPortSetupDialogsStoreTheirEdit()
    {
        Open();
        form.Show();
        // Serial1 and Lan1 are the position and heading ports from parameters.txt; setting Text on
        // the drop-down list selects 115200, and the accept button writes it.
        WhenModal(dialog => { dialog.Controls["comboBoxBaudRate"].Text = "115200"; dialog.AcceptButton.PerformClick(); });
        Call("buttonPositionSetup_Click");
        WhenModal(dialog => { dialog.Controls["textBoxLocalPort"].Text = "6000"; dialog.AcceptButton.PerformClick(); });
        Call("buttonHeadingSetup_Click");
        Assert.Equal("115200", Stored("SensorIOControl/HWPortManager/Serial1/BaudRate"));
        Assert.Equal("6000", Stored("SensorIOControl/HWPortManager/Lan1/LocalPort"));
    }

    [Fact]
    public void HelpAsksTheHelpManagerForTheNavigationTopic()
    {
        Open();
        Call("buttonHelp_Click");
        Assert.Equal("ek6_para_navigation.html", helpTopic);
    }

    [Fact]
    public void PlaybackDisablesThePortsAndListsReplayPorts()
    {
        // With OperationMode 33 the ports are disabled, replay ports are offered, and the Hardware
        // distance source has no item, so nothing is selected.
        Open("Local/OperationControl/OperationMode=33", "Local/OwnShip/VesselDistanceSource=Hardware");
        Assert.False(Get<ComboBox>("comboBoxPositionPort").Enabled);
        Assert.False(Get<Button>("buttonSpeedSetup").Enabled);
        Assert.Contains("Replay1", Items("comboBoxHeadingPort"));
        Assert.DoesNotContain("Hardware pulse", Items("comboBoxDistanceSource"));
        Assert.Equal(-1, Get<ComboBox>("comboBoxDistanceSource").SelectedIndex);

        // SetValue on this thread reaches the form's subscriptions at once, so switching the mode
        // back and forth updates the boxes with no message pumping.
        server.SetValue("Local/OperationControl/OperationMode", "1");
        Assert.Equal("Hardware pulse", Get<ComboBox>("comboBoxDistanceSource").Text);
        server.SetValue("Local/OperationControl/OperationMode", "33");
        Assert.False(Get<ComboBox>("comboBoxPositionPort").Enabled);
        Assert.Equal(-1, Get<ComboBox>("comboBoxDistanceSource").SelectedIndex);
    }

    [Fact]
    public void AChangeFromAnotherThreadShowsInTheOpenDialog()
    {
        Open();
        form.Show();
        Thread client = new Thread(() => server.SetValue("Local/SensorIOControl/Sensors/GPS/PortNo", "Lan1"));
        client.Start();
        client.Join();
        // The change comes from another thread, so it shows only after the UI thread pumps
        // messages; the loop waits up to about one second.
        for (int i = 0; i < 100 && Get<ComboBox>("comboBoxPositionPort").Text != "Lan1"; i++)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
        Assert.Equal("Lan1", Get<ComboBox>("comboBoxPositionPort").Text);
    }

    [Fact]
    public void AfterTheActiveSourceChangesTheSetupDialogsReadTheNewSource()
    {
        // The baud rate is set only under Remote; the dialog opened after
        // NotifyActiveSourceChanged must show it, and Cancel writes nothing.
        Open("Remote/SensorIOControl/HWPortManager/Serial1/BaudRate=19200");
        form.Show();
        form.NotifyActiveSourceChanged("Remote");
        string shown = null;
        WhenModal(dialog => { shown = dialog.Controls["comboBoxBaudRate"].Text; dialog.CancelButton.PerformClick(); });
        Call("buttonPositionSetup_Click");
        Assert.Equal("19200", shown);
    }

    [Fact]
    public void LoadStatePlacesTheWindowAndClosingSavesIt()
    {
        Open();
        form.LoadState(new StateStorage(server, "State/NavigationForm/"), false, null);
        Point location = Point.Empty;
        WhenModal(dialog => { location = dialog.Location; dialog.Close(); });
        form.Activate(0);
        // The window is expected at 160,120 after LoadState, and closing must store its size as
        // ints, which are compared boxed.
        Assert.Equal(new Point(160, 120), location);
        Assert.Equal(form.Width, server.GetValue("State/NavigationForm/Width"));
        Assert.Equal(form.Height, server.GetValue("State/NavigationForm/Height"));
    }
}
