/*
 * Bindable value with its own list of validation rules. Callers add rules to Validations, set
 * Value, then call Validate, which fills Errors with the messages of failing rules and updates
 * IsValid. CanShow is the inverse of IsValid and is announced whenever IsValid changes.
 */
using System.Collections.Generic;
using System.Linq;

namespace StaffApp.Core.Helpers.Validations
{
	public class ValidatableObject<T> : ExtendedBindableObject, IValidity
	{
		private readonly List<IValidationRule<T>> _validations;
		private List<string> _errors;
		private T _value;
		private bool _isValid;

		public List<IValidationRule<T>> Validations => this._validations;

		public List<string> Errors
		{
			get => this._errors;
			set
			{
				if (Equals(this._errors, value))
				{
					return;
				}

				this._errors = value;
				this.RaisePropertyChanged();
			}
		}

		public T Value
		{
			get => this._value;
			set
			{
				if (Equals(this._value, value))
				{
					return;
				}

				this._value = value;
				this.RaisePropertyChanged();
			}
		}

		public bool IsValid
		{
			get => this._isValid;
			set
			{
				if (this._isValid == value)
				{
					return;
				}

				this._isValid = value;
				// CanShow has no setter of its own, so its change must be raised here.
				this.RaisePropertyChanged("CanShow");
				this.RaisePropertyChanged();
			}
		}


		public bool CanShow => !this.IsValid;


		public ValidatableObject()
		{
			this._isValid = true;
			this._errors = new List<string>();
			this._validations = new List<IValidationRule<T>>();
		}

		public bool Validate()
		{
			this.Errors.Clear();
			// This query is lazy and runs at ToList, after the old list is cleared; an empty rule
			// list leaves no errors and makes the value valid.
			var errors = this._validations.Where(v => !v.Check(this.Value)).Select(v => v.ValidationMessage);
			// A new list instance always fails the reference-equality check in the setter, so
			// Errors change is raised on every call.
			this.Errors = errors.ToList();
			this.IsValid = !this.Errors.Any();
			return this.IsValid;
		}
	}
}
