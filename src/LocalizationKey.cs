public class LocalizationKey
{
	private string _key;

	public LocalizationKey(string key)
	{
		if (!string.IsNullOrEmpty(key))
		{
			_key = key.ToLower();
		}
		else
		{
			_key = string.Empty;
		}
	}
	
	public override string ToString()
	{
		return _key;
	}
	
	public static implicit operator LocalizationKey(string key)
	{
		return new LocalizationKey(key);
	}
	
	public static implicit operator string(LocalizationKey key)
	{
		return key.ToString();
	}
}
