/*
 * XML model of a DownloadInfo document: product, file version, download link and required files,
 * held in an ArrayList behind an array property.
 */
using System;
using System.Xml.Serialization;
using System.Collections;

namespace Client.Legacy
{
	/// <summary>
	/// übergibt der xml serialisierung des downloads das xml element mit den zu aktualiisierenden daten
	/// </summary>
	[XmlRoot("DownloadInfo")]
	public class DeploymentInfo
	{
		private ArrayList listData;
		[XmlElement("FileVersion")]
		public string s_fileversion;
		[XmlElement("ProductName")]
		public string s_productname;
		[XmlElement("ReleaseVersion")]
		public string s_releaseversion;

		[XmlElement("DownloadLink")]
		public string s_downloadlink;
		public DeploymentInfo()
		{
			listData = new ArrayList();
		}
		[XmlElement("RequiredFiles")]
		public RequiredFiles[] requiredfiles
		{
			get
			{
				// Each read returns a new copy, so editing the returned array leaves the list
				// unchanged.
				RequiredFiles[] a =new RequiredFiles[listData.Count];
				listData.CopyTo(a);
				return a;
			}
			set
			{
				// Assigning null is ignored and keeps the current entries.
				if(value == null)
				{
					return;
				}
				listData.Clear();
				foreach(RequiredFiles RequiredFile in value)
				{
					listData.Add(RequiredFile);
				}
			}
		}
		public int AddRequiredFile(RequiredFiles reqf)
		{
			return listData.Add(reqf);
		}
	}
}
