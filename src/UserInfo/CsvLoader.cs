/// <summary>
/// Loader of a CSV master table into rows of T (named through a using alias by the profile screens).
/// </summary>
public class CsvLoader<T>
{
}
