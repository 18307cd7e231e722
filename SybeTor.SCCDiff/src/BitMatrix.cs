/*
 * Stores a rows-by-cols grid of booleans in one BitArray laid out row by row, so cell (row, col)
 * lives at bit row * cols + col. The constructor sizes the grid through Resize. The indexer reads
 * and writes single cells after checking them against the current size.
 */
using System;
using System.Collections;

namespace SybeTor.SCCDiff
{
	public class BitMatrix
	{
		#region Constructors
		/// <summary>
		/// Construct the bit matrix.
		/// </summary>
		/// <param name="rows">Count of rows.</param>
		/// <param name="cols">Count of columns.</param>
		public BitMatrix(int rows, int cols)
		{
			if (rows == 0 || cols == 0)
				throw new ArgumentNullException("Matrix constructor has 0 size");
			Resize(rows, cols);
		}
		#endregion
		
		#region ColsAndRows
		/// <summary>
		/// Reallocates only when a size changes. Cells where the old and new sizes overlap keep
		/// their values, and all other cells start false. For example, resizing 2x3 to 3x2 keeps
		/// the top-left 2x2 block.
		/// </summary>
		public void Resize(int rows, int cols)
		{
			if (rows != rows_ || cols != cols_) 
			{
				if (data_ != null) 
				{
					BitArray tmp = new BitArray(rows * cols, false);
					for (int i = 0, i_Up = Math.Min(rows_, rows); i < i_Up; i++) 
					{
						for (int j = 0, j_Up = Math.Min(cols_, cols); j < j_Up; j++) 
						{
							tmp[i * cols + j] = data_[i * cols_ + j];
						}
					}
					data_ = tmp;
				}
				else 
				{
					data_ = new BitArray(rows * cols, false);
				}
				rows_ = rows;
				cols_ = cols;
			}
		}
		#endregion
		
		/// <summary>
		/// Access to matrix items.
		/// </summary>
		/// <value>Value of item identified by its row and column number.</value>
		public bool this[int row, int col]
		{
			get
			{
				// Only the upper bounds are checked here.
				if (row >= rows_)
					throw new ArgumentOutOfRangeException("row");
				if (col >= cols_)
					throw new ArgumentOutOfRangeException("col");
				return data_[row * cols_ + col];
			}
			set
			{
				if (row >= rows_)
					throw new ArgumentOutOfRangeException("row");
				if (col >= cols_)
					throw new ArgumentOutOfRangeException("col");
				data_[row * cols_ + col] = value;
			}
		}

		#region Fields
		private BitArray data_;
		private int cols_;
		private int rows_;
		#endregion
	}
}
