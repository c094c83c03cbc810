// The country of each region (tier); TTCountry maps region 1..10 to these in this order. ToString() is a loc key.
public enum CountryEnum
{
	USA,
	UnitedKingdom,
	Ireland,
	France,
	HongKong,
	Japan,
	Canada,
	Australia,
	Germany,
	UnitedArabEmirates
}
