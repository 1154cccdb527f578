/*
 * Runs in the connection-error scene: puts the retry dialog under the canvas, showing the last
 * stored error code and message. For maintenance errors it also shows a mandatory notice built
 * from the first display notice in the stored response. Retry clears the scene and loads the login
 * scene. Everything it shows comes from the static fields ConnectionErrorHandler filled before
 * switching scenes.
 */
using UnityEngine;
using Belsavel.DisplayNotice;
using Belsavel.Core.Protobuf;
using Belsavel.Core.API;
using Belsavel.UI;
using Belsavel.DisplayNotice.UI;

namespace Belsavel.Core
{
public class ConnectionErrorPresenter : MonoBehaviour
{
    public string loginScene = "LoginScene";

    public Canvas canvas;

    public GameObject dialogPrefab;

    public string mandatoryNoticeDialogPrefab = "Prefabs/Dialogs/MandatoryNoticeDialog";

    private GameObject _dialogObject;

    private void Awake()
    {
        // Without a canvas or a dialog prefab nothing is shown, including the maintenance notice,
        // and OnDestroy then skips unsubscribing.
        if (canvas == null)
        {
            return;
        }

        if (dialogPrefab == null)
        {
            return;
        }

        _dialogObject = GameObject.Instantiate(dialogPrefab) as GameObject;

        // SetParent with false keeps the prefab's local layout rather than its world position, as
        // elements under a UI canvas need.
        _dialogObject.transform.SetParent(canvas.transform, false);

        ConnectionErrorView errorView = _dialogObject.GetComponent<ConnectionErrorView>();
        errorView.RetryButtonPressed += HandleRetryButtonPressed;
        
        // The error stored by DebugConnectionError shows as "0: Testing Connection Error".
        string codeAndMessage = ConnectionErrorHandler.lastErrorMessage.code
            + ": " + ConnectionErrorHandler.lastErrorMessage.message;
        
        errorView.UpdateErrorMessage(codeAndMessage);

        DisplayMaintenanceErrorIfNeeded();
    }

    private void DisplayMaintenanceErrorIfNeeded()
    {
        if (ConnectionErrorHandler.lastErrorMessage.IsMaintenanceError)
        {
            Object resourceObj = Resources.Load(mandatoryNoticeDialogPrefab);
            GameObject dialogObject = GameObject.Instantiate(resourceObj) as GameObject;

            dialogObject.GetOrAddComponent<ViewManager>(); 

            MandatoryNoticeView view = dialogObject.GetComponent<MandatoryNoticeView>();
            
            INoticeMessage qMarkMessage = null;
            ProtobufMessage modelResponseMessage = null;
            // Only the response's "DisplayNotices" model is used; if it is absent, no notice is
            // configured.
            ConnectionErrorHandler.lastResponse.deserializedModelMessages.TryGetValue("DisplayNotices", out modelResponseMessage);

            if (modelResponseMessage != null)
            {
                DisplayNoticesMessage noticeMessage = (DisplayNoticesMessage) modelResponseMessage;
                if (noticeMessage != null && noticeMessage.displayNotices != null && noticeMessage.displayNotices.Count > 0)
                {
                    qMarkMessage = (INoticeMessage) noticeMessage.displayNotices[0];
                    // Any exception while configuring is logged, including an InvalidCastException
                    // when the first notice is not a MandatoryNoticeMessage. In that case the
                    // dialog is not placed under the canvas.
                    try
                    {
                        MandatoryNoticeViewController controller = new MandatoryNoticeViewController();
                        controller.SetNoticeMessage(qMarkMessage);

                        MandatoryNoticeViewConfig config = new MandatoryNoticeViewConfig();
                        config.controller = controller;
                        config.message = (MandatoryNoticeMessage) qMarkMessage;
                        
                        view.Configure(config);
                        
                        dialogObject.transform.SetParent(canvas.transform, false);
                    }
                    catch(System.Exception e)
                    {
                        Debug.Log("Notice Failed to Activate: " + e.Message);
                    } 
                }
            }
        }
    }

    private void OnDestroy()
    {
        if (_dialogObject == null)
        {
            return;
        }

        ConnectionErrorView errorView = _dialogObject.GetComponent<ConnectionErrorView>();
        errorView.RetryButtonPressed -= HandleRetryButtonPressed;
    }

    protected void HandleRetryButtonPressed()
    {
        // Uses the same teardown ConnectionErrorHandler runs before its scene change, here to
        // return to loginScene.
        GameObjectExtensions.DestroyAllObjectsInScene();
        Application.LoadLevel(loginScene);
    }
}

}
