/*
 * Builds a Xamarin.Forms input page whose display elements are grouped under named lists that can
 * be shown, hidden, read, filled and validated. Add registers each element once in displayElements
 * and files it under a list id. InflateElements marks a list as shown and adds its elements to
 * InputPanel on the main thread. Values, Images, HaveImagesChanged and CheckShownLists look only
 * at shown lists, while the value setters and ResetValues touch every registered element. The
 * constructor's click handlers lock the panel and buttons; OnAppearing or the default AuxAction1
 * unlock them, and OnAppearing scrolls to the first element that failed the last check.
 */
using StaffApp.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Display;
using StaffApp.Models.Expense;

namespace StaffApp.UIElements
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InputPage : SimpleInputPage
	{
		/// <summary>
		/// Write-only; the change is posted to the main thread, so it may be set from a background
		/// task.
		/// </summary>
		public bool IsWorking
		{
			set
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					ActivityIndicator.IsVisible = value;
					ActivityIndicator.IsRunning = value;
				});
			}
		}

		#region Getter/Setter

		/// <summary>
		/// Maps each element to itself, so adding an element the dictionary finds equal to one
		/// already present resolves to the first registered instance.
		/// </summary>
		protected readonly IDictionary<DisplayElement, DisplayElement> displayElements = new Dictionary<DisplayElement, DisplayElement>();
		/// <summary>
		/// List id to its elements; one element instance may sit in several lists.
		/// </summary>
		protected readonly IDictionary<string, IList<DisplayElement>> displayElementLists = new Dictionary<string, IList<DisplayElement>>();

		/// <summary>
		/// Called for each element right after it is added to InputPanel.
		/// </summary>
		public Action<DisplayElement> OnInflateElement { get; set; } = null;

		protected readonly Message defaultErrorMessage = new Message
		{
			Title = "Fehler",
			TitleId = 25,
			Text = "Serverproblem",
			TextId = 33,
			ConfirmText = "OK",
			ConfirmTextId = 24
		};

		/// <summary>
		/// Reads the models of shown lists, skipping exact PictureInputElement and
		/// QrCodeInputElement types (subclasses of those pass the type test). An element in two
		/// shown lists is added twice.
		/// </summary>
		public override List<DisplayfieldModel> Values
		{
			get
			{
				List<DisplayfieldModel> allElements = new List<DisplayfieldModel>();
				foreach (string listItem in shownLists)
				{
					foreach (DisplayElement element in displayElementLists[listItem])
					{
						if ((element.GetType() != typeof(PictureInputElement)) && (element.GetType() != typeof(QrCodeInputElement)))
						{
							allElements.Add(element.Model);
						}
					}
				}
				// The document number is sent as "doknr" only while no shown picture has changed.
				if (DocNr != null && !HaveImagesChanged)
				{
					allElements.Add(new DisplayfieldModel { Value = DocNr, Name = "doknr" });
				}
				return allElements;
			}
			set
			{
				// Null values are skipped, so those elements keep their current value; one model
				// may update several matching elements, shown or not.
				foreach (DisplayfieldModel element in value)
				{
					if (element.Value != null)
						foreach (DisplayElement inputElement in displayElements.Values)
						{
							if (inputElement.Matches(element))
							{
								inputElement.Value = element.Value;
							}
						}
				}
			}
		}

		/// <summary>
		/// Stops at the first changed picture in any shown list.
		/// </summary>
		public bool HaveImagesChanged
		{
			get
			{
				foreach (string listItem in shownLists)
				{
					foreach (DisplayElement element in displayElementLists[listItem])
					{
						PictureInputElement pictureInputElement = element as PictureInputElement;
						if (pictureInputElement != null)
						{
							if (pictureInputElement.HasChanged)
							{
								return true;
							}
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Merges picture models by Name: the first model per name is kept and, if its Value is
		/// empty, takes the next one found. Example: two elements named "a" with values "" and "x"
		/// give one entry with Value "x", written into the first element's own model.
		/// </summary>
		public List<ExpensePictureItemEntryModel> Images
		{
			get
			{
				IDictionary<string, ExpensePictureItemEntryModel> entries = new Dictionary<string, ExpensePictureItemEntryModel>();
				foreach (string listItem in shownLists)
				{
					foreach (DisplayElement element in displayElementLists[listItem])
					{
						PictureInputElement pictureInputElement = element as PictureInputElement;
						if (pictureInputElement != null)
						{
							if (entries.ContainsKey(pictureInputElement.PictureModel.Name))
							{
								if (String.IsNullOrEmpty(entries[pictureInputElement.PictureModel.Name].Value))
								{
									entries[pictureInputElement.PictureModel.Name].Value = pictureInputElement.PictureModel.Value;
								}
							}
							else
							{
								entries.Add(pictureInputElement.PictureModel.Name, pictureInputElement.PictureModel);
							}
						}
					}
				}
				return new List<ExpensePictureItemEntryModel>(entries.Values);
			}
			set
			{
				// Only picture elements among all registered ones are matched; null values are
				// skipped.
				foreach (ExpensePictureItemEntryModel element in value)
				{
					if (element.Value != null)
						foreach (DisplayElement inputElement in displayElements.Values)
						{
							PictureInputElement pictureInputElement = inputElement as PictureInputElement;
							if (pictureInputElement != null)
							{

								if (pictureInputElement.Matches(element))
								{
									inputElement.Value = element.Value;
								}
							}

						}
				}
			}
		}

		/// <summary>
		/// Restores DefaultValue on every registered InputElement; the condition writes only when
		/// the value differs from the default.
		/// </summary>
		public void ResetValues()
		{
			foreach (var element in displayElements.Values)
			{
				var inputElement = element as InputElement;
				if (inputElement != null)
				{
					if ((inputElement.DefaultValue == null && inputElement.Value != null) ||
						(inputElement.DefaultValue != null && inputElement.DefaultValue != inputElement.Value))
					{
						inputElement.Value = inputElement.DefaultValue;
					}
				}
			}
		}

		/// <summary>
		/// Ids in the order they were inflated; InflateElements does not check for an id already
		/// present.
		/// </summary>
		private readonly List<string> shownLists = new List<string>();
		/// <summary>
		/// Returns a copy, so callers cannot change the shown state and CheckShownLists iterates a
		/// snapshot.
		/// </summary>
		public List<string> ShownLists => new List<string>(shownLists);
		public bool LoadingWorked { get; set; } = false;

		/// <summary>
		/// Set by CheckList, consumed once by FocusFailElement.
		/// </summary>
		private DisplayElement firstFailElement = null;
		public Action FailElementSuccessAction = null;
		public string DocNr { get; set; } = null;
		/// <summary>
		/// Default action: pops the page when all shown lists pass; otherwise re-enables the panel
		/// and buttons that the click handler disabled. If the parent is not a NavigationPage
		/// nothing happens and they stay disabled.
		/// </summary>
		public Action<InputPage> AuxAction1 { get; set; } = (page) =>
		{
			Xamarin.Forms.NavigationPage previousPage = page.Parent as Xamarin.Forms.NavigationPage;
			if (previousPage != null)
			{
				if ((page != null) && page.CheckShownLists())
				{
					previousPage.PopAsync();
				}
				else
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						page.InputPanelIsEnabled = true;
						page.ContinueIsEnabled = true;
						page.Aux1IsEnabled = true;
					});
				}
			}
		};

		public List<DisplayfieldModel> DataArray { get; set; } = null;
		#endregion

		#region Visible Properties

		public bool ContinueIsVisible
		{
			get { return ContinueButton.IsVisible; }
			set { ContinueButton.IsVisible = value; }
		}

		public bool ContinueIsEnabled
		{
			get { return ContinueButton.IsEnabled; }
			set { ContinueButton.IsEnabled = value; }
		}

		public bool Aux1IsVisible
		{
			get { return AuxActionButton1.IsVisible; }
			set { AuxActionButton1.IsVisible = value; }
		}

		public bool InputPanelIsEnabled
		{
			get { return InputPanel.IsEnabled; }
			set { InputPanel.IsEnabled = value; }
		}

		public bool Aux1IsEnabled
		{
			get { return AuxActionButton1.IsEnabled; }
			set { AuxActionButton1.IsEnabled = value; }
		}

		#endregion

		#region Constructor

		public InputPage() : base()
		{
			On<iOS>().SetUseSafeArea(true);

			InitializeComponent();

			// Both buttons clear the toolbar and lock input on click, so further taps do nothing
			// until OnAppearing or AuxAction1 re-enables them.
			ContinueButton.Clicked += (sender, args) =>
			{
				ToolbarItems?.Clear();
				InputPanel.IsEnabled = false;
				ContinueButton.IsEnabled = false;
				AuxActionButton1.IsEnabled = false;
			};

			AuxActionButton1.Clicked += (sender, args) =>
			{
				ToolbarItems?.Clear();
				InputPanel.IsEnabled = false;
				ContinueButton.IsEnabled = false;
				AuxActionButton1.IsEnabled = false;
			};

			if (Device.RuntimePlatform == Device.iOS)
			{
				// On iOS, scrolling past the content end snaps back to 100 above it; content
				// height 800 and ScrollY 850 scroll to 700.
				InputScrollView.Scrolled += (sender, args) =>
				{
					if (InputScrollView.ContentSize.Height < InputScrollView.ScrollY)
					{
						Device.BeginInvokeOnMainThread(() => InputScrollView.ScrollToAsync(0, InputScrollView.ContentSize.Height - 100, false));
					}
				};
			}
		}
		#endregion

		public void AddToHeader(StackLayout layout)
		{
			Device.BeginInvokeOnMainThread(() => HeaderInfoPanel.Children.Add(layout));
		}

		#region Button Texts

		protected void SetContinueButtonText(string buttonText, int buttonTextId)
		{
			ContinueButton.TextId = buttonTextId;
			ContinueButton.Text = buttonText;
		}

		protected void SetAuxActionButton1Text(string buttonText, int buttonTextId)
		{
			AuxActionButton1.TextId = buttonTextId;
			AuxActionButton1.Text = buttonText;
		}

		protected void SetSecondaryStyleForAuxActionButton1()
		{
			AuxActionButton1.TextColor = App.Action;
			AuxActionButton1.BackgroundColor = App.ButtonText;
		}

		#endregion

		#region Element Handling

		/// <summary>
		/// Null is ignored and the list is created on first use; the element is appended even if
		/// that list already holds it.
		/// </summary>
		public void Add(DisplayElement element, string listIdentifier)
		{
			if (element != null)
			{
				DisplayElement existentElement;
				if (displayElements.TryGetValue(element, out existentElement))
				{
					element = existentElement;
				}
				else
				{
					displayElements.Add(element, element);
				}
				IList<DisplayElement> list;
				if (!displayElementLists.TryGetValue(listIdentifier, out list))
				{
					list = new List<DisplayElement>();
					displayElementLists.Add(listIdentifier, list);
				}
				list.Add(element);
			}
		}

		/// <summary>
		/// False for a null element or an unknown list.
		/// </summary>
		public bool ContainsElement(DisplayElement element, string listIdentifier)
		{
			if (element != null)
			{
				displayElementLists.TryGetValue(listIdentifier, out IList<DisplayElement> list);
				if (list != null)
				{
					if (list.Contains(element))
					{
						return true;
					}
				}
			}
			return false;
		}

		protected override void OnAppearing()
		{
			InputPanel.IsEnabled = true;
			ContinueButton.IsEnabled = true;
			AuxActionButton1.IsEnabled = true;
			// Set again on each appearance; the button handlers set it to false before running
			// their actions.
			ShouldRefresh = true;
			base.OnAppearing();
			// Runs after base.OnAppearing, so the scroll happens once the page is back on screen.
			FocusFailElement();
		}

		protected void FocusFailElement()
		{
			if (firstFailElement != null)
			{
				// Cleared after scrolling so the jump happens once per failed check;
				// FailElementSuccessAction runs only when there was an element to focus.
				InputScrollView.ScrollToAsync(firstFailElement, ScrollToPosition.Center, true);
				firstFailElement = null;
				FailElementSuccessAction?.Invoke();
			}
		}

		#endregion

		#region Events
		private void OnAuxActionButton1Clicked(object sender, EventArgs args)
		{
			ShouldRefresh = false;
			AuxAction1?.Invoke(this);
		}

		private void OnContinueClicked(object sender, EventArgs args)
		{
			ShouldRefresh = false;
			ActionToContinue?.Invoke(this);
		}
		#endregion

		#region Layout Show/Hide

		/// <summary>
		/// Null or unknown ids are ignored. The list is copied before queueing, so later Add calls
		/// do not change what gets inflated.
		/// </summary>
		public void InflateElements(string listIdentifier)
		{
			if (listIdentifier != null)
			{
				if (displayElementLists.ContainsKey(listIdentifier))
				{
					shownLists.Add(listIdentifier);
					Device.BeginInvokeOnMainThread(() => InflateElements(new List<DisplayElement>(displayElementLists[listIdentifier])));
				}
			}
		}

		private void InflateElements(IList<DisplayElement> elements)
		{
			foreach (var element in elements)
			{
				InputPanel.Children.Add(element);
				OnInflateElement?.Invoke(element);
			}
		}

		public void DeflateElements(string listIdentifier)
		{
			// If no list remains shown after removal, the whole panel is cleared; that also
			// removes controls added directly. Elements still used by another shown list stay.
			shownLists.RemoveAll(x => listIdentifier == x);
			if (listIdentifier != null)
			{
				if (displayElementLists.ContainsKey(listIdentifier))
				{
					if (shownLists.Count() > 0)
					{
						// Example: shown lists A{x,y} and B{y}; deflating A removes only x.
						List<DisplayElement> toRemove = displayElementLists[listIdentifier].Where(e => !shownLists.Any(l => displayElementLists[l].Contains(e))).ToList();
						Device.BeginInvokeOnMainThread(() => DeflateElements(toRemove));
					}
					else
					{
						Device.BeginInvokeOnMainThread(() => DeflateAllElements());
					}
				}
			}
		}

		public bool IsListExisting(string listIdentifier) => (listIdentifier != null) && displayElementLists.ContainsKey(listIdentifier);

		private void DeflateElements(IList<DisplayElement> elements)
		{
			foreach (var element in elements)
			{
				InputPanel.Children.Remove(element);
			}
		}

		private void DeflateAllElements()
		{
			InputPanel.Children.Clear();
		}

		/// <summary>
		/// Leaves shownLists unchanged, so Values and CheckShownLists still read those lists.
		/// </summary>
		public void ClearShownElements()
		{
			InputPanel.Children.Clear();
		}

		#endregion	
		#region Check

		/// <summary>
		/// False for a missing list. Every InputElement is checked, since &amp; does not
		/// short-circuit, so each element can update its own state.
		/// </summary>
		public bool CheckList(string listIdentifier)
		{
			if (!IsListExisting(listIdentifier))
			{
				return false;
			}

			bool output = true;

			foreach (DisplayElement element in displayElementLists[listIdentifier])
			{
				InputElement inputElement = element as InputElement;
				if (inputElement != null)
				{
					output = inputElement.Check() & output;
				}

				// Once output is false it stays false; the guard keeps the earliest failure.
				// Elements a ok, b bad, c bad give b.
				if (!output && firstFailElement == null)
				    firstFailElement = element;

			}
			return output;
		}

		public bool CheckShownLists()
		{
			// Reset so only failures from this run are focused; the first failing element in
			// shown-list order wins, and & still checks every list.
			firstFailElement = null;
			bool result = true;
			foreach (string listToCheck in ShownLists)
			{
				result = CheckList(listToCheck) & result;
			}
			return result;
		}
		#endregion
	}
}
