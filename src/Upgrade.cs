/// <summary>
/// Plain data record for one upgrade: name, tier, category and level, four attribute boosts, cash
/// and premium costs, and import time.
/// </summary>
public class Upgrade {
	public string name;
    public int    tier;
    public string category;
    public int    level;
    
    public float boost_attr1;
    public float boost_attr2;
    public float boost_attr3;
    public float boost_attr4;
    public int cost_cash;
    public int cost_premium;
    public int import_time;		//time to import new horses, less is better
}
