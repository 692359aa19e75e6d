public enum UpgradeType
{
    Boots,
    Pickaxe
}
