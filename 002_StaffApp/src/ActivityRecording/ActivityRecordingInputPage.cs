/*
 * Builds the activity-recording form for starting, stopping, or the follow-up KSTW page. It asks
 * the controller for the field list and creates display elements in the callback. Each element is
 * prefilled from DataArray and then from the last booking. Type-ahead elements that filter on
 * other fields are registered by filter name, so that a change to one field recomputes the filter
 * values and placeholder of every field depending on it. Init must be called after
 * ActivityRecording is set, because it uses the controller at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using StaffApp.Models;
using StaffApp.Models.ActivityRecording;
using StaffApp.UIElements;
using Xamarin.Forms;
using static Com.Sage.AllaRix.Reusable.Localization.Language;

namespace StaffApp.ActivityRecording
{
    class ActivityRecordingInputPage : InputPage
    {
        /// <summary>
        /// Selects the title, the button texts, the aux button and whether Init creates read-only
        /// fields.
        /// </summary>
        public enum Type {START, STOP, KSTW}
        public ActivityRecordingController ActivityRecording;

        /// <summary>
        /// Maps a filter field's name to the type-aheads whose choices it filters; one type-ahead
        /// can appear under several keys.
        /// </summary>
        private readonly Dictionary<string, List<TypeAheadInputElement>> dependingElements = new Dictionary<string, List<TypeAheadInputElement>>();
	    /// <summary>
	    /// Holds every created element by Name so filter values can be read. A duplicate name makes
	    /// Add throw, which lands in CreateFields' catch.
	    /// </summary>
	    private readonly Dictionary<string, DisplayElement> inputElements = new Dictionary<string, DisplayElement>();
	    private ActivityRecordingLastBookingResponseModel lastBooking;

	    public void Init(ActivityRecordingLastBookingResponseModel lastBooking = null, Type type = Type.START)
	    {
		    // Stored before the fetch because the CreateFields callback and InitializeHeader both
		    // read it.
		    this.lastBooking = lastBooking;
		    switch (type)
		    {
			    // KSTW and START pass readOnly false; STOP keeps the default true, so the running
			    // booking's values are shown but not editable.
			    case Type.KSTW:
				    ActivityRecording.FetchActivityRecordingFieldList(this, res => CreateFields(res, false));
				    Title = GetTextById(342, "Leistungserfassung starten");
				    SetContinueButtonText("Leistungserfassung starten", 338);
				    Aux1IsVisible = false;
				    break;
			    
			    case Type.STOP:
				    ActivityRecording.FetchActivityRecordingFieldList(this, res => CreateFields(res));
				    Title = GetTextById(343, "Leistungserfassung abschließen");
				    SetContinueButtonText("abschließen", 336);
				    Aux1IsVisible = true;
				    // The aux button is only styled and labelled here; its handler is attached by
				    // the caller through AuxAction1.
				    SetSecondaryStyleForAuxActionButton1();
				    SetAuxActionButton1Text("abschließen & Neu", 337);
				    // InitializeHeader dereferences lastBooking, so the STOP page needs a non-null
				    // booking.
				    InitializeHeader();
				    break;
			    
			    case Type.START:
				    ActivityRecording.FetchActivityRecordingFieldList(this, res => CreateFields(res, false));
				    SetContinueButtonText("Leistungserfassung starten", 338);
				    Title = GetTextById(342, "Leistungserfassung starten");
				    break;
		    }
	    }

	    private void InitializeHeader()
        {
	        var startedAt = lastBooking.TimeFrom;
	        // TimeFrom becomes parameter 1 of text 341. The label's own fallback shows "??:??"
	        // when it is null.
	        UpdateParameterForTranslation(341, 1, startedAt);
            var headerContent = new
                StackLayout
                {
	                Margin = new Thickness(20, 25, 20, 0),
                    Children =
                    {
                        new AutoTranslationLabel{Text = "Gestartet um " + (startedAt ?? "??:??") + " Uhr", TextId = 341, TextColor = Com.Sage.AllaRix.Reusable.AppCommons.App.AccentedText,FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry))},
                    }
                };
            AddToHeader(headerContent);
        }

        /// <summary>
        /// Creates one element per field, then recomputes type-ahead filters when a booking was
        /// given. Any exception sets LoadingWorked false and shows the configuration error message.
        /// </summary>
        public void CreateFields(ActivityRecordingFieldsResponseModel model, bool readOnly = true)
	    {
		    try
		    {
				var typeAheads = new List<TypeAheadInputElement>();

			    foreach (var field in model.Fields)
			    {
				    var element = DisplayElementFactory.GetDisplayElement(field, true, readOnly);

				    UpdateValue(element);

                    Add(element, "activityRecording");

				    if (lastBooking != null)
				    {
					    // A property named like the element wins; only a null or empty result
					    // falls back to the JSON property. A booking value overrides the DataArray
					    // value set just before.
					    element.Value = lastBooking.GetType().GetProperty(element.Name)?.GetValue(lastBooking)?.ToString();
					    if (element.Value.IsNullOrEmpty())
					    {
						    var value = lastBooking.GetJsonProperty(element.Name);
						    element.Value = value is string stringValue ? stringValue : value.ToString();
					    }
				    }

				    // The element must be in this map before dependencies are evaluated, because
				    // UpdateDependingField looks up filter fields here.
				    inputElements.Add(element.Name, element);

				    if (element is TypeAheadInputElement typeAhead)
				    {
					    typeAheads.Add(typeAhead);
					    AddDependableElementChangeListener(typeAhead);

					    // Only dependent type-aheads register, once under each filter name their
					    // field lists.
					    if (typeAhead.IsDependentElement)
						    foreach (var filterName in field.Filter)
							    AddDependentElement(filterName, typeAhead);
				    }
			    }

			    // Filters are computed only after the loop, when every element and dependency
			    // exists, so that prefilled booking values narrow the choices.
			    if (lastBooking != null)
			    {
				    foreach (var typeAhead in typeAheads)
					    UpdateDependingField(typeAhead);
			    }
			    
			    InflateElements("activityRecording");
			    LoadingWorked = true;
			    }
			    catch (Exception e)
			    {
				    Logger.Error(e);
				    LoadingWorked = false;
				    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message
				    {
					    Title = "Fehler",
					    TitleId = 25,
					    Text = "Es ist ein Problem aufgetreten, bitte kontrollieren Sie die Konfiguration der Leistungserfassung",
					    TextId = 356,
					    ConfirmText = "OK",
					    ConfirmTextId = 24
				    });
			    }
	    }

	    private void UpdateValue(DisplayElement element)
	    {
		    // Takes the first DataArray entry matching the element. Value is always copied, while
		    // DisplayValue is copied only when it is non-empty.
		    if (DataArray != null && DataArray.Count>0)
		    {
			    var displayFieldModel = DataArray.FirstOrDefault(x => element.Matches(x));
			    if (displayFieldModel != null)
			    {
				    var displayValue = displayFieldModel.DisplayValue;
				    if (!string.IsNullOrEmpty(displayValue))
				    {
					    element.DisplayValue = displayValue;
				    }
				    element.Value = displayFieldModel.Value;
			    }
		    }
	    }

	    private void AddDependentElement(string dependingOn, TypeAheadInputElement typeAhead)
	    {
		    if (!dependingElements.ContainsKey(dependingOn))
		    {
			    dependingElements.Add(dependingOn, new List<TypeAheadInputElement>());
		    }

		    dependingElements[dependingOn].Add(typeAhead);
	    }

	    private void AddDependableElementChangeListener(TypeAheadInputElement typeAhead)
	    {
		    typeAhead.OnChangedAction += () => UpdateDependingFields(typeAhead);
	    }

	    private void UpdateDependingFields(TypeAheadInputElement typeAhead)
	    {
		    // Only fields that something depends on have a key, so changes to other fields do
		    // nothing here.
		    if (dependingElements.ContainsKey(typeAhead.Name))
		    {
			    foreach (var dependable in dependingElements[typeAhead.Name])
			    {
				    UpdateDependingField(dependable);
			    }
		    }
	    }

	    /// <summary>
	    /// Finds typeAhead's filter fields by scanning every key whose list contains it, and
	    /// records each field's current value, empty ones included. Example: if it depends on A =
	    /// "4711" and B = "", filterValues becomes {A:"4711", B:""} and the placeholder names B's
	    /// label.
	    /// </summary>
	    private void UpdateDependingField(TypeAheadInputElement typeAhead)
	    {
		    var filterValues = new Dictionary<string, string>();

		    var emptyFields = new List<string>();

		    foreach (var filteringKey in dependingElements.Keys)
		    {
			    if (dependingElements[filteringKey].Contains(typeAhead))
			    {
				    // Every filter name must be the name of a created field, or the indexer
				    // throws.
				    var value = inputElements[filteringKey].Value;
				    if (string.IsNullOrEmpty(value))
				    {
					    emptyFields.Add(inputElements[filteringKey].LabelText);
				    }

				    filterValues.Add(filteringKey, value);
			    }
		    }

		    // Zero empty fields, or three or more, fall to default and clear the placeholder.
		    switch (emptyFields.Count)
		    {
			    case 1:
				    UpdateParameterForTranslation(352, 1, emptyFields[0]);
				    typeAhead.PlaceholderText = GetTextById(352, $"Das Feld {emptyFields[0]} befüllen!");
				    break;
			    case 2:
				    UpdateParameterForTranslation(353, 1, emptyFields[0]);
				    UpdateParameterForTranslation(353, 2, emptyFields[1]);
				    typeAhead.PlaceholderText = GetTextById(353, $"Die Felder {emptyFields[0]} und {emptyFields[1]} befüllen!");
				    break;
			    default:
				    typeAhead.PlaceholderText = null;
				    break;
		    }

		    // Replaces the whole filter map, with empty values kept.
		    typeAhead.FilterValues = filterValues;
	    }
    }
}
