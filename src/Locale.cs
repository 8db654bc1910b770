namespace LostInBardo
{
	/// <summary>
	/// Order matches the localisation file columns "key;English;Russian": locale N reads column
	/// N + 1.
	/// </summary>
	public enum Locale
	{
		Eng,
		Rus,
	}
}
