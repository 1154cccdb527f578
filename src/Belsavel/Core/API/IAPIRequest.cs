/*
 * Contract for an API request. It exposes the RequestMessage that StormAPI checks for blocking
 * calls and uses when logging.
 */
namespace Belsavel.Core.API
{
    public interface IAPIRequest
    {
        RequestMessage RequestMessage { get; }
    }
}
