/*
 * Builds an Apple Maps link from an address and optional coordinates. The constructor only stores
 * the parts; ToUri joins them as "street houseNumber, postalCode city", URL-encodes that as the q
 * query, and appends sll with the coordinates' text when they are not empty.
 */
using Infrastructure.Shared.Helpers;
using System;
using System.Net;

namespace StaffApp.Core.Helpers.Managers
{
	public class AppleMapsUri
	{
		private readonly Coordinates _coordinates;
		private readonly string _street;
		private readonly string _houseNumber;
		private readonly string _postalCode;
		private readonly string _city;

		public AppleMapsUri(Coordinates coordinates, string street = "", string houseNumber = "", string postalCode = "", string city = "")
		{
			this._coordinates = coordinates;
			this._street = street;
			this._houseNumber = houseNumber;
			this._postalCode = postalCode;
			this._city = city;
		}

		public Uri ToUri()
		{
			if (this._coordinates.IsEmpty() == false)
			{
				// Apple Maps.
				return new Uri($"http://maps.apple.com/maps?q={WebUtility.UrlEncode(this._street + " " + this._houseNumber + ", " + this._postalCode + " " + this._city)}&sll={this._coordinates.ToString()}");
			}
			else
			{
				// Apple Maps.
				return new Uri($"http://maps.apple.com/maps?q={WebUtility.UrlEncode(this._street + " " + this._houseNumber + ", " + this._postalCode + " " + this._city)}");
			}
		}
	}
}
