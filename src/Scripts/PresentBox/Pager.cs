/*
 * Page arithmetic over a list: the constructor clamps the counts, SetCurrentIndex keeps the page
 * in range, and the position methods derive item indexes from the current page.
 */
using System;

namespace Pager
{
	// Splits a list of items into pages; positions are item indexes, the end one included
	public class Pager
	{
		int mTotal;
		int mPerPage;
		int mCurrent;

		public Pager(int total, int perPage)
		{
			mTotal = Math.Max(0, total);
			mPerPage = Math.Max(1, perPage);
		}

		public int GetMaxPageNum()
		{
			// Ceiling division with at least one page: 25 items at 10 per page give (25 + 9) / 10
			// = 3; 0 items still give 1.
			return Math.Max(1, (mTotal + mPerPage - 1) / mPerPage);
		}

		public void SetCurrentIndex(int index)
		{
			mCurrent = Math.Max(0, Math.Min(index, GetMaxPageNum() - 1));
		}

		public int GetCurrentIndex()
		{
			return mCurrent;
		}

		public int GetCurrentStartPos()
		{
			return mCurrent * mPerPage;
		}

		public int GetCurrentEndPos()
		{
			// For 25 items at 10 per page, page 2 ends at min(25, 30) - 1 = 24; an empty list
			// gives -1 with start 0, so a start-to-end loop runs no times.
			return Math.Min(mTotal, (mCurrent + 1) * mPerPage) - 1;
		}

		public bool ExistNextPage()
		{
			return mCurrent < GetMaxPageNum() - 1;
		}

		public bool ExistPrevPage()
		{
			return mCurrent > 0;
		}
	}
}
