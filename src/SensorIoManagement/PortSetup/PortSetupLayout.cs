using System;
using System.Drawing;
using System.Windows.Forms;

using Lornevia.CommonAndInterfaces.Utility;

namespace Lornevia.SensorIoManagement.PortSetup
{
    /// <summary>
    /// The part that the port setup dialogs share: one labelled editor above OK and Cancel.
    /// </summary>
    internal static class PortSetupLayout
    {
        /// <summary>
        /// Titles the dialog with the port's name and lays out its editor. OK writes the changes
        /// of paramSet to the parameter server, Cancel closes without writing, and closing
        /// terminates paramSet.
        /// </summary>
        internal static void Lay(Form form, string port, string labelText, Control editor, ParameterProxySet paramSet)
        {
            Label label = new Label();
            Button ok = new Button();
            Button cancel = new Button();
            form.SuspendLayout();
            label.Location = new Point(12, 15);
            label.Size = new Size(80, 20);
            label.Text = labelText;
            editor.Location = new Point(100, 12);
            editor.Size = new Size(120, 21);
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(64, 50);
            ok.Text = "OK";
            ok.Click += delegate { paramSet.AcceptChanges(); };
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Location = new Point(145, 50);
            cancel.Text = "Cancel";
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.ClientSize = new Size(232, 85);
            form.Controls.AddRange(new Control[] { label, editor, ok, cancel });
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
            form.Text = port;
            form.Closed += delegate { paramSet.Terminate(); };
            form.ResumeLayout(false);
        }
    }
}
