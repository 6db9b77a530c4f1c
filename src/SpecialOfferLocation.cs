/*
 * Places where a special offer may be announced; Default is the garden, whose notifications panel
 * shows the offer available there.
 */
public enum SpecialOfferLocation
{
    Default
}
