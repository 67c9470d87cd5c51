using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Infrastructure.Shared.Extensions
{
    /// <summary>
    /// Base for models and view models that report property changes to bindings.
    /// </summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Tells bindings that every property may have changed (an empty property name).
        /// </summary>
        protected void OnAllPropertiesChanged()
        {
            OnPropertyChanged(string.Empty);
        }
    }
}
