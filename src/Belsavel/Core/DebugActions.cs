/*
 * MonoBehaviour that observes API requests and logs the request method. Success gives a log line
 * and failure gives a warning with the response's error message. Both handlers are virtual, so
 * subclasses can replace or extend them.
 */
using Belsavel.Core.API;
using UnityEngine;

namespace Belsavel.Core
{
    public class DebugActions : MonoBehaviour, IAPIRequestObserver
    {
        public virtual void OnAPIRequestSuccess(IAPIRequest request, ResponseMessage response)
        {
            Debug.Log("Debug request " + request.RequestMessage.method + " succeeded");
        }

        public virtual void OnAPIRequestError(IAPIRequest request, ResponseMessage response)
        {
            Debug.LogWarning("Debug request " + request.RequestMessage.method + " failed: " + response.ErrorMessage.message);
        }
    }
}
