/*
 * Rule that accepts only non-empty strings made of digits and whitespace, so "079 123 45" passes
 * and "+41 79" fails.
 */
using System.Text.RegularExpressions;

namespace StaffApp.Core.Helpers.Validations
{
	public class IsValidPhoneNumberRule<T> : IValidationRule<T>
	{
		public string ValidationMessage { get; set; }

		public bool Check(T value)
		{
			var val = value as string;
			return val != null && Regex.IsMatch(val, @"^[\d\s]+$");
		}
	}
}
