/*
 * Where a Facebook canvas payment stands: granted on this client, reported to the game server and
 * waiting for its answer, or consumed on the server too.
 */
public enum FBPaymentStatus
{
    ConsumedOnClient,
    WaitingForServer,
    ConsumedOnServer
}
