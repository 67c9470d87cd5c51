/*
 * Shows a read-only summary of an execution registration's answers for the customer to sign, and
 * holds the resulting signature as this question's value. OnInitializing builds the rows. The
 * first row lists the linked plannings when there are any; the other rows come from the start and
 * stop feedback registrations, matched to their questions. ShowSignatureViewCommand opens a
 * signature page and hands it SetValue as a callback. SetValue stores the returned signature,
 * renames the sign button and calls the onSigned action, and GetValue returns that stored
 * signature.
 */
using Serilog;
using StaffApp.Core.Helpers;
using StaffApp.Core.Models;
using StaffApp.Core.Store;
using StaffApp.Core.ViewModels.Questions.Helpers;
using StaffApp.Core.Views.Questions.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels.Questions.Templates
{
    public class SignatureOverviewTemplateViewModel : QuestionViewModel, ISignatureOverview
    {
        private SignatureOverviewQuestionDisplayModel[] _signatureItems;
        private readonly ExecutionRegistration _registration;
        private readonly FeedbackItem[] _feedbackItems;
        /// <summary>
        /// Required callback that runs after each accepted signature.
        /// </summary>
        private readonly Action _onSigned;
        private readonly IStore<List<Planning>> _planningStore;
        private string _Signature;
        private string _SignButtonText;
        private SignatureOverviewQuestionDisplayModel _SelectedRow;

        public SignatureOverviewQuestionDisplayModel[] SignatureItems
        {
            get => _signatureItems;
            set
            {
                if (Equals(_signatureItems, value))
                {
                    return;
                }

                _signatureItems = value;
                OnPropertyChanged(nameof(SignatureItems));
            }
        }

        public ICommand SelectedCommand { get; }
        public ICommand ShowSignatureViewCommand { get; }

        public string Signature
        {
            get => _Signature;
            set
            {
                if (string.Equals(_Signature, value, StringComparison.Ordinal))
                {
                    return;
                }

                _Signature = value;
                OnPropertyChanged(nameof(Signature));
            }
        }
        public string SignButtonText
        {
            get => _SignButtonText;
            set
            {
                if (string.Equals(_SignButtonText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _SignButtonText = value;
                OnPropertyChanged(nameof(SignButtonText));
            }
        }

        public SignatureOverviewQuestionDisplayModel SelectedRow
        {
            get => _SelectedRow;
            set
            {
                if (Equals(_SelectedRow, value))
                {
                    return;
                }

                _SelectedRow = value;
                OnPropertyChanged(nameof(SelectedRow));
            }
        }
        /// <summary>
        /// A null onSigned throws immediately; registration and feedbackItems are stored as given.
        /// </summary>
        public SignatureOverviewTemplateViewModel(FeedbackItem feedbackItem, ExecutionRegistration registration, FeedbackItem[] feedbackItems, Action onSigned)
            : base(feedbackItem)
        {
            if (onSigned == null)
            {
                throw new ArgumentNullException(nameof(onSigned));
            }

            _registration = registration;
            _feedbackItems = feedbackItems;
            _onSigned = onSigned;
            SelectedCommand = new Command(OnSelectedItem);
            ShowSignatureViewCommand = new Command(OnShowSignatureView);

            SignButtonText = Localizations["OpenSignatureEditorButton_Text"];

            var storageFactory = UnityConfig.Container.Resolve<IStorageFactory>();
            _planningStore = storageFactory.GetListStore<Planning>(false);
        }

        private async void OnShowSignatureView()
        {
            // The signature page reports back only through SetValue.
            var signatureTemplate = ViewFactory.CreateView<SignatureTemplate>(new SignatureTemplateViewModel(SetValue));
            await PushAsync(signatureTemplate);
        }

        /// <summary>
        /// Clearing the selection means a tapped row does not stay highlighted.
        /// </summary>
        private void OnSelectedItem(object state)
        {
            SelectedRow = null;
        }

        protected override async Task OnInitializing()
        {
            // Start and stop answers are merged into one sequence before sorting.
            var feedbackRegistrations = _registration.StartExecution.FeedbackItems.Concat(_registration.StopExecution.FeedbackItems);
            // With no linked plannings this stays empty, so the rows begin with the answers.
            SignatureOverviewQuestionDisplayModel[] plannings = new SignatureOverviewQuestionDisplayModel[] { };
            if (_registration.PlanningGuids.Length != 0)
            {
                // Each linked planning becomes one line of "LocationName (TaskDescription)", in
                // store order, and all of them share one row.
                var signatureItem = new SignatureOverviewQuestionDisplayModel
                {
                    Question = Localizations["SignatureOverview_Plannings_AppliesTo"],
                    Answer = string.Join(
                        Environment.NewLine,
                        (await _planningStore.Load())
                            .Where(p => _registration.PlanningGuids.Contains(p.ReferenceGuid))
                            .Select(p => p.LocationName + " (" + p.TaskDescription + ")")
                    ),
                    IsImage = false
                };
                plannings = new SignatureOverviewQuestionDisplayModel[] { signatureItem };
            }
            // Signature answers are left out, and the rest are sorted by Index. The sort is
            // stable, so a start answer and a stop answer with the same Index keep start before
            // stop. The query is deferred and runs only at ToArray below.
            var answeredFeedbackItems = feedbackRegistrations
                .Where(x => x.FieldType != FeedbackItemFieldType.Signature)
                .OrderBy(x => x.Index)
                .Select(feedbackRegistration =>
                {
                    // An answer whose FeedbackItemGuid matches no question gives null and is
                    // dropped by the final Where.
                    var feedbackItem = _feedbackItems.FirstOrDefault(x => x.ReferenceGuid == feedbackRegistration.FeedbackItemGuid);
                    if (feedbackItem == null)
                    {
                        return null;
                    }
                    return new SignatureOverviewQuestionDisplayModel
                    {
                        Question = feedbackItem.Label ?? " ",
                        Answer = GetValueForFieldDefinition(feedbackRegistration.FieldType, feedbackRegistration.Value),
                        IsImage = feedbackRegistration.FieldType == FeedbackItemFieldType.Photos || feedbackRegistration.FieldType == FeedbackItemFieldType.Signature,
                        ImageSources = GetImagesForFieldDefinition(feedbackRegistration.FieldType, feedbackRegistration.Value)
                    };
                })
                .Where(x => x != null);

            SignatureItems = plannings.Concat(answeredFeedbackItems).ToArray();

        }

        /// <summary>
        /// Returns the image list for photo and signature answers and null for every other type.
        /// "a;b" as Photos gives ["a", "b"]. A signature value such as "drawing;name" from the
        /// signature page gives only ["drawing"]. A blank value gives an empty list.
        /// </summary>
        private List<string> GetImagesForFieldDefinition(FeedbackItemFieldType fieldType, string value)
        {
            switch (fieldType)
            {
                case FeedbackItemFieldType.Photos when !string.IsNullOrWhiteSpace(value):
                    return value.Split(';').ToList();
                case FeedbackItemFieldType.Photos:
                    return new List<string>();
                case FeedbackItemFieldType.Signature when !string.IsNullOrWhiteSpace(value):
                    return new List<string> { value.Split(';').FirstOrDefault() };
                case FeedbackItemFieldType.Signature:
                    return new List<string>();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Turns a stored answer into display text.
        /// </summary>
        private string GetValueForFieldDefinition(FeedbackItemFieldType fieldType, string value)
        {
            switch (fieldType)
            {
                case FeedbackItemFieldType.Multiselector:
                    // Multiselector choices stored as "x;y" are shown one per line.
                    return Regex.Replace(value, ";", Environment.NewLine);
                case FeedbackItemFieldType.Photos:
                    // Photo answers show no text, since their images are in ImageSources.
                    return "";
                case FeedbackItemFieldType.Boolean:
                    // Boolean answers are shown through a localization key. A value "True" looks
                    // up "SignatureOverview_True".
                    return Localizations["SignatureOverview_" + value];
                default:
                    return value;
            }
        }

        public override string GetValue()
        {
            return Signature;
        }
        /// <summary>
        /// A blank or null signature, which the signature page sends when a field was left empty,
        /// changes nothing and does not call onSigned. A previous signature is therefore kept.
        /// </summary>
        public void SetValue(string signature)
        {
            if (string.IsNullOrWhiteSpace(signature))
            {
                return;
            }

            Signature = signature;
            SignButtonText = Localizations["OpenSignatureEditorAgainButton_Text"];
            _onSigned.Invoke();
        }
    }
}
