/// <summary>
/// Holds the AppsFlyer event and parameter names that AppsFlyerAnalytics puts into its rich events,
/// plus float weights tied to kinds of missing goal items. GetStatsMissingColorBlock looks up a
/// color block level's weight in a small table and returns 0 for levels outside it.
/// </summary>
public static class AnalyticsConstants
{
	public const string AF_LEVEL_ACHIEVED = "af_level_achieved";
	public const string AF_LEVEL = "af_level";

	/// <summary>
	/// the value of the purchased content
	/// </summary>
	public const string AF_PURCHASE = "af_purchase";

	/// <summary>
	/// revenue from in-app events or sailes from e-commerce
	/// </summary>
	public const string AF_REVENUE = "af_revenue";

	/// <summary>
	/// the purchase currency, in 3-letter  ISO 4217 format
	/// </summary>
	public const string AF_CURRENCY = "af_currency";

	/// <summary>
	/// Id of the purchased content
	/// </summary>
	public const string AF_CONTENT_ID = "af_content_id";

	/// <summary>
	/// Number of purchased items
	/// </summary>
	public const string AF_QUANTITY = "af_quantity";

	/// <summary>
	/// True when in-app purchase should be validated with the help of the purchase receipt returned by the Google Play.
	/// </summary>
	public const string AF_VALIDATED = "af_validated";

	/// <summary>
	/// in-app event purchase ID that helps to identify in-app purchases that are generating revenue;
	/// mandatory in In-App Purchase Validation-related events
	/// </summary>
	public const string AF_RECEIPT_ID = "af_receipt_id";

	/// <summary>
	/// order ID for e-commerce purchases
	/// </summary>
	public const string AF_ORDER_ID = "af_order_id";

	/// <summary>
	/// maximum coefficient for highlighting that lacking match3 points are matter for success
	/// </summary>
	public const float STATS_NEAR_WIN_MAX_COEF = 3;
	/// <summary>
	/// Weights for each kind of goal item left missing, kept as plain constants next to the
	/// near-win maximum above.
	/// </summary>
	public const float STATS_MISSING_FRUIT_COEF = 0.3f;
	public const float STATS_MISSING_NUT_COEF = 1f;
	public const float STATS_MISSING_PHOTO_COEF = 0.5f;
	public const float STATS_MISSING_GROUND_COINS_COEF = 1f;
	public const float STATS_MISSING_HONEY_COEF = 1f;
	public const float STATS_MISSING_LIZARD_COEF = 1f;
	public const float STATS_MISSING_JAM_COEF = 3f;
	public const float STATS_MISSING_LADYBUG_COEF = 1f;

	/// <summary>
	/// Indexed by level minus one, so it covers levels 1 to 4.
	/// </summary>
	private static float[] _statsMissingColorBlock = new[] { 1f, 2f, 3f, 3f };

	public static float GetStatsMissingColorBlock(int colorBlockLevel)
	{
		// Example: level 2 reads index 1 and gives 2, and level 4 gives 3; level 0, a negative
		// level or level 5 fails the range check and gives 0.
		return colorBlockLevel > 0 && colorBlockLevel <= _statsMissingColorBlock.Length ? _statsMissingColorBlock[colorBlockLevel - 1] : 0;
	}
}
