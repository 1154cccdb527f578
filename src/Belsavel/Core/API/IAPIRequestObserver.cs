/*
 * Per-request callbacks. StormAPI invokes them after raising its static events, one for success
 * and one for error.
 */
namespace Belsavel.Core.API
{
    public interface IAPIRequestObserver
    {
        void OnAPIRequestSuccess(IAPIRequest request, ResponseMessage response);

        void OnAPIRequestError(IAPIRequest request, ResponseMessage response);
    }
}
