/*
 * Implements the running state of activity recording. Enter fetches the field list and sets the
 * board to a stop control that shows the start time and the first field's value. When that field
 * has a reference, the value is first resolved to a readable text through a middleware request.
 * StartStop opens the STOP input page; its continue action sends a stop, and its aux button swaps
 * in a KSTW page that sends through SendKstw. It pairs with ActivityRecordingStopped behind
 * IActivityRecordingState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Communication.Models;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Newtonsoft.Json.Linq;
using StaffApp.Models;
using StaffApp.Models.ActivityRecording;
using StaffApp.Models.Expense;
using Xamarin.Forms;
using static Com.Sage.AllaRix.Reusable.Localization.Language;

namespace StaffApp.ActivityRecording
{
    public class ActivityRecordingStarted:IActivityRecordingState
    {
        /// <summary>
        /// async void, so the caller does not wait and the board is updated when the response
        /// arrives. Failures inside the try are logged and reported through
        /// MiddlewareConnectionProblem on the board page.
        /// </summary>
        private async void UpdateBordViaReferenceField(ActivityRecordingController activityRecording, ActivityRecordingFieldsResponseModel fieldListObject,
            string itemToShow, string reference, List<InputfieldModel> fields, string from)
        {
            var method = "";
            var fetchById = false;

            // Every parameter model gets the logged-on user's session, or null when no one is
            // logged on.
            var sessionId = SessionHandling.Instance?.LoggedOnUser?.UserSession;
            IHttpParameter getDataModel = new UriParameter { Session = sessionId };
            var stringDataModel = new StringUriParameter
            {
                Session = sessionId
            };
            
            var filters = new List<string>();
            
            if (fieldListObject.Filter != null)
            {
                foreach (var filter in fieldListObject.Filter)
                {
                    filters.Add(filter);
                }
            }

            // When the field list carries Data and at least one filter, time/ReferenceData is
            // queried with the list's Method, Object and Data, and the reference is ignored.
            if (fieldListObject.Data != null && filters.Count > 0)
            {
                method = "time/ReferenceData";
                stringDataModel.Method = fieldListObject.Method;
                stringDataModel.Object = fieldListObject.Object;
                stringDataModel.Data = fieldListObject.Data;
                getDataModel = stringDataModel;
            }
            else{
                // Otherwise the reference picks the endpoint. "pzprojekt" exactly selects
                // projects. A "dpparam_" prefix passes the remainder as Param, so "dpparam_x"
                // gives "x". Text starting with "{" is a table definition, and a "sagedpw.zeit"
                // prefix is a query string matched by project. Anything else is a collection name.
                if ("pzprojekt" == reference)
                {
                    method = "expense/Projects";
                    getDataModel = new UriParameter {Session = SessionHandling.Instance?.LoggedOnUser?.UserSession};
                }
                else if (reference != null && reference.StartsWith("dpparam_"))
                {
                    method = "expense/Param";
                    getDataModel = new ExpenseProjectsUriParameterModel {Session = SessionHandling.Instance?.LoggedOnUser?.UserSession, Param = reference.Substring("dpparam_".Length)};
                }
                else if (reference != null && reference.StartsWith("{"))
                {
                    stringDataModel.TableDefinition = reference;
                    method = "expense/DataByTableDefinition";
                    getDataModel = stringDataModel;
                }
                else if (reference != null && reference.StartsWith("sagedpw.zeit" ))
                {
                    stringDataModel.NortafenQueryString = reference;
                    method = "time/Data";
                    fetchById = true;
                    getDataModel = stringDataModel;
                }
                else
                {
                    getDataModel = new ExpenseDataUriParameterModel {Session = SessionHandling.Instance?.LoggedOnUser?.UserSession, CollectionName = reference};
                    method = "expense/Data";
                }
            }

            try
            {
                // Any status other than OK is turned into an exception so it takes the same catch
                // path as transport errors.
                var (dataObject, dataError) = await MiddlewareRequest.GetFromMiddleware<object>(method, getDataModel);

                if (dataError == System.Net.HttpStatusCode.OK)
                {
                    // Parameter 1 of text 340 must be set before
                    // SetActivityRecordingTextWithSubtitle reads that text.
                    UpdateParameterForTranslation(340, 1, from);
                    var dataObjectJson = JToken.Parse(dataObject.ToString());

                    if (dataObjectJson is JArray jsonArray)
                    {
                        var dataArray =  jsonArray.Children<JObject>();
                        // Array responses hold value/label items. The first item whose value
                        // equals itemToShow supplies its label, and without one the raw itemToShow
                        // is shown.
                        var dataItem = dataArray.FirstOrDefault(jsonItem => jsonItem["value"]?.Value<string>() == itemToShow);
                        var dataItemInformatiom = dataItem?["label"]?.Value<string>();
                        SetActivityRecordingTextWithSubtitle(activityRecording, string.IsNullOrEmpty(dataItemInformatiom) ? itemToShow : dataItemInformatiom, fieldListObject.Fields[0].Label);
                    }
                    else if(dataObjectJson is JObject jsonObject)
                    {
                        // Object responses hold rows under "data". A row matches by "projekt" when
                        // fetchById is set, or by the column named like the first field, and its
                        // "besch" text is shown. Each matching row sets the board again, so the
                        // last match is what remains.
                        var dataArray = jsonObject["data"].Children<JObject>();
                        var found = false;    

                        var name = fields[0].Name;

                        foreach (var dataItem in dataArray)
                        { 
                            if ((fetchById && dataItem["projekt"].Value<string>() == itemToShow) || (dataItem.ContainsKey(name) && (dataItem[name].Value<string>() == itemToShow))){
                                
                                var dataItemInformation = dataItem["besch"]?.Value<string>();
                                SetActivityRecordingTextWithSubtitle(activityRecording, string.IsNullOrEmpty(dataItemInformation) ? itemToShow : dataItemInformation, fieldListObject.Fields[0].Label);
                                found = true;
                            }
                        }

                        if (!found)
                        {
                            // With no matching row, the info is null and the board shows only the
                            // start line.
                            SetActivityRecordingTextWithSubtitle(activityRecording,null, fieldListObject.Fields[0].Label);
                        }
                    }
                }

                else
                {
                    throw new Exception($"Failed middleware request {method} [{dataError}]");
                }
            }
            catch(Exception e)
            {
                Logger.Error(e);
                activityRecording.MiddlewareConnectionProblem(activityRecording.BoardDetailPage, e);
            }
        }
        /// <summary>
        /// Only the synchronous part is guarded: a null LastBooking is logged at debug level and
        /// the board is left unchanged.
        /// </summary>
        public void Enter(ActivityRecordingController activityRecording)
        {
            try
            {
                var from = activityRecording.LastBooking.TimeFrom;
                var to = activityRecording.LastBooking.TimeTo;
                
                activityRecording.FetchActivityRecordingFieldList(activityRecording.BoardDetailPage,
                    fieldListObject =>
                    {
                        // An empty field list still sets the board, with an empty label and value.
                        if (fieldListObject.Fields.Count() > 0)
                        {
                            var name = fieldListObject.Fields[0].Name;
                            var itemToShow = (string)activityRecording.LastBooking.GetJsonProperty(name);
                            var reference = fieldListObject.Fields[0].Reference;
                            
                            // Without a reference, the stored value is shown as it is, with no
                            // lookup.
                            if (string.IsNullOrEmpty(reference))
                            {
                                UpdateParameterForTranslation(340, 1, @from);
                                SetActivityRecordingTextWithSubtitle(activityRecording, itemToShow, fieldListObject.Fields[0].Label);
                            }
                            else
                            {
                                UpdateBordViaReferenceField(activityRecording, fieldListObject, itemToShow, reference,fieldListObject.Fields, from);
                            }
                        }
                        else
                        {
                            UpdateParameterForTranslation(340, 1, @from);
                            SetActivityRecordingTextWithSubtitle(activityRecording, "", "");
                        }
                    });
            }
            catch (Exception e)
            {
                Logger.Debug("LastBooking has errors: " + e);
            }
        }

        /// <summary>
        /// Callers set parameter 1 of text 340 first. With info, the subtitle becomes text 340
        /// followed by " / label info", for example " / Projekt 4711". Without info it is text 340
        /// alone.
        /// </summary>
        private void SetActivityRecordingTextWithSubtitle(ActivityRecordingController activityRecording, string infoToShow, string label)
        {
            activityRecording.SetBoardControl(GetTextById(339, "Leistungserfassung abschließen"),
                (string.IsNullOrEmpty(infoToShow)) ? GetTextById(340, "Beginn: ??:??"): GetTextById(340, "Beginn: ??:??") + " / "+ label + " " + infoToShow,
                "Stop.png");
        }

        public void StartStop(ActivityRecordingController activityRecording)
        {
            var page = new ActivityRecordingInputPage {ActivityRecording = activityRecording};

            page.AuxAction1 += (inputPage) =>
            {
                // The STOP page is popped before the KSTW page opens, so the KSTW page replaces it
                // instead of stacking on top.
                inputPage.Navigation.PopAsync();

                var kstwPage = new ActivityRecordingInputPage {ActivityRecording = activityRecording};
                kstwPage.ActionToContinue = (inputPage2) =>
                {
                    // Continue is disabled before sending, so the page cannot submit twice while
                    // SendKstw runs.
                    kstwPage.ContinueIsEnabled = false;
                    activityRecording.SendKstw(kstwPage);
                };
                kstwPage.Init(activityRecording.LastBooking, ActivityRecordingInputPage.Type.KSTW);
            
                activityRecording.OpenPage(kstwPage);
            };
            page.ActionToContinue = (inputPage) => activityRecording.SendStop(inputPage);
            page.Init(activityRecording.LastBooking, ActivityRecordingInputPage.Type.STOP);
            activityRecording.OpenPage(page);
        }
    }
}
