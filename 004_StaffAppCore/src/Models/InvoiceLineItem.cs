/*
 * Wraps an InvoiceLine for binding: each property reads from and writes straight into the wrapped
 * line, and raises change notifications only when the value differs. When the line takes its
 * amount from worked hours and a registration is supplied, the constructor replaces the amount
 * with the main resources' worked hours and the unit with the localized hours label. Summary and
 * CanEdit are derived, and the setters they depend on notify them too.
 */
using System;
using System.Linq;
using Infrastructure.Shared.Extensions;
using StaffApp.Core.Store;

namespace StaffApp.Core.Models
{
    public class InvoiceLineItem : NotifyPropertyChangedBase
    {
        public InvoiceLineItem(InvoiceLine invoiceLine, DefaultValueDictionary<string, string> localizations, ExecutionRegistration registration = null)
        {
            InvoiceLine = invoiceLine;

            // Without a registration, or with the flag off, the line keeps its stored amount and
            // unit.
            if (invoiceLine.UseAmountBasedOnWorkedHours && registration != null)
            {
                var workedHours = CalculateAmountBasedOnWorkedHoursOfMainResource(registration);

                // Rounded to two decimals with Math.Round's default to-even rule before
                // conversion, e.g. 7.3333 hours becomes 7.33.
                Amount = Convert.ToDecimal(Math.Round(workedHours, 2));
                Unit = localizations["Summary_Hours"];
            }
        }

        /// <summary>
        /// Returns 0 unless both start and stop exist. Main resources with a start time are summed
        /// as end minus start minus pause, using one captured now for a missing end and zero for a
        /// missing pause; e.g. 08:00 to 16:30 with a 0:30 pause gives 8 hours, and two such
        /// resources give 16. With no such resource, the whole execution span minus the
        /// registration's pause is used instead.
        /// </summary>
        private double CalculateAmountBasedOnWorkedHoursOfMainResource(ExecutionRegistration registration)
        {
            // Captured once so every open-ended interval ends at the same instant.
            var currentTime = DateTime.Now;

            if (registration.StartExecution == null || registration.StopExecution == null) return 0;

            var mainResources = registration
                .StopExecution
                .Resources
                .Where(r => r.ForMainResource && r.WorkStartTime.HasValue)
                .ToList();

            if (mainResources.Any())
            {
                return mainResources.Sum(r => (r.WorkEndTime.GetValueOrDefault(currentTime) - r.WorkStartTime.Value - r.WorkPauseTotalTime.GetValueOrDefault(TimeSpan.Zero)).TotalHours);
            }

            return (registration.StopExecution.WorkEndTime.GetValueOrDefault(currentTime)
                    - registration.StartExecution.WorkStartTime.Value
                    - registration.WorkPauseTotalTime).TotalHours;
        }

        public InvoiceLine InvoiceLine { get; }

        public bool IsNew
        {
            get => InvoiceLine.IsNew;
            set
            {
                if (IsNew == value) return;
                InvoiceLine.IsNew = value;
                // CanEdit mirrors IsNew, so both are notified.
                OnPropertyChanged(nameof(CanEdit));
                OnPropertyChanged(nameof(IsNew));
            }
        }

        public string PlanningGuid
        {
            get => InvoiceLine.PlanningGuid;
            set
            {
                if (string.Equals(PlanningGuid, value, StringComparison.Ordinal)) return;
                InvoiceLine.PlanningGuid = value;
                OnPropertyChanged(nameof(PlanningGuid));
            }
        }


        public string ProductGuid
        {
            get => InvoiceLine.ProductGuid;
            set
            {
                if (string.Equals(ProductGuid, value, StringComparison.Ordinal)) return;
                InvoiceLine.ProductGuid = value;
                OnPropertyChanged(nameof(ProductGuid));
            }
        }

        public string Description
        {
            get => InvoiceLine.Description;
            set
            {
                if (string.Equals(Description, value, StringComparison.Ordinal)) return;
                InvoiceLine.Description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public decimal Amount
        {
            get => InvoiceLine.Amount;
            set
            {
                if (decimal.Equals(Amount, value)) return;
                InvoiceLine.Amount = value;
                OnPropertyChanged(nameof(Amount));
            }
        }

        public string Unit
        {
            get => InvoiceLine.Unit;
            set
            {
                if (string.Equals(Unit, value, StringComparison.Ordinal)) return;
                InvoiceLine.Unit = value;
                // Summary is built from Unit, price and VAT, so each of those setters also
                // notifies it.
                OnPropertyChanged(nameof(Summary));
                OnPropertyChanged(nameof(Unit));
            }
        }

        public decimal PriceExclVAT
        {
            get => InvoiceLine.PriceExclVAT;
            set
            {
                if (decimal.Equals(PriceExclVAT, value)) return;
                InvoiceLine.PriceExclVAT = value;
                OnPropertyChanged(nameof(Summary));
                OnPropertyChanged(nameof(PriceExclVAT));
            }
        }

        public decimal VATPercentage
        {
            get => InvoiceLine.VATPercentage;
            set
            {
                if (decimal.Equals(VATPercentage, value)) return;
                InvoiceLine.VATPercentage = value;
                OnPropertyChanged(nameof(Summary));
                OnPropertyChanged(nameof(VATPercentage));
            }
        }

        public string VATPercentageGuid
        {
            get => InvoiceLine.VATPercentageGuid;
            set
            {
                if (string.Equals(VATPercentageGuid, value, StringComparison.Ordinal)) return;
                InvoiceLine.VATPercentageGuid = value;
                OnPropertyChanged(nameof(VATPercentageGuid));
            }
        }

        public string VATPercentageDescription
        {
            get => InvoiceLine.VATPercentageDescription;
            set
            {
                if (string.Equals(VATPercentageDescription, value, StringComparison.Ordinal)) return;
                InvoiceLine.VATPercentageDescription = value;
                OnPropertyChanged(nameof(VATPercentageDescription));
            }
        }

        public int ProductType
        {
            get => InvoiceLine.ProductType;
            set
            {
                if (ProductType == value) return;
                InvoiceLine.ProductType = value;
                OnPropertyChanged(nameof(ProductType));
            }
        }

        /// <summary>
        /// Example: Unit "Hours", price 45 and VAT 21 give "Hours - €45 (+21%)"; the decimals are
        /// formatted with the current culture.
        /// </summary>
        public string Summary => $"{Unit} - €{PriceExclVAT} (+{VATPercentage}%)";

        public bool CanEdit => IsNew;

        public bool UseAmountBasedOnWorkedHours
        {
            get => InvoiceLine.UseAmountBasedOnWorkedHours;
            set
            {
                if (UseAmountBasedOnWorkedHours == value) return;
                InvoiceLine.UseAmountBasedOnWorkedHours = value;
                OnPropertyChanged(nameof(UseAmountBasedOnWorkedHours));
            }
        }
    }
}
