/*
 * Maps challenge type strings to DailyChallengeType regardless of case, and any unmatched string
 * yields Unknown. A null string throws, because ToLower is called on it before the lookup.
 */
using System;
using System.Collections.Generic;

public static class DailyChallengeExtensions
{
    private static Dictionary<string, DailyChallengeType> _dailyChallengeTypes = new Dictionary<string, DailyChallengeType>
    {
        {
            "row",
            DailyChallengeType.Row
        },
        {
            "normal",
            DailyChallengeType.Normal
        },
        {
            "loss",
            DailyChallengeType.ToFirstLoss
        }
    };

    public static DailyChallengeType GetDailyChallengeType(string typeString)
    {
        DailyChallengeType type;

        if (!_dailyChallengeTypes.TryGetValue(typeString.ToLower(), out type))
        {
            type = DailyChallengeType.Unknown;
        }

        return type;
    }


}
