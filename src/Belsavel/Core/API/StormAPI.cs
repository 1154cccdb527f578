/*
 * Sends protobuf API requests as HTTP POSTs through Unity's WWW and dispatches the parsed
 * responses. The shown overloads all end in PerformRequest(request, observer, synchronous). That
 * method initializes lazily, attaches queued change events to blocking calls, serializes the
 * request, and then either waits in a loop or hands the WWW to a coroutine. HandleResponse parses
 * the bytes, stamps start and end times, deserializes the model messages, and raises the static
 * success or error event before calling the optional observer. Transport failures, empty bodies
 * and undecodable bodies all become a connection-error ResponseMessage, so callers see a single
 * error path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.GameContext;
using Belsavel.Core.Initialization;
using Belsavel.Core.Protobuf;

namespace Belsavel.Core.API
{
    public class StormAPI : Singleton<StormAPI>
    {
        /// <summary>
        /// Code given to each connection-error response built locally by ConnectionErrorResponse.
        /// </summary>
        public const int kConnectionErrorCode = -1;
        /// <summary>
        /// Seconds the synchronous path blocks before it falls back to a coroutine.
        /// </summary>
        public const float kSynchronousRequestTimeout = 5.0f;

        public delegate void APIRequestCallback(IAPIRequest request, ResponseMessage response);

        /// <summary>
        /// The events start with empty delegates, so they can be raised without a null check even
        /// when nothing has subscribed.
        /// </summary>
        public static event APIRequestCallback OnAPIRequestSuccess = delegate { };
        public static event APIRequestCallback OnAPIRequestError = delegate { };

        private string _apiConnectUrl;
        private Dictionary<string, string> _headers;

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Reads the endpoint from AppConfig. The same headers dictionary is reused for every
        /// request until Init runs again.
        /// </summary>
        public void Init()
        {
            _apiConnectUrl = AppConfig.Instance.ApiConnectUrl;
            _headers = new Dictionary<string, string>();
            _headers["Content-Type"] = "application/x-protobuf";
            IsInitialized = true;
        }

        /// <summary>
        /// The generic overloads build a fresh request with its parameterless constructor, which is
        /// where each request type shown here sets its method name.
        /// </summary>
        public void PerformRequest<T>() where T : IAPIRequest, new()
        {
            PerformRequest(new T(), null);
        }

        public void PerformRequest<T>(bool synchronous) where T : IAPIRequest, new()
        {
            PerformRequest(new T(), null, synchronous);
        }

        public void PerformRequest<T>(IAPIRequestObserver observer) where T : IAPIRequest, new()
        {
            PerformRequest(new T(), observer);
        }

        public void PerformRequest(IAPIRequest request, IAPIRequestObserver observer = null)
        {
            PerformRequest(request, observer, false);
        }

        public void PerformRequest(IAPIRequest request, IAPIRequestObserver observer, bool synchronous)
        {
            if (!IsInitialized)
            {
                Init();
            }

            // Only blocking calls carry change events, and only when the controller exists and its
            // event list is non-null.
            if (request.RequestMessage.IsBlockingCall && ChangeEventController.IsInstantiated() && ChangeEventController.Instance.ChangeEvents != null)
            {
                ChangeEventController.Instance.PiggybackChangeEventsOntoRequestMessage(request);
            }

            // The cast throws for a request that does not also implement ISerializableByteArray.
            byte[] body = ((ISerializableByteArray)request).Serialize();
            long startTime = TimeUtils.UnixTime;
            WWW www = new WWW(_apiConnectUrl, body, _headers);

            if (synchronous)
            {
                // Busy-waits on the calling thread in 10 ms steps for up to 5 seconds. A request
                // still pending after that is not dropped; it continues in the coroutine below.
                DateTime timeout = DateTime.UtcNow.AddSeconds(kSynchronousRequestTimeout);
                while (!www.isDone && DateTime.UtcNow < timeout)
                {
                    System.Threading.Thread.Sleep(10);
                }

                if (www.isDone)
                {
                    HandleResponse(request, observer, www, startTime);
                    return;
                }
            }

            // Reached for asynchronous calls and for synchronous calls that timed out. The WWW
            // already in flight is reused, not resent.
            StartCoroutine(WaitForResponse(request, observer, www, startTime));
        }

        private IEnumerator WaitForResponse(IAPIRequest request, IAPIRequestObserver observer, WWW www, long startTime)
        {
            // Yielding the WWW resumes the coroutine when the download finishes, whether or not it
            // failed.
            yield return www;

            HandleResponse(request, observer, www, startTime);
        }

        private void HandleResponse(IAPIRequest request, IAPIRequestObserver observer, WWW www, long startTime)
        {
            ResponseMessage response = ParseResponse(www);
            response.startTime = startTime;
            response.endTime = TimeUtils.UnixTime;
            // Model messages are decoded for error responses too. For locally built error
            // responses the key and value arrays are null and are passed on as they are.
            response.deserializedModelMessages = GameContextController.DeserializeProtobufMessages(response.modelKeys, response.modelValues);

            if (response.IsError)
            {
                Debug.LogWarning("API request " + request.RequestMessage.method + " failed: " + response.ErrorMessage.code + " " + response.ErrorMessage.message);
                // The static listeners are notified first, then the request's own observer.
                OnAPIRequestError(request, response);
                if (observer != null)
                {
                    observer.OnAPIRequestError(request, response);
                }
            }
            else
            {
                OnAPIRequestSuccess(request, response);
                if (observer != null)
                {
                    observer.OnAPIRequestSuccess(request, response);
                }
            }
        }

        private ResponseMessage ParseResponse(WWW www)
        {
            // A transport error takes priority over any body that arrived.
            if (!string.IsNullOrEmpty(www.error))
            {
                return ConnectionErrorResponse(www.error);
            }

            byte[] bytes = www.bytes;
            // An empty body is treated as a connection failure instead of being decoded into a
            // default-valued response.
            if (bytes == null || bytes.Length == 0)
            {
                return ConnectionErrorResponse("Empty response from server");
            }

            try
            {
                // Any deserialization exception becomes a connection-error response instead of
                // reaching the caller or the coroutine.
                return ProtobufMessage.Deserialize<ResponseMessage>(bytes);
            }
            catch (Exception e)
            {
                return ConnectionErrorResponse("Malformed response from server: " + e.Message);
            }
        }

        private static ResponseMessage ConnectionErrorResponse(string message)
        {
            ResponseMessage response = new ResponseMessage();
            response.ErrorMessage = new ErrorMessage(message, kConnectionErrorCode, ErrorMessage.ErrorType.ConnectionError);
            return response;
        }
    }
}
