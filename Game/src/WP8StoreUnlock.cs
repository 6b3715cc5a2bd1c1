/// <summary>
/// Holds a single purchase flag that starts false when constructed.
/// </summary>
public class WP8StoreUnlock
{
    public WP8StoreUnlock() { this.WP8IsPurchased = false; }
    public bool WP8IsPurchased { get; set; }
}
