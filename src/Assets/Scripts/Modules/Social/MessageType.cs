/*
 * Message kinds requestLife and sentLife, with values 0 and 1.
 */
namespace QuameVio.ServerService
{
    public enum MessageType
    {
        requestLife,
        sentLife
    }
}
