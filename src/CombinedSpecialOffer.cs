/*
 * Defines a special offer that groups several mini packs read from the JSON "group" array. It is
 * shown only when the base checks pass, the store controller is initialized, every mini pack is
 * initialized and at least one pack is not sold out.
 */
using System.Linq;
using UnityEngine;
using SimpleJSON;

public class CombinedSpecialOffer : SpecialOffer
{
    public SpecialOfferMiniPack[] miniPacks;
    protected override void InitByJSON(JSONNode json)
    {
        base.InitByJSON(json);

        var miniPacksJson = json["group"].AsArray;
        miniPacks = new SpecialOfferMiniPack[miniPacksJson.Count];
        for (int i = 0; i < miniPacksJson.Count; i++)
        {
            var miniPackJson = miniPacksJson[i];
            // Each element becomes a mini pack built with this offer's OfferVersion, kept in array
            // order.
            var miniPack = SpecialOfferMiniPack.CreateSpecialOfferByJSON(miniPackJson, OfferVersion);
            miniPacks[i] = miniPack;
        }
    }

    public override string GetPercentText()
    {
        return "!!!";
    }

    public override void Use()
    {

    }

    public override bool IsAvailableOnLocation(SpecialOfferLocation location)
    {
        if (!base.IsAvailableOnLocation(location))
        {
            return false;
        }
        if (!MonoSingleton<IapController>.Instance.IsInitialized())
        {
            return false;
        }
        // With no mini packs, Any returns false and All returns true, so an empty group is never
        // available.
        if (miniPacks.Any(x => !x.IsInitialized()))
        {
            return false;
        }
        if (miniPacks.All(x => x.IsSoldOut()))
        {
            return false;
        }
        return true;
    }
}
