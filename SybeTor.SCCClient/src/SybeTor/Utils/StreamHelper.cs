/*
 * Stream utilities: a chunked copy and a chunk-by-chunk comparison.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SybeTor.Utils
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class StreamHelper
	{
		#region Internal

		internal const int BUFFER_SIZE = 8192;
		#endregion

		#region Public

		public static void DoCopy(Stream Src, Stream Dest)
		{
			int bytes;
			Byte[] buffer = new Byte[BUFFER_SIZE];
			// Copies 8192-byte chunks until Read returns 0 and flushes the destination after each
			// write; neither stream is closed here.
			while ((bytes = Src.Read(buffer, 0, BUFFER_SIZE)) > 0)
			{
				Dest.Write(buffer, 0, bytes);
				Dest.Flush();
			}
		}

		/// <summary>
		/// Reads both streams in 4096-byte chunks. Returns false only when both end together with
		/// every byte equal.
		/// </summary>
		public static bool IsDifferent(Stream stream1, Stream stream2)
		{
			int bytes1, bytes2;
			const int BUFFER_SIZE = 4096;
			byte[] buffer1 = new byte[BUFFER_SIZE];
			byte[] buffer2 = new byte[BUFFER_SIZE];

			while (true)
			{
				bytes1 = stream1.Read(buffer1, 0, BUFFER_SIZE);
				bytes2 = stream2.Read(buffer2, 0, BUFFER_SIZE);

				// Counts are compared for each Read call, so equal contents count as the same only
				// when both streams return equal sizes on every call.
				if (bytes1 != bytes2) return true;
				if (bytes1 == 0) break;
				for (int i = 0; i < bytes1; i++)
					if (buffer1[i] != buffer2[i]) return true;
			}

			return false;
		}
		#endregion
	}
}
