/*
 * Rule that checks the value as a string with EmailAddressAttribute; a non-string value becomes
 * null, which that attribute treats as valid.
 */
using System.ComponentModel.DataAnnotations;

namespace StaffApp.Core.Helpers.Validations
{
	public class IsValidEmailRule<T> : IValidationRule<T>
	{
		public string ValidationMessage { get; set; }

		public bool Check(T value)
		{
			var val = value as string;
			return new EmailAddressAttribute().IsValid(val);
		}
	}
}
