/*
 * Empty marker interface for tagging a type as a service loader.
 */
namespace QuameVio.ServerService
{
    public interface IServiceLoader
    {
    }
}
