/*
 * Reply whose Entries list has no attribute, so it is matched by its property name.
 */
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;

namespace StaffApp.Models.Expense
{
    public class ExpensePictureResponseModel : ErrorResponseModel
    {
        public List<ExpensePictureUserEntryModel> Entries { get; set; }
    }
}
