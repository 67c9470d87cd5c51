/*
 * Travel-proposal to-do item: a localized display name (text id 89), a fixed kind string and an
 * image name.
 */
using Com.Sage.AllaRix.Reusable.Localization;

namespace Com.Sage.AllaRix.Reusable.BusinessObjects
{
    public class TravelProposalItem : ToDoItem
    {
		public override string TypeAsClearName => Language.GetTextById(89, "Reiseantrag");

        public override string Kind { get => "Reisebel_a"; }
		
		public override string ImageSource { get => "Reiseantrag.png"; }
	}
}
