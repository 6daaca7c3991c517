using System;
using System.Net;
using System.IO;
using System.Xml.Serialization;
using System.Text;

namespace Client.Legacy
{
	/// <summary>
	/// Posts form-encoded requests to the logging server from settings, read once when the instance
	/// is created. Every request carries usr and pwd. Success means the reply body equals the
	/// expected token exactly.
	/// </summary>
	public class HttpLogging
	{
		/// <summary>
		/// Benutzername wird gesetzt
		/// </summary>
		private string _s_username = string.Empty;
		public string username
		{
			get
			{
				return _s_username;
			}
			set
			{
				_s_username = value;
			}
		}
		/// <summary>
		/// Passwort wird gesetzt.
		/// </summary>
		private string _s_password = string.Empty;
		public string password
		{
			get
			{
				return _s_password;
			}
			set
			{
				_s_password = value;
			}
		}
		/// <summary>
		/// Adresse des Loggings Servers wird gesetzt.
		/// </summary>
		private string _s_interface_address = Properties.Settings.Default.LoggingServer;	
		public HttpLogging(string username,string password)
		{
			_s_password = password;
			_s_username = username;
		}
		/// <summary>
		/// Logs a user in and returns result as true or false. Normally every function logs the user in by the last used username and password.
		/// </summary>
		/// <param name="username"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		public bool login(string username, string password)
		{
			// Stored before the test, so later sends use these credentials even when the test
			// fails.
			this._s_password = password;
			this._s_username = username;
			return _login(username,password);
		}
		/// <summary>
		/// Retests the stored credentials without changing them.
		/// </summary>
		public bool login()
		{
			return _login(this._s_username, this._s_password);
		}
		public bool send_start_log(string client, string product, string serialnumber, string old_firmware, string new_firmware, string hardwareversion, string country, string type, string FancierFirstName, string FancierSecondName, string Street, string ZIP, string City, string Email, string ClubName, string ClubNumber)
		{
			// Every value is URL-encoded, and a null value ends up as an empty field.
			string poststring = "usr="+WebUtility.UrlEncode(_s_username)+"&pwd="+WebUtility.UrlEncode(_s_password)+"&act=start"+
				"&cli="+WebUtility.UrlEncode(client)+
				"&pro="+WebUtility.UrlEncode(product)+
				"&snr="+WebUtility.UrlEncode(serialnumber)+
				"&ofw="+WebUtility.UrlEncode(old_firmware)+
				"&nfw="+WebUtility.UrlEncode(new_firmware)+
				"&hwv="+WebUtility.UrlEncode(hardwareversion)+
				"&cnt="+WebUtility.UrlEncode(country)+
				"&typ="+WebUtility.UrlEncode(type)+
				"&fname="+WebUtility.UrlEncode(FancierFirstName)+
				"&club="+WebUtility.UrlEncode(ClubName)+
				"&sname="+WebUtility.UrlEncode(FancierSecondName)+
				"&street="+WebUtility.UrlEncode(Street)+
				"&zip="+WebUtility.UrlEncode(ZIP)+
				"&city="+WebUtility.UrlEncode(City)+
				"&email="+WebUtility.UrlEncode(Email)+
				"&clubnr="+WebUtility.UrlEncode(ClubNumber);

			try
			{
				// Only the exact body "start=true" counts. Any other text, including surrounding
				// whitespace, gives false, and so does any exception.
				if (_post_data(_s_interface_address,poststring)=="start=true")
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}

		}

		public bool send_finished_log(string client, string product, string serialnumber, string old_firmware, string new_firmware, string hardwareversion, string country, string type, string FancierFirstName, string FancierSecondName, string Street, string ZIP, string City, string Email, string ClubName, string ClubNumber)
		{
			string poststring = "usr="+WebUtility.UrlEncode(_s_username)+"&pwd="+WebUtility.UrlEncode(_s_password)+"&act=finished"+
				"&cli="+WebUtility.UrlEncode(client)+
				"&pro="+WebUtility.UrlEncode(product)+
				"&snr="+WebUtility.UrlEncode(serialnumber)+
				"&ofw="+WebUtility.UrlEncode(old_firmware)+
				"&nfw="+WebUtility.UrlEncode(new_firmware)+
				"&hwv="+WebUtility.UrlEncode(hardwareversion)+
				"&cnt="+WebUtility.UrlEncode(country)+
				"&typ="+WebUtility.UrlEncode(type)+
				"&fname="+WebUtility.UrlEncode(FancierFirstName)+
				"&club="+WebUtility.UrlEncode(ClubName)+
				"&sname="+WebUtility.UrlEncode(FancierSecondName)+
				"&street="+WebUtility.UrlEncode(Street)+
				"&zip="+WebUtility.UrlEncode(ZIP)+
				"&city="+WebUtility.UrlEncode(City)+
				"&email="+WebUtility.UrlEncode(Email)+
				"&clubnr="+WebUtility.UrlEncode(ClubNumber);

			try
			{
				// Same rule, with "finished=true" as the only accepted body.
				if (_post_data(_s_interface_address,poststring)=="finished=true")
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}

		}


		private bool _login(string username, string password)
		{
			try
			{
				string poststring = "usr="+WebUtility.UrlEncode(username)+"&pwd="+WebUtility.UrlEncode(password)+"&act=test";
				// The reply must be exactly "test=true"; exceptions are logged and give false.
				if (_post_data(_s_interface_address,poststring)=="test=true")
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				return false;
			}
		}
		private string _post_data(string url, string data)
		{
			// Sends data as a POST body and returns the whole response body as text.
			WebRequest request = WebRequest.Create(url);
			request.Method = "POST";
			
			
			// prepare data to send
			byte[] byteArray = 
				System.Text.UTF8Encoding.UTF8.GetBytes(data);
			
			// Set the ContentType property of the WebRequest
			request.ContentType= "application/x-www-form-urlencoded";
			// This is the UTF-8 byte count, not the character count, and it must be set before the
			// request stream is opened.
			request.ContentLength = byteArray.Length;
			
			
			// Get the request stream.
			Stream dataStream = request.GetRequestStream();
			
			// Write the data to the request stream.
			dataStream.Write(byteArray,0,byteArray.Length);
			
			// Close the Stream object.
			dataStream.Close();
			
			// Use the system's default proxy credentials if none have been specified
			request.Proxy.Credentials = CredentialCache.DefaultCredentials;
			
			//Get response
			WebResponse response =  request.GetResponse();
			
			// Exceptions from GetResponse, HTTP error statuses included, propagate to the callers,
			// which turn them into false.
			Stream read_stream = response.GetResponseStream();
			
			// Diese Variante wird auch in anderen .NET-Programmen verwendet. Die Ausgabe erfolgt
			// mittels eines StreamReader-Objekts
			StreamReader sr = new StreamReader(read_stream);

			// Den Inhalt in einen String übernehmen
			string html = sr.ReadToEnd(); 

			// Den StreamReader schliessen
			sr.Close();
				
			// Den Stream schliessen
			read_stream.Close();
				
			// Die WebResponse schliessen
			response.Close();
			return(html);
		}
	}
}
