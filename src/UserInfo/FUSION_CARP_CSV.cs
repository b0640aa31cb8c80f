namespace Fusion
{
	/// <summary>
	/// A row of the fusion CSV master (named through the profile screens' CsvLoader alias).
	/// </summary>
	public class FUSION_CARP_CSV
	{
	}
}
