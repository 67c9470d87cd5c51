/*
 * Holds a title and value pair for data binding. Each property set raises PropertyChanged with
 * that property's name, even when the new value equals the old one, so bound views refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace StaffApp.Calendar
{
    public class TimeBalanceItem : INotifyPropertyChanged
    {
        string title;
        string value;
        public string Title
        {
            get => title;
            set
            {
                title = value;
                OnPropertyChanged();
            }
        }
        public string Value
        {
            get => value;
            set
            {
                // The field needs "this." because the setter's implicit value parameter shadows
                // it.
                this.value = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
