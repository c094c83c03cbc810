/// <summary>
/// Wraps text returned by iLoc.T. Case changes and + return new instances, and + appends
/// rhs.ToString(), so a null rhs throws.
/// </summary>
public class LocalizedString
{
	private string _localizedString;

	public LocalizedString(string localizedString)
	{
		_localizedString = localizedString;
	}
	
	public override string ToString()
	{
		return _localizedString;
	}

	public LocalizedString ToUpper()
	{
		return new LocalizedString(_localizedString.ToUpper());
	}

	public LocalizedString ToLower()
	{
		return new LocalizedString(_localizedString.ToLower());
	}

	public static implicit operator string(LocalizedString ls)
	{
		return ls.ToString();
	}
	
	public static LocalizedString operator+ (LocalizedString lhs, object rhs)
	{
		return new LocalizedString(lhs.ToString() + rhs.ToString());
	}
}
