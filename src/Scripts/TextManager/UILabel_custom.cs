// A label that remembers the name of its font, so that the text manager can put the font back after loading
public class UILabel_custom : UILabel
{
	public string RecordFontName;
}
