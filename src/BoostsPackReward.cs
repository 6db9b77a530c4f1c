/*
 * Grants a set of booster rewards together by calling ReceiveReward on each in list order; the
 * pack's own amount stays 0.
 */
using System.Collections.Generic;

/// <summary>
/// Награда-набор бустеров
/// </summary>
public class BoostsPackReward : BaseReward
{
    private List<BoosterReward> _boosterRewards;

    public BoostsPackReward(List<BoosterReward> list)
    {
        _boosterRewards = list;
    }

    public override string GetUIPrefabName()
    {
        throw new System.NotImplementedException();
    }

    public override void ReceiveReward()
    {
        _boosterRewards.ForEach(x => x.ReceiveReward());
    }
}
