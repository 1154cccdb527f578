/*
 * Watches every StormAPI request error and, for connection or maintenance failures, stores the
 * error and response in static fields and switches to the connection-error scene. Those static
 * fields outlive the scene change, so ConnectionErrorPresenter in that scene and SharedInit on a
 * later start can read them.
 */
using UnityEngine;
using Belsavel.Core.API;

namespace Belsavel.Core
{
public class ConnectionErrorHandler : MonoBehaviour
{
    public static ErrorMessage lastErrorMessage;

    public static ResponseMessage lastResponse;

    public string connectionErrorScene = "ConnectionErrorScene";

    private void Awake()
    {
        // This is a static event, so unsubscribing in OnDestroy keeps it from calling into a
        // destroyed component.
        StormAPI.OnAPIRequestError += HandleOnAPIRequestError;
    }

    private void OnDestroy()
    {
        StormAPI.OnAPIRequestError -= HandleOnAPIRequestError;
    }

    protected void HandleOnAPIRequestError(IAPIRequest request, ResponseMessage response)
    {
        if (response.IsConnectionError || response.IsMaintenanceError)
        {
            lastErrorMessage = response.ErrorMessage;
            lastResponse = response;
            LoadConnectionErrorScene();
        }
    }

    protected void LoadConnectionErrorScene()
    {
        GameObjectExtensions.DestroyAllObjectsInScene();
        Application.LoadLevel(connectionErrorScene);
    }

    public void DebugConnectionError()
    {
        lastErrorMessage = new ErrorMessage("Testing Connection Error", 0);
        LoadConnectionErrorScene();
    }
}

}
