namespace App.Entity
{
    /// <summary>
    /// The currency a floor is bought with (Floor.kind), numbered as AppMain.RewardCategory
    /// numbers coins and gems.
    /// </summary>
    public enum FloorKind
    {
        Coin = 1,
        Dia = 2,
    }
}
