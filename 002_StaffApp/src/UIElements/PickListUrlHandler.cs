/*
 * Converts several kinds of list data (input field models, select list items, project lists,
 * number plate lists and JSON objects) into PickListEntry label and value pairs, and assembles a
 * query URL from a base address and a parameter dictionary. Each ExtractPicklistElements overload
 * stands alone and returns a new list in the order of its input. BuildUrlString reads PickListURL
 * and PickListURLParameters and writes the result to UrlString, so both properties must be set
 * before it is called.
 */
using System;
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.Logging;
using Newtonsoft.Json.Linq;
using StaffApp.Models;

namespace StaffApp.UIElements
{
    public class PickListUrlHandler
    {
        public string UrlString { get; set; } = "";

        public string PickListURL { get; set; } = null;
        public Dictionary<string, string> PickListURLParameters { get; set; } = null;

        /// <summary>
        /// The default error callback only logs the exception; callers can assign another handler.
        /// </summary>
        public Action<Exception> OnFetchPicklistFromURLError { get; set; } = (ex) => Logger.Error(ex);



        public List<PickListEntry> ExtractPicklistElements(List<InputfieldModel> Eingabefelder)
        {
            List<PickListEntry> picklistItems = new List<PickListEntry>();
            foreach (InputfieldModel item in Eingabefelder)
            {
                picklistItems.Add(new PickListEntry()
                {
                    Label = item.Label,
                    Value = item.Value
                });
            }

            return picklistItems;
        }


        /// <summary>
        /// With isValueDisplayed true, the label is the value followed by the label, so value "12"
        /// and label "Car" give "12 Car"; the value itself is unchanged.
        /// </summary>
        public List<PickListEntry> ExtractPicklistElements(List<SelectListItemModel> selectList, bool isValueDisplayed = false)
        {
            List<PickListEntry> picklistItems = new List<PickListEntry>();
            foreach (SelectListItemModel item in selectList)
            {
                picklistItems.Add(new PickListEntry()
                {
                    Label = isValueDisplayed ? item.Value + " " + item.Label : item.Label,
                    Value = item.Value
                });
            }

            return picklistItems;
        }


        /// <summary>
        /// Value takes AbsenceCode when it is non-empty and falls back to Project otherwise, so
        /// AbsenceCode "" with Project "P7" gives "P7".
        /// </summary>
        public List<PickListEntry> ExtractPicklistElements(SelectListProjectModel selectList)
        {
            List<PickListEntry> picklistItems = new List<PickListEntry>();
            foreach (SelectListProjectItem item in selectList.Data)
            {
                picklistItems.Add(new PickListEntry()
                {
                    Label = item.Description,
                    Value = (item.AbsenceCode.IsNullOrEmpty()) ? item.Project : item.AbsenceCode
                });
            }

            return picklistItems;
        }

        public List<PickListEntry> ExtractPicklistElements(SelectListNumberPlatesModel selectList)
        {
            List<PickListEntry> picklistItems = new List<PickListEntry>();
            foreach (string item in selectList.NumberPlates)
            {
                picklistItems.Add(new PickListEntry()
                {
                    Label = item,
                    Value = item
                });
            }

            return picklistItems;
        }

        /// <summary>
        /// Expects selectList["data"] to be an array of objects; a missing "label" or "value" key
        /// leaves that field null because of the null-conditional access.
        /// </summary>
        public List<PickListEntry> ExtractPicklistElements(JObject selectList)
        {
            JArray arr = (JArray)selectList["data"];
            var picklistItems = new List<PickListEntry>();
            foreach (JObject o in arr)
            {
                picklistItems.Add(new PickListEntry()
                {
                    Label = o["label"]?.Value<string>(),
                    Value = o["value"]?.Value<string>()
                });
            }
            return picklistItems;
        }

        /// <summary>
        /// Every property of each data object is sorted: names listed in filter go into
        /// FilterValues, "besch" becomes the Label, and any other property sets Value, so with
        /// several such properties the last one wins. For example,
        /// {"id":"3","besch":"Rome","land":"IT"} with filter ["land"] gives Value "3", Label "Rome"
        /// and FilterValues {land: IT}.
        /// </summary>
        public List<PickListEntry> ExtractPicklistElements(JObject selectList, List<string> filter)
        {
            var picklistItems = new List<PickListEntry>();
            foreach (JObject item in selectList["data"])
            {
                var filterProps = new Dictionary<string, string>();
                var picklistEntry = new PickListEntry() { FilterValues = filterProps };
                foreach (JProperty item2 in item.Properties())
                {
                    if (filter.Contains(item2.Name))
                    {
                        filterProps.Add(item2.Name, item2.Value.Value<string>());
                    }
                    else if (item2.Name == "besch")
                    {
                        picklistEntry.Label = item2.Value.Value<string>();
                    }
                    else
                    {
                        picklistEntry.Value = item2.Value.Value<string>();
                    }
                }

                picklistItems.Add(picklistEntry);
            }

            return picklistItems;
        }

        /// <summary>
        /// Joins key=value pairs after a "?" without URL-encoding them, so base "list" with {a:1,
        /// b:2} becomes "list?a=1&amp;b=2".
        /// </summary>
        public void BuildUrlString()
        {
            UrlString = PickListURL + "?";
            foreach (KeyValuePair<string, string> item in PickListURLParameters)
            {
                UrlString = UrlString + item.Key + "=" + item.Value;
                UrlString += "&";
            }
            // The loop appends "&" after every pair, so the last one is cut off here.
            int lastAmpersand = UrlString.LastIndexOf("&");
            if (lastAmpersand >= 0)
            {
                UrlString = UrlString.Substring(0, lastAmpersand);
            }
        }
    }
}
