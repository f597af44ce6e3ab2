namespace Ad
{
    /// <summary>A banner ad of any network, shown and hidden by the screens that hold it.</summary>
    public interface IBanner
    {
        void Show();
        void Hide();
    }
}
