/*
 * Holds a fancier's name, address, email and club details as plain strings. It does not derive
 * from Base and raises no change notifications, so a bound view will not refresh when a value is
 * set.
 */
using System;

namespace Client.Business
{
	public class Credentials
	{
		public string FancierFirstname
		{
			get { return this._fancierFirstname; }
			set { this._fancierFirstname = value; }
		}
		public string FancierLastname
		{
			get { return this._fancierLastname; }
			set { this._fancierLastname = value; }
		}
		public string Street
		{
			get { return this._street; }
			set { this._street = value; }
		}
		public string Zipcode
		{
			get { return this._zipcode; }
			set { this._zipcode = value; }
		}
		public string City
		{
			get { return this._city; }
			set { this._city = value; }
		}
		public string Email
		{
			get { return this._email; }
			set { this._email = value; }
		}
		public string ClubName
		{
			get { return this._clubName; }
			set { this._clubName = value; }
		}
		/// <summary>
		/// Kept as a string, so no numeric format is checked.
		/// </summary>
		public string ClubNumber
		{
			get { return this._clubNumber; }
			set { this._clubNumber = value; }
		}

		/// <summary>
		/// Every field starts as String.Empty, so an unset value reads as an empty string rather
		/// than null; the setters still accept null.
		/// </summary>
		private string _fancierFirstname = String.Empty;
		private string _fancierLastname = String.Empty;
		private string _street = String.Empty;
		private string _zipcode = String.Empty;
		private string _city = String.Empty;
		private string _email = String.Empty;
		private string _clubName = String.Empty;
		private string _clubNumber = String.Empty;
	}
}
