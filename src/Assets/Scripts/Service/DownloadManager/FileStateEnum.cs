/*
 * Names the states a file's FileInfo.FileState can hold.
 */
namespace QuameVio.ServerService
{
    public enum FileStateEnum
    {
        NotQueued,
        Queued,
        Processing,
        Downloading,
        SavingLocally,
        Ready,
        UnverifiedLocal
    }
}
