/*
 * Contract for a service that sets itself up through InitService.
 */
namespace QuameVio.ServerService
{
    public interface IAutoInitService
    {
        void InitService();
    }
}
