using System;

namespace Client.Legacy
{
	/// <summary>
	/// übergibt daten vom typ string array, string, oder int an die events, die von außen erreichbar sind.
	/// </summary>
	public class DeploymentClientEventArgs : EventArgs
	{
		private string[] files;
		private int percent_done;
		private string filename;
		/// <summary>
		/// Each constructor fills one value and leaves the other two null or 0. StartUpdate carries
		/// Files, StartDownloadFile carries FileName, and DownloadStateChanged carries PercentDone.
		/// </summary>
		public DeploymentClientEventArgs(string[] files)
		{
			this.files = files;
		}
		public DeploymentClientEventArgs(int percent_done)
		{
			this.percent_done = percent_done;
		}
		public DeploymentClientEventArgs(string filename)
		{
			this.filename = filename;
		}
		public string [] Files
		{
			get
			{
				return files;
			}
			set
			{
				files = value;
			}
		}
		public string FileName
		{
			get
			{
				return filename;
			}
			set
			{
				filename = value;
			}
		}
		public int PercentDone
		{
			get
			{
				return percent_done;
			}
			set
			{
				percent_done = value;
			}
		}
	}
}
