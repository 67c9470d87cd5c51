/*
 * BindableObject base that gives view models a public way to raise PropertyChanged, either for the
 * calling member's name or, with a null name, for all properties.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers.Validations
{
	public abstract class ExtendedBindableObject : BindableObject
	{
		public void RaisePropertyChanged([CallerMemberName] string property = null)
		{
			this.OnPropertyChanged(property);
		}

		public void RaisAllPropertyChanged()
		{
			this.OnPropertyChanged(null);
		}
	}
}
