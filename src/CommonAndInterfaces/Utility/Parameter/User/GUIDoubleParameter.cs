/*
 * Binds a floating point parameter to a NumericUpDown, showing server values times scaleFactor and
 * turning the user's edits, divided by it, into pending local values; with scaleFactor 2, a server
 * 1.5 shows as 3.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Lornevia.CommonAndInterfaces.Utility.Parameter.User
{
    /// <summary>
    /// A floating point parameter shown in a NumericUpDown as value x scaleFactor.
    /// </summary>
    public class GUIDoubleParameter : ParameterProxy
    {
        public decimal scaleFactor = 1;

        public void Attach(NumericUpDown numericUpDown)
        {
            ControlBinding binding = new ControlBinding(this, numericUpDown, delegate
            {
                // Runs only for ByServer values, and FromServer raises those only for non-null
                // converted doubles, so the casts hold.
                numericUpDown.Value = (decimal)(double)current * scaleFactor;
            });
            numericUpDown.ValueChanged += delegate
            {
                // Skips the ValueChanged that showing a server value raises, so that display is
                // not taken as an edit.
                if (!binding.Showing)
                {
                    SetLocal((double)(numericUpDown.Value / scaleFactor));
                }
            };
        }

        protected override object Convert(object value)
        {
            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}
