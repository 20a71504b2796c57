using System;
using System.IO;
using System.IO.Compression;
using System.Text;

/// <summary>
/// Text compressed with GZip and carried as base64 (the saved island and the island exchange).
/// </summary>
public class Zipper
{
	public static string ZipString(string text)
	{
		MemoryStream output = new MemoryStream();
		using (GZipStream zip = new GZipStream(output, CompressionLevel.Optimal))
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			zip.Write(bytes, 0, bytes.Length);
		}
		return Convert.ToBase64String(output.ToArray());
	}

	/// <summary>
	/// The text back; a damaged or foreign input gives an empty string, which the island reader
	/// turns down.
	/// </summary>
	public static string UnzipString(string zipped)
	{
		try
		{
			using (GZipStream zip = new GZipStream(new MemoryStream(Convert.FromBase64String(zipped.Trim())), CompressionMode.Decompress))
			using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
				return reader.ReadToEnd();
		}
		catch (Exception)
		{
			return string.Empty;
		}
	}
}
