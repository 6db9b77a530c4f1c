/*
 * Rules of a daily challenge, from the server's type string: "normal" (a lost level takes back one
 * won level), "row" (the levels must be won in a row: a lost level starts the row again), "loss"
 * (the first lost level fails the challenge); any other string is Unknown.
 */
public enum DailyChallengeType
{
    Unknown,
    Normal,
    Row,
    ToFirstLoss
}
