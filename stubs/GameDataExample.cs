// Stand-in for the billing plug-in (GameDataExample). Nothing can be bought here, so the boost
// purchase answers unpaid; only a test's own call may set it.
public static class GameDataExample
{
	public static bool IsBoostPurchased { get; internal set; }
}
