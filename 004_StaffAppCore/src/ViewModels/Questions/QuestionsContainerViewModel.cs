/*
 * Steps a user through a sequence of feedback questions for one planning registration, showing one
 * question view model at a time. The constructor takes the feedback items and a completion source.
 * OnInitializing reads a global configuration to decide whether prices are shown, drops
 * invoicing-proposal items when they are hidden, and shows the first question. Next and Previous
 * save the current answer against the registration before moving the index. Each question's view
 * model is built once and cached, so answers survive moving back and forth. Saving past the last
 * question completes the source, which is how the caller learns the questions were answered.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Infrastructure.Shared.Enums;
using Microsoft.AppCenter.Crashes;
using Serilog;
using StaffApp.Core.Store;
using StaffApp.Core.ViewModels.Questions.Templates;
using StaffApp.Core.Views.AdditionalPlanningInfoModelTemplate;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels.Questions
{
  public class QuestionsContainerViewModel : BasicNavigationViewModel
  {
    private QuestionViewModel _currentViewModel;
    private FeedbackItem[] _feedbackItems;
    private string _title;

    /// <summary>
    /// The caller awaits this source; it is completed only from Next, after the last question has
    /// been saved.
    /// </summary>
    private readonly TaskCompletionSource<bool> _answerQuestionsTaskCompletionSource;
    private readonly Planning _planning;

    private readonly ExecutionRegistration _registration;
    private readonly IStore<System.Collections.Generic.List<GlobalConfiguration>> _globalConfigurationStore;

    private bool _showPrices;
    /// <summary>
    /// Keyed by feedback item, so revisiting a question reuses its view model and whatever it holds
    /// instead of rebuilding it from the registration.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<FeedbackItem, QuestionViewModel> _viewModels;

    private int _currentIndex;
    private int _totalQuestions;
    private bool _showBackButton;

    public QuestionsContainerViewModel(
      Planning planning,
      ExecutionRegistration registration,
      System.Collections.Generic.IEnumerable<FeedbackItem> feedbackItems,
      TaskCompletionSource<bool> answerQuestionsTaskCompletionSource)
    {
      // Checked before any other work, so a missing source fails at construction rather than when
      // Next reaches the end.
      if (answerQuestionsTaskCompletionSource == null)
      {
        throw new ArgumentNullException(nameof(answerQuestionsTaskCompletionSource));
      }

      NextCommand = new Command(Next);
      PreviousCommand = new Command(Previous);

      // Copied to an array for indexed access; OnInitializing may later replace it with a filtered
      // array.
      _feedbackItems = feedbackItems.ToArray();
      _planning = planning;
      _registration = registration;
      _answerQuestionsTaskCompletionSource = answerQuestionsTaskCompletionSource;
      TotalQuestions = _feedbackItems.Length;
      _currentIndex = 0;
      _viewModels = new System.Collections.Generic.Dictionary<FeedbackItem, QuestionViewModel>();

      var storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();
      _globalConfigurationStore = storageFactory.GetListStore<GlobalConfiguration>(false);
    }

    protected override async Task OnInitializing()
    {
      // Taken before filtering, so it remains as a fallback if filtering removes every item.
      var firstModel = _feedbackItems[_currentIndex];

      // Only the first entry whose controller and name both match is used.
      GlobalConfiguration g = (await _globalConfigurationStore.Load()).FirstOrDefault(x =>
          x.Controller.Equals("ResourceAppSettings") && x.Name.Equals("HidePrices"));

      // With no matching entry, a configuration with an empty value is built, so the price check
      // below always has one to read.
      if (g == null)
      {
        g = new GlobalConfiguration();
        g.Controller = "ResourceAppSettings";
        g.Name = "HidePrices";
        g.Value = "";
      }
      var HidePricesGlobalConfiguration = g;

      // Prices are shown unless the planning's customer type appears among the customer types read
      // from the HidePrices configuration.
      _showPrices = !GlobalConfiguration.getEnums<CustomerTypeEnum>(HidePricesGlobalConfiguration).Any(x =>
    x.Equals(_planning.CustomerType));



      // For example, 5 items including one InvoicingProposal leave 4 questions. If every item is
      // removed, ElementAtOrDefault returns null and the original first item still drives the
      // title and first view model.
      if (!_showPrices)
      {
        var feedBackitems = _feedbackItems.Where(x => x.FieldType != FeedbackItemFieldType.InvoicingProposal).ToArray();
        TotalQuestions = feedBackitems.Length;
        _feedbackItems = feedBackitems;
        firstModel = _feedbackItems.ElementAtOrDefault(_currentIndex) ?? firstModel;
      }

      // The title depends only on whether the first question belongs to the start or stop part of
      // the registration.
      Title = firstModel.Location == FeedbackItemLocation.Start
        ? Localizations["AddPlanInfo_StartRegistration_Text"]
        : Localizations["AddPlanInfo_StopRegistration_Text"];

      CurrentViewModel = GetViewModel(firstModel);
    }

  public ICommand NextCommand { get; }

    public ICommand PreviousCommand { get; }

    public QuestionViewModel CurrentViewModel
    {
      get => _currentViewModel;
      set
      {
        if (Equals(_currentViewModel, value))
          return;

        _currentViewModel = value;
        // These properties are derived from the view model or from _currentIndex, which Next and
        // Previous change just before assigning a new view model.
        OnPropertyChanged(nameof(CurrentQuestion));
        OnPropertyChanged(nameof(Label));
        OnPropertyChanged(nameof(TotalQuestions));
        OnPropertyChanged(nameof(IsCompleted));
        OnPropertyChanged(nameof(ArrowImage));
        OnPropertyChanged(nameof(CurrentViewModel));
      }
    }

    public string Title
    {
      get => _title;
      set
      {
        if (string.Equals(_title, value)) return; _title = value; OnPropertyChanged(nameof(Title));
      }
    }

    /// <summary>
    /// Uses the item's SortIndex rather than its array position, so an item with SortIndex 0 shows
    /// 1; with no view model it shows 1.
    /// </summary>
    public int CurrentQuestion => CurrentViewModel?.FeedbackItem.SortIndex + 1 ?? 1;

    public int TotalQuestions
    {
      get => _totalQuestions;
      set
      {
        if (_totalQuestions == value)
          return;

        _totalQuestions = value;
        OnPropertyChanged(nameof(IsCompleted));
        OnPropertyChanged(nameof(ArrowImage));
        OnPropertyChanged(nameof(TotalQuestions));
      }
    }

    public string Label => CurrentViewModel?.FeedbackItem?.Label;

    /// <summary>
    /// With zero questions this is true from the start.
    /// </summary>
    public bool IsCompleted => _currentIndex >= TotalQuestions;

    /// <summary>
    /// For example, with 4 questions, index 3 gives 3 + 1 &gt;= 4, so the done icon is shown on the
    /// last question.
    /// </summary>
    public string ArrowImage => _currentIndex + 1 >= TotalQuestions ? "fab_done.png" : "fab_next_o.png";

    public bool ShowBackButton
    {
      get => _showBackButton;
      set
      {
        if (_showBackButton == value) return; _showBackButton = value; OnPropertyChanged(nameof(ShowBackButton));
      }
    }

    /// <summary>
    /// async void because it is bound to a Command and also handed to the signature view model, so
    /// every exception must be caught here.
    /// </summary>
    private async void Next()
    {
      try
      {
        // A false result from Save keeps the user on the same question and shows a warning
        // instead.
        if (await CurrentViewModel.Save(_registration, _showPrices))
        {
          _currentIndex++;
          ShowBackButton = _currentIndex > 0;

          if (_currentIndex < TotalQuestions)
          {
            CurrentViewModel = GetViewModel(_feedbackItems[_currentIndex]);
          }
          else
          {
            // Here _currentIndex >= TotalQuestions, so IsCompleted passes true; TrySetResult does
            // not throw if the source is already completed.
            _answerQuestionsTaskCompletionSource.TrySetResult(IsCompleted);
          }
        }
        else
        {
          await DisplayAlert(
            Localizations["AddPlanInfo_Warning_Text"],
            Localizations["AddPlanInfo_FillInAllFields_Text"],
             null,
            Localizations["OK_Text"]);
        }
      }
      catch (Exception exception)
      {
        // Errors are logged, reported to App Center with the view model's type name, and then
        // shown as a generic alert.
        Log.Error(exception, nameof(Next));
        var properties = new System.Collections.Generic.Dictionary<string, string> { { "Type", GetType().FullName } };
        Crashes.TrackError(exception, properties);
        await DisplayAlert(
            Localizations["Error_Title"],
            Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"],
            Localizations["OK_Text"]);
      }
    }

    private async void Previous()
    {
      try
      {
        // The result of Save is ignored, so incomplete answers never block going back.
        await CurrentViewModel.Save(_registration, _showPrices);

        if (_currentIndex != 0)
        {
          _currentIndex--;
          ShowBackButton = _currentIndex > 0;
          CurrentViewModel = GetViewModel(_feedbackItems[_currentIndex]);
        }
        else
        {
          // Going back from the first question leaves the page without completing the source.
          await this.PopAsync<object>();
        }
      }
      catch (Exception exception)
      {
        Log.Error(exception, nameof(Previous));
        var properties = new System.Collections.Generic.Dictionary<string, string> { { "Type", GetType().FullName } };
        Crashes.TrackError(exception, properties);
        await DisplayAlert(
            Localizations["Error_Title"],
            Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"],
            Localizations["OK_Text"]);
      }
    }

    private QuestionViewModel GetViewModel(FeedbackItem feedbackItem)
    {
      if (feedbackItem == null)
      {
        return null;
      }

      // Creation happens once per item; later calls return the cached instance.
      if (!_viewModels.TryGetValue(feedbackItem, out var viewModel))
      {
        viewModel = CreateViewModel(feedbackItem);
        _viewModels.Add(feedbackItem, viewModel);
      }

      return viewModel;
    }

    private QuestionViewModel CreateViewModel(FeedbackItem feedbackItem)
    {
      // Looks up an earlier answer in the start or stop execution, matching on ReferenceGuid; null
      // means the question is unanswered and each case starts empty.
      var feedbackItemRegistration = (feedbackItem.Location == FeedbackItemLocation.Start
        ? _registration.StartExecution.FeedbackItems
        : _registration.StopExecution.FeedbackItems)
        .FirstOrDefault(x => x.FeedbackItemGuid == feedbackItem.ReferenceGuid);

      switch (feedbackItem.FieldType)
      {
        case FeedbackItemFieldType.Boolean:
          var positive = Localizations["Yes_Text"];
          var negative = Localizations["No_Text"];
          return new BooleanTemplateViewModel(feedbackItem, positive, negative)
          {
            ViewType = typeof(RadioTemplate),
            SelectedItem = feedbackItemRegistration == null
            ? ""
            : feedbackItemRegistration.Value == "true" ? positive : negative
          };

        case FeedbackItemFieldType.Dropdown:
          return new RadioTemplateViewModel(feedbackItem)
          {
            ViewType = typeof(RadioTemplate),
            SelectedItem = feedbackItemRegistration?.Value
          };

        case FeedbackItemFieldType.InvoicingProposal:
          // Proposals always pass true for both flags, whereas Products below passes false and
          // _showPrices.
          return new InvoicingTemplateViewModel(
            feedbackItem,
            _planning,
            _registration,
            true,
            Localizations,
            true)
          {
            ViewType = typeof(InvoicingTemplate)
          };

        case FeedbackItemFieldType.Multiselector:
          var multiselectViewModel = new CheckBoxTemplateViewModel(feedbackItem);

          multiselectViewModel.ViewType = typeof(CheckBoxTemplate);

          // Stored answers are semicolon-separated, so "A;B" becomes ["A", "B"].
          multiselectViewModel.CheckedItems = feedbackItemRegistration == null
            ? new System.Collections.Generic.List<string>()
            : feedbackItemRegistration.Value.Split(';').ToList();

          return multiselectViewModel;

        case FeedbackItemFieldType.Photos:
          return new PictureTemplateViewModel(feedbackItem, feedbackItemRegistration)
          {
            ViewType = typeof(PictureTemplate)
          };

        case FeedbackItemFieldType.Products:
          return new InvoicingTemplateViewModel(
            feedbackItem,
            _planning,
            _registration,
            false,
            Localizations,
            _showPrices)
          {
            ViewType = typeof(InvoicingTemplate)
          };

        case FeedbackItemFieldType.Signature:
          // Receives the whole item list and Next, so the signature view can advance the sequence
          // itself.
          return new SignatureOverviewTemplateViewModel(
            feedbackItem,
            _registration,
            _feedbackItems,
            Next)
          {
            ViewType = typeof(SignatureOverviewTemplate)
          };

        case FeedbackItemFieldType.Text:
          return new TextTemplateViewModel(feedbackItem)
          {
            ViewType = typeof(TextTemplate),
            Text = feedbackItemRegistration?.Value
          };

        case FeedbackItemFieldType.TextArea:
          return new TextTemplateViewModel(feedbackItem)
          {
            ViewType = typeof(MultiLineTextTemplate),
            Text = feedbackItemRegistration?.Value
          };

        case FeedbackItemFieldType.TimeRegistration:
          return new TimeRegistrationTemplateViewModel(feedbackItem, _registration)
          {
            ViewType = typeof(TimeRegistrationTemplate)
          };

        // Any other field type yields null, which is cached and becomes the current view model
        // like any other result.
        default:
          return null;
      }
    }
  }
}
