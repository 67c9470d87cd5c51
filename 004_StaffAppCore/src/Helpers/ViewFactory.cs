/*
 * Creates a view of type TView, binds it to the given view model and, when the model implements
 * IHasView, gives the model a back-reference to the view.
 */
using StaffApp.Core.ViewModels;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
	public static class ViewFactory
	{
		public static TView CreateView<TView>(object viewModel) where TView : BindableObject, new()
		{
			var view = new TView();
			view.BindingContext = viewModel;
			if (viewModel is IHasView)
			{
				((IHasView)viewModel).View = view;
			}

			return view;
		}
	}
}
