using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using StaffApp.DataObjects;

namespace StaffApp.ToDo
{
	/// <summary>
	/// Class to manage display of Functions on the landing page
	/// </summary>
	internal class ToDoViewManager
	{
		/// <summary>
		/// Gets the list
		/// </summary>
		public List<StandardListElement> List { get; } = new List<StandardListElement>();

		private List<PageListElement> refunds;

		/// <summary>
		/// Gets or sets the refunds
		/// </summary>
		public List<PageListElement> Refunds
		{
			set
			{
				// The placeholder entry is dropped as soon as any real entry arrives.
				if (isNoFunctionEntryActive)
				{
					List.Clear();
					isNoFunctionEntryActive = false;
				}
				// Old refunds are removed by reference before the new ones are appended, so
				// repeated assignments do not duplicate them.
				if (refunds != null)
				{
					foreach (var refund in refunds)
					{
						List.Remove(refund);
					}
				}
				refunds = value;
				if (refunds != null)
				{
					foreach (var refund in refunds)
					{
						List.Add(refund);
					}
				}
			}
		}

		private StandardListElement timeAttest;

		/// <summary>
		/// Adds a button to attest time or updates an existing one
		/// </summary>
		/// <param name="timeAttest">Time attest element</param>
		public void AddOrUpdateTimeAttestEntry(StandardListElement timeAttest)
		{
			if (isNoFunctionEntryActive)
			{
				List.Clear();
				isNoFunctionEntryActive = false;
			}
			if (this.timeAttest != null)
			{
				List.Remove(this.timeAttest);
			}
			this.timeAttest = timeAttest;
			if (this.timeAttest != null)
			{
				// The time attest entry always goes first.
				List.Insert(0, this.timeAttest);
			}
		}


		private StandardListElement payslip;

		/// <summary>
		/// Adds a button to show the actual payslip or updates an existing one
		/// </summary>
		/// <param name="payslip">Payslip element</param>
		public void AddOrUpdateActualPayslipEntry(StandardListElement payslip)
		{
			if (isNoFunctionEntryActive)
			{
				List.Clear();
				isNoFunctionEntryActive = false;
			}
			if (this.payslip != null)
			{
				List.Remove(this.payslip);
			}
			this.payslip = payslip;
			if (this.payslip != null)
			{
				// Payslip goes after a leading time attest entry, otherwise first.
				if (List.Count > 0 && List[0] is TimeAttest)
				{
					List.Insert(1, this.payslip);
				}
				else
				{
					List.Insert(0, this.payslip);
				}
			}
		}


		private bool isNoFunctionEntryActive = false;

		/// <summary>
		/// Adds the entry to inform that no function is unlocked.
		/// </summary>
		public void AddNoFunctionEntry()
		{
			// The flag marks the placeholder only, so the next add clears nothing but it.
			if (List.Count == 0)
			{
				isNoFunctionEntryActive = true;
				var noFunctionEntry = new StandardListElement
				{
					Title = Language.GetTextById(247, "Es wurden keine Funktionen der Mitarbeiter App für Sie freigeschaltet.")
				};
				List.Add(noFunctionEntry);
			}
		}
	}
}
