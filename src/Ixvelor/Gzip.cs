/*
 * Inflates a whole gzip byte array in memory and returns the uncompressed bytes.
 */
using System.IO;
using ICSharpCode.SharpZipLib.GZip;

namespace Ixvelor
{
	public static class Gzip
	{
		public static byte[] decodeGzip(byte[] data)
		{
			using (var input = new GZipInputStream(new MemoryStream(data)))
			using (var output = new MemoryStream())
			{
				input.CopyTo(output);
				return output.ToArray();
			}
		}
	}
}
