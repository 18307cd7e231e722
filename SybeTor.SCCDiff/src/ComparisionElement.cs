using System;
using System.Collections;

namespace SybeTor.SCCDiff
{
	/// <summary>
	/// Finds the longest common subsequence of line hashes and marks every other line Added,
	/// Deleted or Changed. Line indexes are 1-based.
	/// </summary>
	public class ComparisionElement
	{
		public ComparisionElement()
		{
			baseFile = new DiffFile();
			compFile = new DiffFile();
		}

		public bool Compare(string baseFileName, string compFileName)
		{
			bool bRetVal = true;
    
			try
			{
				// Read files
				int baseLength = baseFile.Read(baseFileName);
				int compLength = compFile.Read(compFileName);

				// Create comparison matrix
				BitMatrix matrix = 
					new BitMatrix(baseLength + 2, compLength + 2);

				int progressStep = 0;
				// Counts fill steps plus at most baseLength + compLength walk steps, so the
				// reported step stays within the total.
				int	progressMax = compLength * baseLength + baseLength + compLength;

				// Two rolling rows of LCS lengths: k1 holds row i + 1, k0 the row being built.
				// Size compLength + 2 lets j + 1 stay in range.
				int [] k0 = new int[compLength+2];
				int [] k1 = new int[compLength+2];

				// Fill comparision matrix
				for (int i = baseLength; i > 0; i--)
				{
					for (int j = compLength; j > 0; j--)
					{
						// Update progress 
						if (Progress != null)
						{
							progressStep ++;
							Progress(progressStep, progressMax);
						}
						if (baseFile[i].HashCode == compFile[j].HashCode)
							k0[j] = 1 + k1[j+1];
						else if (k1[j] > k0[j+1])
						{
							// True means the longer common run continues by skipping the base
							// line, so the walk below advances i1.
							matrix[i,j] = true;
							k0[j] = k1[j];
						}
						else 
						{
							matrix[i,j] = false;
							k0[j] = k0[j+1];
						}
					}
					// Shift the finished row into k1 and clear k0 before the next row up.
					for (int k = 0; k <= compLength; k++)
					{
						k1[k] = k0[k];
						k0[k] = 0;
					} //for (k)
				} //for (i)
		
				// Extract changes from matrix
				SortedList indexes = new SortedList();
				// Walk from the top, pairing equal lines; any mismatch makes the result false even
				// if later marking finds nothing.
				int i1 = 1, j1 = 1;
				while (i1 <= baseLength && j1 <= compLength)
				{
					// Update progress 
					if (Progress != null)
					{
						progressStep ++;
						Progress(progressStep, progressMax);
					}
					if (baseFile[i1].HashCode == compFile[j1].HashCode)
					{
						indexes.Add(i1, j1);
						i1++;
						j1++;
					}
					else
					{
						bRetVal = false;
						if (matrix[i1, j1])
							i1++;
						else
							j1++;
					}
				}

				// Fill information about changes from index
				int i2 = 0, j2 = 0;
				// Without any matched pair the end is compared from the start of both files.
				i1 = j1 = 0;
				// Each matched pair closes a gap since the previous pair; gap sizes decide whether
				// it is a deletion, insertion or change.
				for (int i = 0; i < indexes.Count; i++)
				{
					// i1 : index of the new change in baseFile
					i1 = (int)indexes.GetKey(i);
					// j1 : index of the new change in compFile
					j1 = (int)indexes.GetByIndex(i);
					// i2 : index of the previous change in baseFile
					// j2 : index of the previous change in compFile
					
					// linecount
					int baseLines = i1 - i2;
					int compLines = j1 - j2;

					bool singleBaseLine = baseLines == 1;
					bool singleCompLine = compLines == 1;
					if (!singleBaseLine && singleCompLine)
					{
						// a deletion
						// nothing in compfile
						for (int m = i2 + 1; m < i1; m++)
							baseFile[m].State = DiffState.Deleted;
						// The matched line in the other file is padded so both panes realign.
						// Example: base gap 3, comp gap 1 gives height 3.
						compFile[j1].Height = baseLines;
					}
					else if (singleBaseLine && !singleCompLine)
					{
						// an insertion
						// nothing in basefile
						for (int m = j2 + 1; m < j1; m++)
							compFile[m].State = DiffState.Added;
						baseFile[i1].Height = compLines;
					}
					else if (singleBaseLine && singleCompLine)
					{
						// 1 to 1
						// nothing need to be done
					}
					else
					{
						// a modification
						for (int m = i2 + 1; m < i1; m++)
							baseFile[m].State = DiffState.Changed;
						for (int m = j2 + 1; m < j1; m++)
							compFile[m].State = DiffState.Changed;
						// expand the lines
						if (baseLines > compLines)
							compFile[j1].Height = baseLines - compLines + 1;
						else if (compLines > baseLines)
							baseFile[i1].Height = compLines - baseLines + 1;
					}
						
					// save the index for furthur iterations
					i2 = i1;
					j2 = j1;
				} //for (i)

				// compare the end of the two files
				bool onlyBaseExists = baseLength > i1;
				bool onlyCompExists = compLength > j1;

				// Lines left after the last matched pair make the files differ too.
				if (onlyBaseExists || onlyCompExists)
					bRetVal = false;

				if (onlyBaseExists && !onlyCompExists)
				{
					for (int i = i1 + 1; i <= baseLength; i++)
						baseFile[i].State = DiffState.Deleted;
				}
				else if (!onlyBaseExists && onlyCompExists)
				{
					for (int j = j1 + 1; j <= compLength; j++)
						compFile[j].State = DiffState.Added;
				}
				else if (onlyBaseExists && onlyCompExists)
				{
					// mods on the remaining lines
					for (int i = i1 + 1; i <= baseLength; i++)
						baseFile[i].State = DiffState.Changed;
					for (int j = j1 + 1; j <= compLength; j++)
						compFile[j].State = DiffState.Changed;
				}
			}
			catch 
			{
				// Any failure, including a missing file, is reported as false like a difference
				// would be.
				return false;
			}

			return bRetVal;
		}
		
		public DiffFile BaseFile { get { return baseFile; }}
		public DiffFile ComparedFile { get { return compFile; }}

		private DiffFile baseFile;
		private DiffFile compFile;

		public ProgressDelegate Progress;
	}
}
