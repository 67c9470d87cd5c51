/*
 * Holds one location contact and derives tel: and mailto: links from its phone, mobile and email
 * fields; each link is null when its field is null or empty.
 */
namespace StaffApp.Core.Store
{
	public class LocationContact
	{
		public string Name { get; set; }

		public string JobTitle { get; set; }

		public string Phone { get; set; }

		public bool HasPhone => !string.IsNullOrEmpty(Phone);

		public string CallPhone => HasPhone ? $"tel:{Phone}" : null;

		public string MobilePhone { get; set; }

		public bool HasMobilePhone => !string.IsNullOrEmpty(MobilePhone);

		public string CallMobilePhone => HasMobilePhone ? $"tel:{MobilePhone}" : null;

		public string Email { get; set; }

		public bool HasEmail => !string.IsNullOrEmpty(Email);

		public string SendMail => HasEmail ? $"mailto:{Email}" : null;

		/// <summary>
		/// One line plus one for each phone number that is set: with both numbers set this gives 3,
		/// and an email adds nothing.
		/// </summary>
		public int LinesNeeded => 1 + (HasPhone ? 1 : 0) + (HasMobilePhone ? 1 : 0);

		public string DisplayName => $"{Name} - {JobTitle}";
	}
}
