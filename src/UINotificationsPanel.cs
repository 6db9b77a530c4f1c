/*
 * GameUI's notifications column: one element per unread mail, kept in step with GameController's
 * saved mails and its MailAdded and MailRemoved events, the daily-challenge element, shown
 * while a challenge is on offer, which opens the journal where the challenges are listed, and
 * the special-offer element, which opens the offer on the default location.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;

/// <summary>
/// Builds one copy of mailTemplate per mail and keeps them in _mails, the single list that adding,
/// removing and GetFirstMailNotification read. Start hides the template, attaches to
/// GameController's mail events and fills the list at once when storage is ready, or else on
/// ProgressLoaded. Every path that adds goes through AddMail, which skips unknown ids and mails
/// already shown, so a fill followed by events adds no duplicates. The challenge and offer elements
/// are only switched on or off from outside, and they forward clicks.
/// </summary>
public class UINotificationsPanel : MonoBehaviour
{
    public UIMailNotificationElement mailTemplate;
    public Transform mailsRoot;
    public GameObject challengeElement;
    public GameObject specialOfferElement;

    private readonly List<UIMailNotificationElement> _mails = new List<UIMailNotificationElement>();
    private bool _subscribed;

    private void Start()
    {
        mailTemplate.gameObject.SetActive(false);
        if (!GameController.HasInstance)
        {
            return;
        }
        // Set before attaching, so OnDestroy detaches only when Start got past the instance check.
        _subscribed = true;
        GameController.Instance.MailAdded += OnMailAdded;
        GameController.Instance.MailRemoved += OnMailRemoved;
        // Without ready storage the saved mail ids may not be loaded yet, so filling waits for
        // ProgressLoaded.
        if (StorageController.HasInstance && StorageController.Instance.isReady)
        {
            foreach (string id in GameController.Instance.GetMailIds())
            {
                AddMail(id);
            }
        }
        else
        {
            GameController.Instance.ProgressLoaded += OnProgressLoaded;
        }
    }

    private void OnDestroy()
    {
        if (_subscribed && GameController.HasInstance)
        {
            GameController.Instance.MailAdded -= OnMailAdded;
            GameController.Instance.MailRemoved -= OnMailRemoved;
            // Removing ProgressLoaded is harmless when it was never attached, because a C# event
            // ignores an absent handler.
            GameController.Instance.ProgressLoaded -= OnProgressLoaded;
        }
    }

    public UIMailNotificationElement GetFirstMailNotification()
    {
        return _mails.Count > 0 ? _mails[0] : null;
    }

    public void SetEnableChallengeElement(bool enable)
    {
        challengeElement.SetActive(enable);
    }

    public void SetEnableSpecialOfferElement(bool enable)
    {
        specialOfferElement.SetActive(enable);
    }

    public void OnChallengeElementClick()
    {
        UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").OpenJournal();
    }

    public void OnSpecialOfferElementClick()
    {
        SpecialOffer offer = GameController.Instance.SpecialOffers.DefaultLocationOffer;
        if (offer != null)
        {
            GameController.Instance.SpecialOffers.ShowSpecialOffer(offer);
        }
    }

    private void OnProgressLoaded(GameEventArgs args)
    {
        foreach (string id in GameController.Instance.GetMailIds())
        {
            AddMail(id);
        }
    }

    private void OnMailAdded(MailEventArgs args)
    {
        AddMail(args.MailId);
    }

    private void OnMailRemoved(MailEventArgs args)
    {
        // Matched by id, not by object; an element with no Origin never matches.
        UIMailNotificationElement element = _mails.Find(x => x.Origin != null && x.Origin.Id == args.MailId);
        if (element != null)
        {
            _mails.Remove(element);
            Destroy(element.gameObject);
        }
    }

    private void AddMail(string id)
    {
        Mail mail = GameController.Instance.MailSystem.GetMailById(id);
        // The duplicate test compares Mail objects by reference, while removal compares ids.
        if (mail == null || _mails.Exists(x => x.Origin == mail))
        {
            return;
        }
        // Falls back to the panel itself when mailsRoot is unset.
        UIMailNotificationElement element = Instantiate(mailTemplate, mailsRoot != null ? mailsRoot : transform, false);
        element.name = id;
        element.gameObject.SetActive(true);
        element.Origin = mail;
        _mails.Add(element);
    }
}
