/*
 * Plain data for one collectible item: Id, LocKey, sprite name, type and class.
 */
using PhotoFinish;

public class Collectible {
    public string Id;
    public string LocKey;
    public string SpriteName;
    public CollectibleType ItemType;
    public CollectibleClass Class;
}
