/*
 * Maps a view model object to a view type. A lazily created cache keyed by full type name is
 * checked first; otherwise the name is derived and resolved with Type.GetType, which yields null
 * when no such type is found.
 */
using System;
using System.Collections.Generic;

namespace StaffApp.Core.Helpers
{
	public class ViewModelViewResolver
	{
		private static Dictionary<string, Type> viewModelViewDictionary;

		public static Type GetView(object viewModel)
		{
			if (viewModel == null)
			{
				return null;
			}

			var viewModelTypeName = viewModel.GetType().FullName;

			if (viewModelViewDictionary == null)
			{
				InitiateDictonary();
			}

			Type viewType;
			if (viewModelViewDictionary.TryGetValue(viewModelTypeName, out viewType))
			{
				return viewType;
			}

			// Example: "App.ViewModels.HomeViewModel" drops its last nine characters to become
			// "App.ViewModels.Home", and Replace then gives "App.Views.Home".
			var viewTypeName = viewModelTypeName.Substring(0, viewModelTypeName.Length - "viewmodel".Length);
			viewTypeName = viewTypeName.Replace("ViewModel", "View");
			viewType = Type.GetType(viewTypeName);
			return viewType;
		}

		private static void InitiateDictonary()
		{
			viewModelViewDictionary = new Dictionary<string, Type>();
		}
	}
}
