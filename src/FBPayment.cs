/// <summary>
/// Pairs a payment id, fixed at construction, with a status that its owner updates.
/// </summary>
public class FBPayment
{
    public string Id { get; private set; }
    public FBPaymentStatus Status { get; set; }
    
    public FBPayment(string id)
    {
        Id = id;
    }
}
