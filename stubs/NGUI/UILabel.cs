// Stand-in for NGUI: UILabel
using System;
using System.Text;
using UnityEngine;

public class UILabel : UIWidget
{
	string mText = "";
	int mFontSize = 16;
	int mSpacingY = 0;
	Color mEffectColor = Color.black;
	UIFont mFont;

	// The name of the font this label was made with, kept so that a font can be set again by name
	public string RecordFontName;

	public string text
	{
		get { return mText; }
		set
		{
			string v = value ?? "";
			if (mText != v)
			{
				mText = v;
				mChanged = true;
			}
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			mFontSize = Mathf.Clamp(value, 0, 256);
			mChanged = true;
		}
	}

	public int spacingY
	{
		get { return mSpacingY; }
		set
		{
			mSpacingY = value;
			mChanged = true;
		}
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set
		{
			mEffectColor = value;
			mChanged = true;
		}
	}

	public UIFont bitmapFont
	{
		get { return mFont; }
		set
		{
			mFont = value;
			mChanged = true;
		}
	}

	// The size the text takes when printed: half the font size for a narrow (ASCII) character,
	// the full font size for a wide one, a line per '\n', colour codes not counted
	public Vector2 printedSize
	{
		get
		{
			string plain = StripSymbols(mText);
			if (plain.Length == 0) return Vector2.zero;
			string[] lines = plain.Split('\n');
			float maxWidth = 0f;
			foreach (string line in lines)
			{
				float w = 0f;
				foreach (char ch in line) w += ch < 0x80 ? mFontSize * 0.5f : mFontSize;
				if (w > maxWidth) maxWidth = w;
			}
			float h = lines.Length * mFontSize + (lines.Length - 1) * mSpacingY;
			return new Vector2(maxWidth, h);
		}
	}

	// Removes NGUI's encoding: [rrggbb], [-], [b], [/b], [i], [/i], [u], [/u], [s], [/s], [sub], [/sub], [sup], [/sup]
	static string StripSymbols(string text)
	{
		StringBuilder sb = new StringBuilder(text.Length);
		int i = 0;
		while (i < text.Length)
		{
			char c = text[i];
			if (c == '[')
			{
				int end = text.IndexOf(']', i + 1);
				if (end > i)
				{
					string code = text.Substring(i + 1, end - i - 1);
					if (IsSymbol(code))
					{
						i = end + 1;
						continue;
					}
				}
			}
			if (c != '\r') sb.Append(c);
			++i;
		}
		return sb.ToString();
	}

	static bool IsSymbol(string code)
	{
		switch (code)
		{
			case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u":
			case "s": case "/s": case "sub": case "/sub": case "sup": case "/sup":
				return true;
		}
		if (code.Length != 6 && code.Length != 8) return false;
		foreach (char ch in code)
		{
			if (!Uri.IsHexDigit(ch)) return false;
		}
		return true;
	}
}
