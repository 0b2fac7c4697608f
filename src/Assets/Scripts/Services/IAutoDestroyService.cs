/*
 * Contract for a service that tears itself down through DestroyService.
 */
namespace QuameVio.ServerService
{
    public interface IAutoDestroyService
    {
        void DestroyService();
    }
}
