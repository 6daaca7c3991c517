using System;

namespace Client.Legacy
{
	// Implement our progress event
	public delegate void DownloadProgressHandler(object sender, DownloadEventArgs e);
	public class DownloadEventArgs : EventArgs 
	{
		

		private int percentDone;
		private string downloadState;
		/// <summary>
		/// Reading getter auf die Anzahl von Bytes, die schon runtergeladen sind.
		/// </summary>
		public long CurrentFileSize
		{
			get
			{
				return currentFileSize;
			}
			set
			{
				currentFileSize = value;
			}
		}
		private long totalFileSize;
		/// <summary>
		/// Reading getter, der Auskunft über die Größe der Datei im Bytes gibt.
		/// </summary>
		public long TotalFileSize
		{
			get
			{
				return totalFileSize;
			}
			set
			{
				totalFileSize = value;
			}
		}
		private long currentFileSize;
		public DownloadEventArgs(long totalFileSize, long currentFileSize)
		{
			this.totalFileSize = totalFileSize;
			this.currentFileSize = currentFileSize;
			this.percentDone = (int)(((double)currentFileSize / (double)totalFileSize) * 100);

		}
		public DownloadEventArgs(string state)
		{
			this.downloadState = state;
		}
		public DownloadEventArgs(int percentDone, string state)
		{
			this.percentDone = percentDone;
			this.downloadState = state;
		}
		public int PercentDone
		{
			get
			{
				return percentDone;
			}
		}
		public string DownloadState
		{
			get
			{
				return downloadState;
			}
		}
	}
}
