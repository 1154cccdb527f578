/*
 * Connection-error dialog view: shows an error string in its Text and forwards
 * HandleRetryButtonPressed to the RetryButtonPressed event. That event's no-op default lets it
 * fire with no subscribers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belsavel.Core
{
public class ConnectionErrorView : MonoBehaviour
{
    [SerializeField]
    private Text errorMsgText;

    public event System.Action RetryButtonPressed = () => {};

    public void HandleRetryButtonPressed()
    {
        RetryButtonPressed();
    }

    public void UpdateErrorMessage(string message)
    {
        if (errorMsgText == null)
        {
            return;
        }

        errorMsgText.text = message;
    }
}

}
