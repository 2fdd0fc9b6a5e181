/// <summary>
/// Stores a character's enum key, a display name, a country, and a string form of the key. The
/// string form is derived from Key once in the constructor, so Key must be assigned first. All
/// setters are private, so the values are fixed after construction.
/// </summary>
public class CharacterInfo
{
	#region Constructors
	////////////////////////////////////////////////////////////////////////////

	public CharacterInfo(SBJB2TECharacters _key, string _name, SBJB2TECountry _country)
	{
		Key = _key;
        KeyName = SBJB2TEUtils.CharacterEnumToString(Key);
		Name = _name;
		Country = _country;
	}
	#endregion
    #region Public Variables & Properties
    ////////////////////////////////////////////////////////////////////////////


    public SBJB2TECharacters Key
    {
        get;
        private set;
    }
    public string KeyName
    {
        get;
        private set;
    }
    public string Name
    {
        get;
        private set;
    }
    public SBJB2TECountry Country
    {
        get;
        private set;
    }
    #endregion
}
