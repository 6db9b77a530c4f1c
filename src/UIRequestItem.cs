/*
 * One row of the Facebook messages list: a friend's life request or gift (RequestInfo), which
 * RequestInfo.OnItemClick is handed.
 */
public class UIRequestItem : UIObject<RequestInfo>
{
}
