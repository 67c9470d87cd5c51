/*
 * Pairs a layout value with its title, both fixed at construction, plus a bindable SelectedColor.
 */
using Infrastructure.Shared.Extensions;
using StaffApp.Core.Store;
using Xamarin.Forms;

namespace StaffApp.Core.Models
{
    public class LayoutModel: NotifyPropertyChangedBase
    {
        /// <summary>
        /// Transparent until set; assigning an equal color raises no notification.
        /// </summary>
        private Color _selectedColor = Color.Transparent;
        public Color SelectedColor
        {
            get => _selectedColor;
            set
            {
                if (_selectedColor == value) return;
                _selectedColor = value;
                OnPropertyChanged(nameof(SelectedColor));
            }
        }
        public string Title { get;  }
        public LayoutEnum Layout { get; }

        public LayoutModel(LayoutEnum layout, string name)
        {
            Layout = layout;
            Title = name;
        }
    }
}
