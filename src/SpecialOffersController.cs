/*
 * Holds the special offers read from the SpecialOffers data ({"offers":[...]}, each built by
 * SpecialOffer.CreateSpecialOfferByJSON) and registers their real-money packs with IapController.
 * The offer available at the Default location (the garden) is announced by the special-offer
 * element of the game window's notifications panel; it is looked up again on each garden load,
 * after a purchase, after the offer window closes, and whenever a timed offer starts or ends
 * (UpdateTimedOffers runs every frame). ShowSpecialOffer records the view and opens the offer
 * window "SpecialOfferPopup".
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using SimpleJSON;

public class SpecialOffersController
{
    private const string POPUP_NAME = "SpecialOfferPopup";

    private List<SpecialOffer> _offers = new List<SpecialOffer>();
    private SpecialOffer[] _timedOffers;
    /// <summary>
    /// Whether each timed offer was active at the last check, so only a change updates the panel.
    /// </summary>
    private bool[] _timedOffersActive;

    /// <summary>
    /// The offer the garden's notification opens, or null when none is available there.
    /// </summary>
    public SpecialOffer DefaultLocationOffer { get; private set; }

    public SpecialOffersController()
    {
        JSONArray offers = JSONNode.Parse(ResourceManager.GetSpecialOffersData().text)["offers"].AsArray;
        for (int i = 0; i < offers.Count; i++)
        {
            SpecialOffer offer = SpecialOffer.CreateSpecialOfferByJSON(offers[i]);
            RegisterOfferProducts(offer);
            _offers.Add(offer);
        }

        _timedOffers = _offers.Where(x => x.IsTimedOffer()).ToArray();
        _timedOffersActive = _timedOffers.Select(x => x.IsActiveNow()).ToArray();
        UpdateSpecialOfferNotificationOnDefaultLocation();
    }

    /// <summary>
    /// The first offer, in data order, that is available at the location.
    /// </summary>
    public SpecialOffer GetOfferOnLocation(SpecialOfferLocation location)
    {
        return _offers.FirstOrDefault(x => x.IsAvailableOnLocation(location));
    }

    public void ShowSpecialOffer(SpecialOffer offer)
    {
        StorageController.Instance.IAPHistory.AddOfferView(offer);

        UISpecialOfferPopup popup = UIMainController.Instance.GetWindow<UISpecialOfferPopup>(POPUP_NAME);
        popup.SetData(offer);
        popup.OpenPopup(x => UpdateSpecialOfferNotificationOnDefaultLocation());
    }

    public void UpdateTimedOffers()
    {
        bool changed = false;
        for (int i = 0; i < _timedOffers.Length; i++)
        {
            bool active = _timedOffers[i].IsActiveNow();
            if (active != _timedOffersActive[i])
            {
                _timedOffersActive[i] = active;
                changed = true;
            }
        }

        if (changed)
        {
            UpdateSpecialOfferNotificationOnDefaultLocation();
        }
    }

    public void UpdateSpecialOfferNotificationOnDefaultLocation()
    {
        DefaultLocationOffer = GetOfferOnLocation(SpecialOfferLocation.Default);

        if (!UIMainController.HasInstance)
        {
            return;
        }
        UIGameWindow gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        if (gameWindow != null)
        {
            gameWindow.notificationsPanel.SetEnableSpecialOfferElement(DefaultLocationOffer != null);
        }
    }

    private void RegisterOfferProducts(SpecialOffer offer)
    {
        IapController iapController = MonoSingleton<IapController>.Instance;

        ISpecialOfferProduct offerProduct = offer as ISpecialOfferProduct;
        if (offerProduct != null)
        {
            iapController.AddSpecialOfferProduct(offerProduct);
        }

        CombinedSpecialOffer combinedOffer = offer as CombinedSpecialOffer;
        if (combinedOffer != null)
        {
            foreach (SpecialOfferMiniPack miniPack in combinedOffer.miniPacks)
            {
                iapController.AddSpecialOfferProduct(miniPack);
            }
        }
    }
}
