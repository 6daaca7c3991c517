using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Client.Legacy
{
	/// <summary>
	/// Calculates SHA1 and MD5 Hashes for files. 
	/// </summary>
	public class FileHasher
	{
		/// <summary>
		/// Only static members are used; the private constructor prevents instances.
		/// </summary>
		private FileHasher()
		{
			
		}

		// Convert a string to a UTF-16 byte array.
		private static Byte[] ConvertStringToByteArray(string data)
		{
			// UnicodeEncoding here is little-endian, and GetBytes writes no byte order mark: two
			// bytes per character.
			UnicodeEncoding encoding = new UnicodeEncoding();
			return encoding.GetBytes(data);
		}

		// Open stream for file to be hashed.
		private static FileStream GetFileStream(string pathName)
		{
			// Open the file sharing read access.
			return new FileStream(pathName,
				FileMode.Open,
				FileAccess.Read,
				FileShare.ReadWrite);
		}

		// Calculate the SHA1 hash of the sepecified file.
		public static string GetSHA1Hash(string pathName)
		{
			string hash = "";

			FileStream fStream = null;
			// Utilise the built in 
			System.Security.Cryptography.SHA1CryptoServiceProvider sha1Hasher = new System.Security.Cryptography.SHA1CryptoServiceProvider();

			try
			{
				fStream=GetFileStream(pathName);
				byte[] hashValue = sha1Hasher.ComputeHash(fStream);

				// Return a string representation of the SHA1 hash value.
				hash = BitConverter.ToString(hashValue).Replace("-", "");
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				// Every failure, including access or sharing errors, is rethrown as a plain
				// Exception with this message. The original message goes only to the console.
				throw new Exception(String.Format("File {0} not found!", pathName));
			}
			finally
			{
				if(fStream != null)
				{
					fStream.Close();
				}
			}
			// Forty uppercase hex digits with no separators.
			return hash;

		}

		// Calculate the MD5 hash of the file specified.
		public static string GetMD5Hash(string pathName)
		{
			string hash = "";

			FileStream fStream = null;
			MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();

			try
			{
				fStream=GetFileStream(pathName);
				byte[] hashValue = md5Hasher.ComputeHash(fStream);

				// Return a string representation of the MD5 hash value
				// Uses the BitConverter (creating a hexadecimal string) and then
				// removes the minus/dashes (-) that seperate it.
				hash = BitConverter.ToString(hashValue).Replace("-", "");
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				// Same wrapping of every failure as in GetSHA1Hash.
				throw new Exception(String.Format("File {0} not found!", pathName));
			}
			finally
			{
				if(fStream != null)
				{
					fStream.Close();
				}
			}
			// Thirty-two uppercase hex digits, so callers comparing with another source must
			// normalise case.
			return hash;

		}
	}
}
