using System;
using System.Collections;
using System.Xml.Serialization;

namespace Client.Legacy
{
	/// <summary>
	/// legt fest, welche welches Xml element benutzt wird, um benötigte Files zu übermitteln
	/// </summary>
	public class RequiredFiles
	{
		private ArrayList listData;
		[XmlElement("Name")]
		public string s_name;
		[XmlElement("Location")]
		public string s_location;
		[XmlElement("Version")]
		public string s_version;
		[XmlElement("Description")]
		public string s_description;
		[XmlElement("Restart")]
		public string s_restart;
		[XmlElement("Size")]
		public string s_size;
		[XmlElement("Md5")]
		public string s_md5;
		
		/// <summary>
		/// XmlSerializer needs this parameterless constructor. All values stay strings as read; the
		/// client parses Restart with Convert.ToBoolean and Size with Convert.ToInt64.
		/// </summary>
		public RequiredFiles()
		{
			listData = new ArrayList();
		}
		public RequiredFiles(string Name)
		{
			listData = new ArrayList();
			s_name = Name;
		}
	}
}
