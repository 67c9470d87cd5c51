/*
 * Reads a whole stream or file into memory, copying through a 16 KiB buffer until Read returns 0,
 * so the length need not be known in advance. For example, a 40 KiB file is read as 16, 16 and 8
 * KiB. The string extensions return file contents as bytes or as Base64.
 */
using System.IO;

namespace StaffApp.Core.Helpers
{
	public static class StreamToByteArray
	{
		public static byte[] ReadStream(Stream input)
		{
			byte[] buffer = new byte[16 * 1024];
			using (MemoryStream ms = new MemoryStream())
			{
				int read;
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					ms.Write(buffer, 0, read);
				}
				return ms.ToArray();
			}
		}

		public static byte[] FileToByteArray(this string fileName)
		{
			using (FileStream fs = File.OpenRead(fileName))
			{
				fs.Seek(0, SeekOrigin.Begin);
				return ReadStream(fs);
			}
		}

		public static string FileToBase64String(this string fileName)
		{
			using (FileStream fs = File.OpenRead(fileName))
			{
				fs.Seek(0, SeekOrigin.Begin);
				return System.Convert.ToBase64String(ReadStream(fs));
			}
		}
	}
}
