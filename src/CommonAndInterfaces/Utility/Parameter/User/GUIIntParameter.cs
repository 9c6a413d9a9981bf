using System;
using System.Windows.Forms;

namespace Lornevia.CommonAndInterfaces.Utility.Parameter.User
{
    /// <summary>
    /// An integer parameter shown as a check box: checked when the value is above 0.
    /// </summary>
    public class GUIIntParameter : IntParameterProxy
    {
        public void Attach(CheckBox checkBox)
        {
            ControlBinding binding = new ControlBinding(this, checkBox, delegate
            {
                checkBox.Checked = GetValue() > 0;
            });
            checkBox.CheckedChanged += delegate
            {
                if (!binding.Showing)
                {
                    SetValue(checkBox.Checked ? 1 : 0);
                }
            };
        }
    }
}
