/*
 * Validation rule that passes only strings with a non-whitespace character; null and any
 * non-string value fail, because the as-cast yields null.
 */
namespace StaffApp.Core.Helpers.Validations
{
	public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
	{
		public string ValidationMessage { get; set; }

		public bool Check(T value)
		{
			if (value == null)
			{
				return false;
			}

			return !string.IsNullOrWhiteSpace((value as string));
		}
	}
}
