/*
 * Holds a file's lines as DiffLine entries for comparison, and later replays the file to a
 * callback with each line's stored height and state. Read loads the lines and remembers the path.
 * PrintLines reopens that path, so Read must have run first.
 */
using System;
using System.Collections;
using System.IO;

namespace SybeTor.SCCDiff 
{
	public delegate bool PrintLineDelegate(int Index, string Line, int Height, DiffState State);

	public class DiffFile
	{
		public DiffFile() 
		{
			Lines = new ArrayList();
		}

		public string FullName { get { return path; } }

		/// <summary>
		/// Indexes are 1-based: index 1 returns the first stored line.
		/// </summary>
		public DiffLine this[int Index]
		{
			get
			{
				return (DiffLine)Lines[Index - 1];
			}
		}
		public int Count { get { return Lines.Count; }}

		internal int Read(string FileName)
		{
			if (!File.Exists(FileName))
				throw new IOException("File \"" + FileName + "\" does not exist");

			Lines.Clear();
			path = FileName;
			using (Stream stream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				string s;
				StreamReader reader = new StreamReader(stream);
				while ((s = reader.ReadLine()) != null)
					Lines.Add(new DiffLine(s));
			}
			
			return Lines.Count;
		}

		public void PrintLines(PrintLineDelegate ForEachLine)
		{
			if (ForEachLine == null)
				return;

			int index = 1;

			using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				string s;
				StreamReader reader = new StreamReader(stream);
				while ((s = reader.ReadLine()) != null)
				{
					// Each line read again is matched to its stored entry by number, and a false
					// return from the callback stops the loop.
					if (!ForEachLine(index, s, this[index].Height, this[index].State))
					{
						break;
					}
					index++;
				}
			}
		}

		private ArrayList	Lines;
		private string		path;
	}
}
