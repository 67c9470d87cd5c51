// Stand-in for Syncfusion.XForms.ComboBox.SelectionChangedEventArgs (not served by NuGet here).
using System;

namespace Syncfusion.XForms.ComboBox
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(object value)
        {
            Value = value;
        }

        /// <summary>
        /// The chosen item; with MultiSelectMode, a List of object of all chosen items.
        /// </summary>
        public object Value { get; }
    }
}
