/*
 * Page base holding a refresh flag, a value list and an index, plus a replaceable continue action
 * that by default pops an InputPage off its NavigationPage once CheckShownLists returns true.
 */
using StaffApp.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace StaffApp.UIElements
{
    public class SimpleInputPage : ContentPage
    {
        public bool ShouldRefresh { get; set; } = true;
        public virtual List<DisplayfieldModel> Values { get; set; }
        public int Index { get; set; } = -1;

        public Action<SimpleInputPage> ActionToContinue { get; set; } = delegate (SimpleInputPage page)
        {
			if (page.Parent is NavigationPage navigationPage)
			{
				if (page is InputPage inPage && inPage.CheckShownLists())
				{
					navigationPage.PopAsync();
				}
			}
		};
	}
}
