/*
 * Computes mileage from input elements for two odometer readings and two deductions, and writes
 * driven and paid kilometres into two display elements. All elements are assigned from outside and
 * may stay null. ComputeValues recomputes both results from the current inputs each time it is
 * called.
 */
using StaffApp.UIElements;
using Xamarin.Forms;

namespace StaffApp.DataObjects
{
    public class KmBook
    {
        public void ComputeValues()
		{
            double drivenKm = 0.0, payedKm = 0.0;
            // Unless both readings are set, both results stay 0. Paid km is driven km minus the
            // private and job-location parts, and each result is clamped at 0. For example, 1200
            // minus 1000 gives 200 driven, and subtracting 50 and 30 leaves 120 paid.
            if (KmNew != null && KmOld != null)
            {
                drivenKm = KmNew.NumericValue - KmOld.NumericValue;
                payedKm = drivenKm;
            
				if (PrivatePart != null)
					payedKm -= PrivatePart.NumericValue;

				if (JoblocationPart != null)
					payedKm -= JoblocationPart.NumericValue;

				if (drivenKm < 0.0)
					drivenKm = 0.0;

				if (payedKm < 0.0)
					payedKm = 0.0;
            }

            // The values are written on the main thread because they feed UI elements. The format
            // prints whole numbers without grouping.
            Device.BeginInvokeOnMainThread(() =>
            {
	            if (DrivenKm != null)
		            DrivenKm.Value = drivenKm.ToString("##########0");

	            if (PayedKm != null)
		            PayedKm.Value = payedKm.ToString("##########0");
            });
		}

        public TypeAheadInputElement Numberplate { get; set; } = null;
        public DateInputElement DepartureDate { get; set; } = null;
        public NumericInputElement KmOld { get; set; } = null;
        public NumericInputElement KmNew { get; set; } = null;
        public NumericInputElement PrivatePart { get; set; } = null;
        public NumericInputElement JoblocationPart { get; set; } = null;

        public DisplayElement DrivenKm { get; set; } = null;
        public DisplayElement PayedKm { get; set; } = null;
    }
}
