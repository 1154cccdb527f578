/*
 * Invite button for the intro dialog. Configure stores the controller, and a tap forwards to its
 * InviteFriends, so Configure must run before any tap.
 */
using Belsavel.Core;
using Belsavel.Game;
using UnityEngine;

namespace Belsavel.Game
{
    
    public class InviteIntroDialogView : MonoBehaviour, IConfigurable<InviteIntroDialogController>
    {
        private InviteIntroDialogController _controller;

        public InviteIntroDialogView()
        {}

        public void Configure(InviteIntroDialogController controller)
        {
            _controller = controller;
        }

        public void OnInviteButtonTapped()
        {
            _controller.InviteFriends();
        }
    }
}
