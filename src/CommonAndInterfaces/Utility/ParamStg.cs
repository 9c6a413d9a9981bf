using System;
using System.Globalization;
using Lornevia.CommonAndInterfaces.Interop.StructuredParameterStorage;

namespace Lornevia.CommonAndInterfaces.Utility
{
    /// <summary>
    /// Integer values of a component's saved state.
    /// </summary>
    public class ParamStg
    {
        private readonly IStructuredParameterStorage2 storage;

        public ParamStg(object storage)
        {
            this.storage = (IStructuredParameterStorage2)storage;
        }

        /// <summary>
        /// The stored value, or defaultValue when the storage has none.
        /// </summary>
        public int GetLongValue(string name, int defaultValue)
        {
            object value = storage.GetValue(name);
            return value == null ? defaultValue : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public void SetLongValue(string name, int value)
        {
            storage.SetValue(name, value);
        }
    }
}
