/*
 * Question view models turn a user's answer into feedback on an ExecutionRegistration and persist
 * it. Save picks a save path from FeedbackItem.FieldType. Time registration and invoice or product
 * questions cast this object to their concrete subclass and copy its data into the registration.
 * Every other field type stores the string from the subclass's GetValue. The paths that add a
 * FeedbackItemRegistration first drop the earlier one with the same FeedbackItemGuid. A successful
 * save marks the registration Pending and writes it to the list store.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Infrastructure.Shared.Enums;
using StaffApp.Core.Helpers;
using StaffApp.Core.Store;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels.Questions
{
    /// <summary>
    /// Subclasses supply GetValue; Save, defined here, works for every question type.
    /// </summary>
    public abstract class QuestionViewModel : BasicNavigationViewModel, ICanDefineViewType
    {
        private readonly IStore<List<ExecutionRegistration>> _executionRegistrationStore;
        private Type _viewType;
        private FeedbackItem _feedbackItem;

        /// <summary>
        /// Returns the answer as a string. SaveRegistration treats null or whitespace as
        /// unanswered.
        /// </summary>
        public abstract string GetValue();

        public Type ViewType {
            get => _viewType;
            set {
                if (_viewType == value) return;
                _viewType = value;
                OnPropertyChanged();
            }
        }

        public FeedbackItem FeedbackItem {
            get => _feedbackItem;
            set {
                if (Equals(_feedbackItem, value)) return;
                _feedbackItem = value;
                OnPropertyChanged();
            }
        }

        protected QuestionViewModel(FeedbackItem feedbackItem)
        {
            // The store comes from the static Unity container, so that container must be
            // configured before any question view model is constructed.
            _executionRegistrationStore = UnityConfig.Container.Resolve<IStorageFactory>().GetListStore<ExecutionRegistration>();
            FeedbackItem = feedbackItem;
        }

        public async Task<bool> Save(ExecutionRegistration registration, bool showPrices)
        {
            
            var result = FeedbackItem.FieldType switch
            {
                FeedbackItemFieldType.TimeRegistration => SaveTimeRegistration(registration),
                FeedbackItemFieldType.Products or FeedbackItemFieldType.InvoicingProposal => SaveInvoiceOrProductRegistration(registration, showPrices),
                _ => SaveRegistration(registration)
            };

            // Only a successful save marks the registration Pending and stores it. A required
            // question with no answer returns false and nothing is written.
            if (result)
            {
                registration.Pending = true;
                // The store gets a key built from PlanningGuids joined with ";", so two guids a
                // and b give "a;b".
                await _executionRegistrationStore.Update(registration, x => string.Join(";", x.PlanningGuids));
            }

            return result;
        }

        private bool SaveRegistration(ExecutionRegistration registration)
        {
            var result = GetValue();
            // Optional items accept a blank answer, so the stored Value may be null or empty.
            if (string.IsNullOrWhiteSpace(result) && !FeedbackItem.IsOptional)
            {
                return false;
            }

            var newFeedbackRegistration = new FeedbackItemRegistration
            {
                FeedbackItemGuid = FeedbackItem.ReferenceGuid,
                UniqueIdentifier = Guid.NewGuid().ToString("N"),
                FieldType = FeedbackItem.FieldType,
                Value = result,
                Index = FeedbackItem.SortIndex
            };

            // Start-location items go into StartExecution; every other location goes into
            // StopExecution.
            var executionItems = FeedbackItem.Location == FeedbackItemLocation.Start
                ? registration.StartExecution.FeedbackItems
                : registration.StopExecution.FeedbackItems;

            // Only the first match with the same FeedbackItemGuid is removed, so saving the same
            // question again replaces its earlier answer instead of adding a second one.
            var previousItem = executionItems
                .FirstOrDefault(x => x.FeedbackItemGuid == newFeedbackRegistration.FeedbackItemGuid);
            if (previousItem != null)
            {
                executionItems.Remove(previousItem);
            }

            executionItems.Add(newFeedbackRegistration);
            return true;
        }

        private bool SaveTimeRegistration(ExecutionRegistration registration)
        {
            // Throws InvalidCastException unless a TimeRegistration item is paired with a
            // TimeRegistrationTemplateViewModel.
            var viewModel = (TimeRegistrationTemplateViewModel) this;

            foreach (var x in viewModel.AssignedResources)
            {
                var resourceRegistration = x.ResourceRegistration;
                // The date comes from the stored time, or today if none is stored; the time of day
                // comes from the picker. A stored day D at 10:00 with a picker value of 08:30
                // becomes D at 08:30.
                resourceRegistration.WorkStartTime = (resourceRegistration.WorkStartTime ?? DateTime.Today).Date + x.WorkStartTimeTime;
                resourceRegistration.WorkEndTime = (resourceRegistration.WorkEndTime ?? DateTime.Today).Date + x.WorkEndTimeTime;
                resourceRegistration.WorkPauseTotalTime = x.WorkPauseTotalTime;
            }

            // The ResourceRegistration objects updated above replace the whole Resources list.
            registration.StopExecution.Resources = viewModel.AssignedResources.Select(x => x.ResourceRegistration).ToList();
            // With no assigned resources, no summary feedback is written, yet Save still reports
            // success.
            if (registration.StopExecution.Resources.Count > 0)
            {
                // The summary has one line per resource, "Name - from start until end". A pause is
                // added only when the total pause is not zero.
                var newFeedbackRegistration = new FeedbackItemRegistration
                {
                    FeedbackItemGuid = FeedbackItem.ReferenceGuid,
                    UniqueIdentifier = Guid.NewGuid().ToString("N"),
                    FieldType = FeedbackItem.FieldType,
                    Index = FeedbackItem.SortIndex,
                    Value = string.Join("\n", registration.StopExecution.Resources.Select(a => $"{a.Name} - from {a.WorkStartTime} until {a.WorkEndTime} {(a.WorkPauseTotalTime != TimeSpan.Zero ? $"(Pause: {a.WorkPauseTotalTime})" : "")}" ))
                };

                var previousItem = registration.StopExecution.FeedbackItems
                    .FirstOrDefault(x => x.FeedbackItemGuid == newFeedbackRegistration.FeedbackItemGuid);
                if (previousItem != null)
                {
                    registration.StopExecution.FeedbackItems.Remove(previousItem);
                }

                registration.StopExecution.FeedbackItems.Add(newFeedbackRegistration);
            }
            

            // This path never refuses a save, even when it is empty.
            return true;
        }

        private bool SaveInvoiceOrProductRegistration(ExecutionRegistration registration, bool showPrices)
        {
            // Both Products and InvoicingProposal items need an InvoicingTemplateViewModel, or the
            // cast throws.
            var viewModel = (InvoicingTemplateViewModel) this;
            registration.StopExecution.PrepaymentMethod = viewModel.PaymentMethod;
            // For AfterwardsInCash, AmountPrepaid is left at whatever value it already had.
            if (viewModel.PaymentMethod != PaymentMethod.AfterwardsInCash)
            {
                registration.StopExecution.AmountPrepaid = viewModel.TotalIncVat;
            }
            // Each line is copied into a new InvoiceLineRegistration, and the previous
            // InvoiceLines list is replaced.
            registration.StopExecution.InvoiceLines = viewModel.InvoiceLines
                .Select(x => new InvoiceLineRegistration
                {
                    Amount = x.InvoiceLine.Amount,
                    Description = x.InvoiceLine.Description,
                    PriceExclVAT = x.InvoiceLine.PriceExclVAT,
                    ProductGuid = x.InvoiceLine.ProductGuid,
                    Unit = x.InvoiceLine.Unit,
                    VATPercentage = x.InvoiceLine.VATPercentage,
                    VATPercentageGuid = x.InvoiceLine.VATPercentageGuid,
                    ProductType = x.InvoiceLine.ProductType,
                    ReferenceGuid = x.InvoiceLine.ReferenceGuid
                }).ToList();

            // Only Products items get a readable summary; InvoicingProposal stores the invoice
            // lines alone.
            if (FeedbackItem.FieldType == FeedbackItemFieldType.Products &&
                registration.StopExecution.InvoiceLines.Count > 0)
            {
                // With showPrices, each line ends in "- €price (vat%)", for example "Paint L x 2 -
                // €10 (21%)"; without it the line stops after the amount.
                var newFeedbackRegistration = new FeedbackItemRegistration
                {
                    FeedbackItemGuid = FeedbackItem.ReferenceGuid,
                    UniqueIdentifier = Guid.NewGuid().ToString("N"),
                    FieldType = FeedbackItem.FieldType,
                    Index = FeedbackItem.SortIndex,
                    Value = showPrices ? string.Join("\n", registration.StopExecution.InvoiceLines.Select(a => $"{a.Description} {a.Unit} x {a.Amount} - €{a.PriceExclVAT} ({a.VATPercentage}%)" )) : string.Join("\n", registration.StopExecution.InvoiceLines.Select(a => $"{a.Description} {a.Unit} x {a.Amount}" ))
                };

                var previousItem = registration.StopExecution.FeedbackItems
                    .FirstOrDefault(x => x.FeedbackItemGuid == newFeedbackRegistration.FeedbackItemGuid);
                if (previousItem != null)
                {
                    registration.StopExecution.FeedbackItems.Remove(previousItem);
                }

                registration.StopExecution.FeedbackItems.Add(newFeedbackRegistration);
            }


            // Like the time path, this one always reports success.
            return true;
        }
    }

    /// <summary>
    /// A yes/no question whose two captions are given by the caller and saved as "true" or "false".
    /// </summary>
    public class BooleanTemplateViewModel : QuestionViewModel
    {
        private readonly string _yesText;
        private readonly string _noText;
        private string _selectedItem;

        public BooleanTemplateViewModel(FeedbackItem feedbackItem, string yes, string no) : base(feedbackItem)
        {
            _yesText = yes;
            _noText = no;
            // Overwrites PossibleValues on the shared FeedbackItem, so the choices offered are
            // exactly these two captions.
            feedbackItem.PossibleValues = new[] {_yesText, _noText};
        }

        public string SelectedItem {
            get => _selectedItem;
            set {
                if (string.Equals(_selectedItem, value, StringComparison.Ordinal)) return;
                _selectedItem = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// An ordinal string match decides. A null or unknown selection returns null, which a
        /// required question treats as unanswered.
        /// </summary>
        public override string GetValue()
        {
            if (SelectedItem == _yesText)
            {
                return "true";
            }
            if (SelectedItem == _noText)
            {
                return "false";
            }
            return null;
        }
    }

    public class CheckBoxTemplateViewModel : QuestionViewModel
    {
        private List<string> _checkedItems;

        /// <summary>
        /// Starts with an empty list, so a fresh instance yields an empty answer.
        /// </summary>
        public CheckBoxTemplateViewModel(FeedbackItem additionalPlanningInfoModel) : base(
            additionalPlanningInfoModel)
        {
            CheckedItems = new List<string>();
        }

        /// <summary>
        /// Change notification fires only when a different list instance is assigned. Adding to the
        /// current list raises nothing.
        /// </summary>
        public List<string> CheckedItems {
            get => _checkedItems;
            set {
                if (Equals(_checkedItems, value)) return;
                _checkedItems = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The checked items ["A","B"] give "A;B". An empty list gives "", which counts as
        /// unanswered for a required question.
        /// </summary>
        public override string GetValue()
        {
            return string.Join(";", CheckedItems);
        }
    }
}
