/*
 * The mails the game can send, read from the Mails XML in Resources (<mail id prefab> elements
 * with their rewards) when the system is made, and found by id.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class MailSystem
{
    private const string CONFIG_PATH = "Mails";

    private Dictionary<string, Mail> _mails = new Dictionary<string, Mail>();

    public MailSystem()
    {
        ReadXml();
    }

    /// <summary>
    /// The mail with this id, or null when the data has none.
    /// </summary>
    public Mail GetMailById(string id)
    {
        Mail mail;
        if (id == null || !_mails.TryGetValue(id, out mail))
        {
            return null;
        }
        return mail;
    }

    private void ReadXml()
    {
        TextAsset config = ResourceManager.GetResource<TextAsset>(CONFIG_PATH);
        if (config == null)
        {
            Debug.LogWarning("MailSystem: no mail data at Resources/" + CONFIG_PATH);
            return;
        }

        XmlReader reader = XmlReader.Create(new MemoryStream(config.bytes));
        while (reader.ReadToFollowing("mail"))
        {
            Mail mail = new Mail();
            mail.ReadXml(reader.ReadSubtree());
            _mails[mail.Id] = mail;
        }
        reader.Close();
    }
}
