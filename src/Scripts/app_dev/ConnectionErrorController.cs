/*
 * Shows a connection error dialog when login fails and removes it on success or once shared
 * initialization finishes. The result is remembered in static flags, so a controller created after
 * login has already resolved replays it from Awake. The dialog's retry button calls back into
 * RetryLogin, which disables the button and asks the tagged LoginController to log in again.
 */
using System;
using Belsavel.Core;
using Belsavel.Core.API;
using Belsavel.Core.Initialization;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Belsavel.Game
{

/// <summary>
/// View half of the dialog; Configure must be called before the retry button is pressed, or
/// _controller is null.
/// </summary>
public class ConnectionErrorDialogView : MonoBehaviour, IConfigurable<ConnectionErrorController>
{
    public Button retryButton;
    
    private ConnectionErrorController _controller;
    
    public void Configure(ConnectionErrorController controller)
    {
        _controller = controller;
    }

    public void OnRetryPressed()
    {
        _controller.RetryLogin();   
    }

    public void SetRetryButtonInteractable(bool interactable)
    {
        retryButton.interactable = interactable;
    }
}

#region ConnectionErrorController
public class ConnectionErrorController : MonoBehaviour
{
    /// <summary>
    /// Static so the login outcome outlives any controller instance and is replayed when a new one
    /// wakes up.
    /// </summary>
    public static bool loginFailed = false;
    public static bool loginSucceeded = false;
	
    private ConnectionErrorDialogView _connectionErrorDialog;
    
    #region Lifetime methods
    void Awake()
	{
		SharedInit.OnSharedInitFinished += HandleOnSharedInitFinished;
		LoginController.OnLoginSuccess += HandleOnLoginSuccess;
		LoginController.OnLoginError += HandleOnLoginFailure;

        if (loginFailed)
        {
            HandleOnLoginFailure(null, null);
        }
        else if (loginSucceeded)
        {
            HandleOnLoginSuccess(null, null);
        }
	}

	void OnDestroy()
	{
		SharedInit.OnSharedInitFinished -= HandleOnSharedInitFinished;
        LoginController.OnLoginSuccess -= HandleOnLoginSuccess;
        LoginController.OnLoginError -= HandleOnLoginFailure;
	}

    private void HandleOnLoginSuccess(IAPIRequest request, ResponseMessage response)
    {
        loginSucceeded = true;

        if (_connectionErrorDialog != null)
        {
            Object.Destroy(_connectionErrorDialog.gameObject);
        }
    }

    /// <summary>
    /// After any success, failures are ignored, so a late error never shows the dialog over a
    /// working session.
    /// </summary>
    private void HandleOnLoginFailure(IAPIRequest request, ResponseMessage response)
    {
        // Sometimes you see a connection error, then AssetManager should have succeeded in a login request.
        // This has been demonstrated in development but not yet in QA or Production.
        if (loginSucceeded)
        {
            return;
        }

        loginFailed = true;
        
        // The dialog is instantiated from Resources once and reused on later failures; each
        // failure re-enables its retry button.
        if (_connectionErrorDialog == null)
        {
            GameObject go = Instantiate(Resources.Load("Prefabs/Dialogs/ConnectionErrorDialog")) as GameObject;
            go.transform.SetParent(gameObject.transform, false);
            _connectionErrorDialog = go.GetComponent<ConnectionErrorDialogView>();
            _connectionErrorDialog.Configure(this);
        }

        if (_connectionErrorDialog.retryButton != null)
        {
            _connectionErrorDialog.SetRetryButtonInteractable(true);
        }
    }

	/// <summary>
	/// Completion of shared initialization counts as a successful login.
	/// </summary>
	private void HandleOnSharedInitFinished()
	{
		HandleOnLoginSuccess(null, null);
	}
    #endregion

    /// <summary>
    /// The button stays disabled until the next failure re-enables it, or success destroys the
    /// dialog.
    /// </summary>
    public void RetryLogin()
    {
        _connectionErrorDialog.SetRetryButtonInteractable(false);
        
        // In game this object is named "LoginController"
        LoginController loginController = GameObject.FindGameObjectWithTag("LoginController").GetComponent<LoginController>();
        loginController.Login();
    }
}
#endregion
}
