/*
 * Builds a new SettingsViewController on each press of the settings button and presents the
 * settings dialog with it.
 */
using Belsavel.Core;
using Belsavel.Game;
using UnityEngine;

public class SettingsButtonController : MonoBehaviour
{
    public SettingsButtonController()
    {}

    public void PressedSettingsButton()
    {
        SettingsViewController controller = new SettingsViewController();
        SettingsViewController.Present(controller);
    }
}
