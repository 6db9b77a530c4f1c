/*
 * Holds one entry for the messages list: the friend, whether it is a life request or a gift, and
 * how many arrived.
 */
using System;

public class RequestInfo
{
    public int Count;
    public FacebookActions.FriendInfo Sender;
    public RequestType Type;
    public Action<UIRequestItem> OnItemClick;

    public enum RequestType
    {
        Request,
        Gift
    }

    public RequestInfo(FacebookActions.FriendInfo sender, RequestType type, int count)
    {
        Sender = sender;
        Type = type;
        Count = count;
    }
}
