/*
 * Rule that passes only values whose text parses as a date strictly after today, so today's date,
 * null and unparseable text all fail.
 */
using System;

namespace StaffApp.Core.Helpers.Validations
{
	public class IsValidDateRule<T> : IValidationRule<T>
	{
		public string ValidationMessage { get; set; }

		public bool Check(T value)
		{
			if (value == null)
			{
				return false;
			}

			try
			{
				if (DateTime.TryParse(value.ToString(), out var dt))
				{
					if (dt.Date > DateTime.Now.Date)
					{
						return true;
					}
				}

				return false;
			}
			catch
			{
				return false;
			}
		}
	}
}
