/*
 * Keeps a string parameter in step with a combo box's selection or a text box's text: server
 * values are shown through a ControlBinding, and the user's changes become pending local values.
 */
using System;
using System.Windows.Forms;

namespace Lornevia.CommonAndInterfaces.Utility.Parameter.User
{
    /// <summary>
    /// A string parameter kept in step with a combo box's selected item or a text box's text.
    /// </summary>
    public class GUIStringParameter : StringParameterProxy
    {
        public void Attach(ComboBox comboBox)
        {
            ControlBinding binding = new ControlBinding(this, comboBox, delegate
            {
                // FindStringExact gives -1 for a value not in the list, which clears the
                // selection.
                comboBox.SelectedIndex = comboBox.FindStringExact(GetValue());
            });
            comboBox.SelectedIndexChanged += delegate
            {
                // Index -1, as after showing an unlisted value, is not written back as an edit.
                if (!binding.Showing && comboBox.SelectedIndex >= 0)
                {
                    SetValue(comboBox.SelectedItem.ToString());
                }
            };
        }

        public void Attach(TextBox textBox)
        {
            ControlBinding binding = new ControlBinding(this, textBox, delegate
            {
                textBox.Text = GetValue();
            });
            textBox.TextChanged += delegate
            {
                if (!binding.Showing)
                {
                    SetValue(textBox.Text);
                }
            };
        }
    }
}
