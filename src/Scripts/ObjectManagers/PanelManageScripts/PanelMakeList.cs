using System;
using System.Globalization;

// What a panel button of a list (a quest stage or area) shows and where it leads, with the period it is open
[Serializable]
public class PanelMakeList : PanelButtonState
{
	public string mPanelName = string.Empty;
	public string mPanelObjectName = string.Empty;

	DateTime mFrom = DateTime.MinValue;
	DateTime mTo = DateTime.MaxValue;

	public void setDate(string from, string to)
	{
		mFrom = parse(from, DateTime.MinValue);
		mTo = parse(to, DateTime.MaxValue);
	}

	static DateTime parse(string text, DateTime none)
	{
		DateTime date;
		if (string.IsNullOrEmpty(text) || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) == false)
		{
			return none;
		}
		return date;
	}

	// open, and today inside its period
	public bool isPanelOpen()
	{
		DateTime now = DateTime.Now;
		return mIsOpen && now >= mFrom && now <= mTo;
	}
}
