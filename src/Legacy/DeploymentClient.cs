using System;
using System.IO;
using System.Xml.Serialization;
using System.Net;
namespace Client.Legacy
{
	/// <summary>
	/// Compares local files by MD5 with the list in deployment.xml on the release server and
	/// downloads outdated ones. A location starting with "\..\" resolves against the application
	/// root, any other against the file root. Paths are joined by plain concatenation, so the
	/// location carries its own backslashes.
	/// </summary>
	class DeploymentClient
	{
		//dieser enum wird beim aufruf einer funktion, die eine rückgabe vom typ returnvalues hat entgegen genommen.
		//c# enums im gegensatz zu java enums können nur einfache datentyen haben
		public enum returnvalues { UPDATE_AVAILABLE, NO_UPDATE_AVAILABLE, CONNECTION_ERROR, FILE_NOT_FOUND, GENERAL_ERROR }

		private string _s_Productname;
		private string _s_ReleaseServer;
		private string _s_FileRootDirectory;
		private string _s_ApplicationRootDirectory;
		private string _s_downloadlink;
		private bool _b_restart_application;
		DeploymentInfo _di_RequiredFiles;
		/// <summary>
		/// Only Check_Updates sets this, and only ever to true. Once a changed file asks for a
		/// restart, it stays set for the lifetime of the instance.
		/// </summary>
		public bool restart_application
		{
			get
			{
				return _b_restart_application;
			}
		}
		//Mit diesem Event wird signalisiert, ob ein Update gestartet wird.
		public event DeploymentProgressHandler StartUpdate;
		//Dieses Event wird gesendet, wenn der Download der nächsten Datei gestartet wird.
		public event DeploymentProgressHandler StartDownloadFile;
		//Hiermit wird über den Fortschritt des Downloads signalisiert. Von 0 bis 100%
		public event DeploymentProgressHandler DownloadStateChanged;
		//Dieses Event wird ausgelöst, wenn das Update fertig ist.
		public event EventHandler UpdateComplete;



		public DeploymentClient(string s_ProductName, string s_ReleaseServer, string s_ApplicationRootDirectory, string s_FileRootDirectory)
		{
			_s_Productname = s_ProductName;
			_s_ReleaseServer = s_ReleaseServer;
			_s_ApplicationRootDirectory = s_ApplicationRootDirectory;
			_s_FileRootDirectory = s_FileRootDirectory;
		}


		//lädt die Datei, in der die aktuellen Release-Files aufgeführt sind vom Release Server.
		private DeploymentInfo Get_DeploymentInfo()
		{
			FileDownloader fd = new FileDownloader();
			//loesche vielleicht alte Files
			try
			{
				// A copy left behind by an earlier failed parse is removed first, so every call
				// starts without a stale file.
				if(File.Exists(this._s_FileRootDirectory + "\\tmp\\deployment.xml"))
				{
					File.Delete(this._s_FileRootDirectory + "\\tmp\\deployment.xml");
				}
				fd.Download(_s_ReleaseServer + "/" + _s_Productname + "/deployment.xml",_s_FileRootDirectory + "\\tmp\\deployment.xml");
			}
			catch(Exception e)
			{
				Console.WriteLine("Could not download file -> " + e.Message);
				throw e;
			}

			XmlSerializer xs = new XmlSerializer(typeof(DeploymentInfo));
			DeploymentInfo di;
			using(TextReader tr = new StreamReader(_s_FileRootDirectory + "\\tmp\\deployment.xml"))
			{
				di = (DeploymentInfo) xs.Deserialize(tr);
			}
			_di_RequiredFiles = di;
			// Reached only after a successful parse; if deserialization throws, the file stays
			// until the next call deletes it.
			File.Delete(this._s_FileRootDirectory + "\\tmp\\deployment.xml");
			return di;
		}

		// Überprüft die MD5 Signatur, um festzustellen, ob die Files auf dem Computer des Nutzers aktuell sind oder nicht.
		private bool CheckFileVersion(string s_FileName,string s_Md5)
		{
			try
			{
				// Calculates the MD5 Hash giving an unique id for this file to which we can compare remotely.
				string s_Client_Hash = FileHasher.GetMD5Hash(s_FileName).ToUpper();
				Console.WriteLine("Md5 of "  + s_FileName + " is: " + s_Client_Hash);
				if(s_Client_Hash == s_Md5.ToUpper())
				{
					Console.WriteLine("File is up to date!");
					return true;
				}
				else
				{
					Console.WriteLine("File is not up to date!");
					return false;
				}
			}
			catch(Exception e)
			{
				Console.WriteLine("Could not calculade md5 -> " + e.Message);
				return false;
			}
		}



		//Sucht nach verfügbaren Updates.
		public returnvalues Check_Updates()
		{
			// Failures fetching or parsing the manifest become return values. A DNS failure gives
			// CONNECTION_ERROR and every other error gives FILE_NOT_FOUND. A manifest for another
			// product reports NO_UPDATE_AVAILABLE.
			bool b_update_available = false;
			DeploymentInfo di = null;
			try
			{
				di = Get_DeploymentInfo();
			}
			catch (WebException e)
			{
				if (e.Status == WebExceptionStatus.NameResolutionFailure)
					return returnvalues.CONNECTION_ERROR;
				else
					return returnvalues.FILE_NOT_FOUND;
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				return returnvalues.FILE_NOT_FOUND;
			}
			_s_downloadlink = di.s_downloadlink;
			if(di.s_productname == _s_Productname)
			{
				// Testen der files auf inhalt.
				for(int i=0;i<di.requiredfiles.Length;i++)
				{
					RequiredFiles rf = di.requiredfiles[i];
					// Entries failing IsValidTarget are skipped here and in both passes of Update,
					// so they never count as outdated.
					if(!IsValidTarget(rf))
					{
						Console.WriteLine("Invalid file entry " + rf.s_location + rf.s_name);
						continue;
					}
					string path;
					if(rf.s_location.StartsWith("\\..\\"))
					{
						path = _s_ApplicationRootDirectory;
					}
					else
					{
						path = _s_FileRootDirectory;
					}
					// A missing or unreadable file fails to hash and therefore counts as outdated.
					if(!CheckFileVersion(path + rf.s_location + rf.s_name,rf.s_md5))
					{
						b_update_available = true;
						// Convert.ToBoolean accepts "true" or "false" in any case, and a missing
						// Restart element is null and reads as false.
						if(Convert.ToBoolean(rf.s_restart))
						{
							_b_restart_application = true;
						}
					}
				}
				if(b_update_available)
				{
					return returnvalues.UPDATE_AVAILABLE;
				}
				else
				{
					return returnvalues.NO_UPDATE_AVAILABLE;
				}
			}
			return returnvalues.NO_UPDATE_AVAILABLE;
		}

		public string GetDownloadLink()
		{
			return _s_downloadlink;
		}




		//Start asynchronous download
		public void UpdateAsync(bool b_self_update)
		{
			// Callers of this method get all events on a thread-pool thread, not on their own.
			System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(WaitCallbackMethod),b_self_update);
		}
		// wandelt die übergebenen daten vom typ object in bool und übergibt diese an die update funktion
		private void WaitCallbackMethod(object data)
		{
			bool b_self_update = Convert.ToBoolean(data);
			try
			{
				Update(b_self_update);
			}
			catch(Exception e)
			{
				// Ein Fehler darf den Thread-Pool-Thread nicht beenden; das Update ist trotzdem zu Ende.
				Console.WriteLine("Could not update -> " + e.Message);
				if(UpdateComplete != null)
				{
					UpdateComplete(this,new EventArgs());
				}
			}
		}
	




		//Downloadet die Updatedateien z.B. vom Server.
		public void Update(bool b_self_update)
		{
			// Exceptions from fetching the manifest leave this method without raising
			// UpdateComplete. When called through UpdateAsync, WaitCallbackMethod raises it
			// instead.
			DeploymentInfo di = Get_DeploymentInfo();
			// Only manifest format "0.1" is processed. Any other value is logged and the update
			// completes without downloading.
			if(di.s_fileversion == "0.1")
			{
				if(di.s_productname == _s_Productname)
				{
					//String Array in dem alle files, die aktualisiert werden sollen, gepseichert werden.
					//erweitert diesen bei jeder Datei, die aktualisiert werden soll.
					string[] files = new string[0];
					long totalSize = 0;
					//testet alle Dateien auf Inhalt.
					for(int i=0;i<di.requiredfiles.Length;i++)
					{
						// The first pass only collects names and creates target directories.
						// Nothing is downloaded until StartUpdate has been raised with the full
						// list.
						RequiredFiles rf = di.requiredfiles[i];
						if(!IsValidTarget(rf))
						{
							Console.WriteLine("Invalid file entry " + rf.s_location + rf.s_name);
							continue;
						}
						string path;
						if(rf.s_location.StartsWith("\\..\\"))
						{
							path = _s_ApplicationRootDirectory;
						}
						else
						{
							path = _s_FileRootDirectory;
						}
						if(!CheckFileVersion(path + rf.s_location + rf.s_name,rf.s_md5))
						{
							// The array grows by one per outdated file, so StartUpdate gets
							// exactly the outdated names.
							Array.Resize(ref files,files.Length+1);
							files[files.Length-1] = rf.s_name;
							// Convert.ToInt64 turns a missing Size into 0.
							totalSize += Convert.ToInt64(rf.s_size);
							//creating new directory, if needed
							if(!Directory.Exists(path + rf.s_location))
							{
								Directory.CreateDirectory(path+rf.s_location);
							}
						}
					}
					if(StartUpdate != null)
					{
						StartUpdate(this, new DeploymentClientEventArgs(files));
					}
					// The second pass hashes every file again, so a file that became current after
					// the first pass is not downloaded.
					for(int i=0;i<di.requiredfiles.Length;i++)
					{
						RequiredFiles rf = di.requiredfiles[i];
						if(!IsValidTarget(rf))
						{
							continue;
						}
						string path;
						if(rf.s_location.StartsWith("\\..\\"))
						{
							path = _s_ApplicationRootDirectory;
						}
						else
						{
							path = _s_FileRootDirectory;
						}
						if(!CheckFileVersion(path + rf.s_location + rf.s_name,rf.s_md5))
						{
							FileDownloader fd = new FileDownloader();
							fd.ProgressChanged  += new DownloadProgressHandler(fd_ProgressChanged);
							try
							{
								if(StartDownloadFile != null)
								{
									StartDownloadFile(this, new DeploymentClientEventArgs(rf.s_name));
								}
								// The download lands in <path>\tmp first. If it throws, the catch
								// below skips the replace and the installed file stays untouched.
								if(File.Exists(path+"\\tmp\\"+rf.s_name))
								{
									File.Delete(path+"\\tmp\\"+rf.s_name);
								}
								fd.Download(_s_ReleaseServer + "/" + _s_Productname + "/" + rf.s_version + "/" + rf.s_name,path+"\\tmp\\"+rf.s_name);
								if(!b_self_update)
								{
									// File.Move fails when the target exists, so the old file is
									// deleted first; deleting a missing file does nothing.
									File.Delete(path+rf.s_location+rf.s_name);
									File.Move(path+"\\tmp\\"+rf.s_name,path+rf.s_location+rf.s_name);
								}
								else
								{
									// Self-update keeps the current file as <name>_ instead of
									// deleting it. An older <name>_ is removed first so the rename
									// can succeed.
									File.Delete(path+rf.s_location+rf.s_name+"_");
									if(File.Exists(path+rf.s_location+rf.s_name))
									{
										File.Move(path+rf.s_location+rf.s_name,path+rf.s_location+rf.s_name+"_");
									}
									File.Move(path+"\\tmp\\"+rf.s_name,path+rf.s_location+rf.s_name);
								}
							}
							catch(Exception e)
							{
								// Errors are handled per file: the loop continues with the next
								// entry and UpdateComplete still fires.
								Console.WriteLine("Could not download file " + rf.s_name + " ->" + e.Message);
							}
						}
						else
						{
							Console.WriteLine("File " + rf.s_name + " is up to date!");
						}
					}
				}
				else
				{
					//mögliche fehler mit anderen releases  
					Console.WriteLine("This file was not made for " + di.s_productname );
				}
			}
			else
			{
				Console.WriteLine("Could not handle file version " + di.s_fileversion );
			}
			// Raised on every path that gets here, including the product and format mismatches
			// above.
			if(UpdateComplete != null)
			{
				UpdateComplete(this,new EventArgs());
			}
		}
		// Der Dateiname darf keinen Pfad enthalten, die Location außer dem führenden "\..\" keine ".."-Segmente.
		private static bool IsValidTarget(RequiredFiles rf)
		{
			if(string.IsNullOrEmpty(rf.s_name) || rf.s_name == ".." || rf.s_name.IndexOfAny(new char[] { '\\', '/', ':' }) >= 0)
			{
				return false;
			}
			// Example: location "\..\bin\" is checked as "\bin\" and passes, while "\..\..\bin\"
			// keeps a ".." segment after the prefix and fails.
			string location = rf.s_location ?? string.Empty;
			if(location.StartsWith("\\..\\"))
			{
				location = location.Substring(3);
			}
			if(location.IndexOf(':') >= 0)
			{
				return false;
			}
			foreach(string part in location.Split('\\', '/'))
			{
				// Trim makes a segment such as " .. " count as "..", too.
				if(part.Trim() == "..")
				{
					return false;
				}
			}
			return true;
		}
		private void fd_ProgressChanged(object sender, DownloadEventArgs e)
		{
			if(DownloadStateChanged != null)
			{
				//Schicke das Argument weiter, wenn Änderung mitgeteilt wird.
				double d = Convert.ToDouble(e.CurrentFileSize) / Convert.ToDouble(e.TotalFileSize) * 100;
				// Example: 2048 of 8192 bytes gives 25, and the cast truncates any fraction to a
				// whole percent.
				DownloadStateChanged(this, new DeploymentClientEventArgs((int)d));
			}
		}
	}



}
