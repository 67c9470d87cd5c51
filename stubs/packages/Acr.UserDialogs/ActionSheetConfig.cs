// Stand-in for Acr.UserDialogs' ActionSheetConfig (not served by NuGet here): title, options and cancel of an action sheet.
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    public class ActionSheetConfig
    {
        public string Title { get; set; }

        public ActionSheetOption Cancel { get; set; }

        public bool UseBottomSheet { get; set; }

        public IList<ActionSheetOption> Options { get; } = new List<ActionSheetOption>();

        public ActionSheetConfig Add(string text, Action action = null, string icon = null)
        {
            Options.Add(new ActionSheetOption(text, action, icon));
            return this;
        }
    }
}
