namespace App.Entity
{
    /// <summary>
    /// The currency of a puzzle's prices, hint and rewards (Puzzle.kind1..3, hintKind,
    /// PuzzleItem.*RewardKind), numbered as AppMain.RewardCategory numbers coins and gems.
    /// </summary>
    public enum PuzzleKind
    {
        Coin = 1,
        Dia = 2,
    }
}
