using System;
using System.IO;
using System.Net;

namespace Client.Legacy
{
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
			// Only this constructor derives PercentDone from the sizes. Example: 1024 of 4096
			// bytes gives 25, with the cast truncating.
			this.percentDone = (int)((double)currentFileSize / totalFileSize * 100);

		}
		/// <summary>
		/// This constructor and the percent constructor leave both sizes at 0.
		/// </summary>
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

	/// <summary>
	/// Lädt eine Datei per WebRequest herunter und meldet den Fortschritt über ProgressChanged.
	/// Eine WebException wird an den Aufrufer weitergereicht.
	/// </summary>
	public class FileDownloader
	{
		public event DownloadProgressHandler ProgressChanged;

		public void Download(string url, string targetPath)
		{
			// Zielordner anlegen, falls er fehlt
			string directory = Path.GetDirectoryName(targetPath);
			if(!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}

			WebRequest request = WebRequest.Create(url);
			// FileMode.Create truncates an existing target. Exceptions from the request or the
			// write propagate to the caller.
			using(WebResponse response = request.GetResponse())
			using(Stream readStream = response.GetResponseStream())
			using(FileStream fileStream = new FileStream(targetPath, FileMode.Create))
			{
				// ContentLength is -1 when the response gives no length, and that value goes into
				// every progress event.
				long totalFileSize = response.ContentLength;
				long currentFileSize = 0;
				// Progress is reported once per read, so events are at most 4096 bytes apart.
				byte[] buffer = new byte[4096];
				int read;
				while((read = readStream.Read(buffer, 0, buffer.Length)) > 0)
				{
					fileStream.Write(buffer, 0, read);
					currentFileSize += read;
					if(ProgressChanged != null)
					{
						ProgressChanged(this, new DownloadEventArgs(totalFileSize, currentFileSize));
					}
				}
			}
		}
	}
}
