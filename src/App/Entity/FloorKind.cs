namespace App.Entity
{
    /// <summary>
    /// How a floor is got (Floor.kind): a default floor is there from the start; the others are
    /// bought with coins or gems, numbered as AppMain.RewardCategory numbers them.
    /// </summary>
    public enum FloorKind
    {
        Default = 0,
        Coin = 1,
        Dia = 2,
    }
}
