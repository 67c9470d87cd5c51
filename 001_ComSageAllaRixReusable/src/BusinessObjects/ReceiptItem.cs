/*
 * Represents a to-do item for receipts whose display name and icon depend on Type. Spesenbeleg
 * gets text id 50 and expense_receipt.png. Reisebeleg and every other type get text id 245 and
 * travel_receipt.png. Kind is fixed to "Reisebel", the same value as the base class default.
 */
using Com.Sage.AllaRix.Reusable.Localization;

namespace Com.Sage.AllaRix.Reusable.BusinessObjects
{
    public class ReceiptItem : ToDoItem
    {
        public override string TypeAsClearName
        { get
            {
                string result;
                switch (Type)
                {
                    case ToDoItemType.Reisebeleg:
                        result = Com.Sage.AllaRix.Reusable.Localization.Language.GetTextById(245, "Reisebeleg");
                        break;
                    case ToDoItemType.Spesenbeleg:
                        result = Com.Sage.AllaRix.Reusable.Localization.Language.GetTextById(50, "Spesenbeleg");
                        break;
                    // Any type other than the two listed is shown as a travel receipt.
                    default:
                        result = Com.Sage.AllaRix.Reusable.Localization.Language.GetTextById(245, "Reisebeleg");
                        break;
                }
                return result;
            }
        }

        public override string Kind
        {
            get => "Reisebel";
        }

        public override string ImageSource
        {
            get
            {
                string result;
                switch (Type)
                {
                    case ToDoItemType.Reisebeleg:
                        result = "travel_receipt.png";
                        break;
                    case ToDoItemType.Spesenbeleg:
                        result = "expense_receipt.png";
                        break;
                    // The fallback icon matches the fallback name above.
                    default:
                        result = "travel_receipt.png";
                        break;
                }
                return result;
            }
        }
    }
}
