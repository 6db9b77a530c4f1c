/*
 * Plain data holders for a request and a friend entry; Request starts with an empty Ids list so
 * callers can add ids without a null check.
 */
using System.Collections.Generic;
using Facebook.Unity;


public class Request
{
    public Request()
    {
        Ids = new List<string>();
    }

    public List<string> Ids;
    public string SenderName;
    public string SenderId;
    public string LocalizationName { get; set; }
    public string Operation;
    public string Key;

}
public class Friend
{
    public string LocalizationName { get; set; }
    public string Key { get; set; }
    public FacebookActions.FriendInfo UserInfo;
}
