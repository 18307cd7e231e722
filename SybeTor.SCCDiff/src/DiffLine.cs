/*
 * Records a position-weighted sum of a line's characters, ignoring spaces, plus its diff state and
 * display height.
 */
using System;

namespace SybeTor.SCCDiff
{
	public enum DiffState
	{
		NoChange = 0,
		Added = 1,
		Deleted = 2,
		Changed = 3
	}

	public class DiffLine
	{
		public DiffLine(string Value)
		{
			hashCode = 0;
			height = 1;
			// Each remaining character code is weighted by its 1-based position, so "ab" gives
			// 97*1 + 98*2 = 293.
			char[] mask = Value.Replace(" ","").ToCharArray();
			for (int i = 0, i_Up = mask.Length; i < i_Up; i++)
				hashCode += Convert.ToInt32(mask[i]) * (i + 1);
		}
		
		public DiffState State { get { return state; } set { state = value; }}
		public int HashCode { get { return hashCode; } }
		public int Height { get { return height; } set { height = value; }}

		private DiffState	state;
		private int			hashCode;
		private int			height;
	}
}
