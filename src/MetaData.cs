/*
 * Store metadata of one purchase as the payment system hands it to IapController: the price as
 * text and its currency code.
 */
public class MetaData
{
    public string localizedPrice;
    public string currencyCode;
}
