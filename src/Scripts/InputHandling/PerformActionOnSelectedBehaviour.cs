/*
 * Runs game actions in response to selection: when the selection system notifies this component,
 * the assigned action is executed on selection and undone on deselection. The camera-centering
 * action is one such action. On execute it reads the main camera controller's current state ID,
 * switches to the centering state, and gives that state the target position plus offset along with
 * the state it left.
 */
using Belsavel.InputHandling;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Actions;
using Belsavel.CameraTools;
using Belsavel.AI;

namespace Belsavel.Actions
{
    public class PerformActionOnSelectedBehaviour : MonoBehaviour, ISelectionSubscriber
    {
        public PerformActionOnSelectedBehaviour()
        {
        }

        /// <summary>
        /// Can only be set from outside and stays null until assigned; while it is null, both
        /// selection callbacks do nothing.
        /// </summary>
        public IGameAction Action { private get; set; }

        public void OnManagedSelection()
        {
            if (Action != null)
            {
                Action.Execute();
            }
        }

        public void OnManagedDeselection()
        {
            if (Action != null)
            {
                Action.Undo();
            }
        }
        
        /// <summary>
        /// Returns the component's enabled flag, so disabling the component makes this subscriber
        /// report itself inactive.
        /// </summary>
        public bool IsActive()
        {
            return enabled;
        }
    }

    public class GameActionCenterCameraOnTransform : IGameAction
    {
        private Transform _transform;
        private Vector3 _offset;

        /// <summary>
        /// The Optional attribute lets callers leave out the offset, and it then defaults to a zero
        /// Vector3.
        /// </summary>
        public GameActionCenterCameraOnTransform(Transform transform, [System.Runtime.InteropServices.Optional] Vector3 offset) : base()
        {
            _transform = transform;
            _offset = offset;
        }
        public void Execute()
        {
            if (_transform == null)
            {
                return;
            }

            CameraController controller = Camera.main.GetComponent<CameraController>();
            // The ID must be read before ChangeState, because after that call the current state is
            // the centering state.
            CameraStateBehaviour.CameraState prevState = controller.GetCurrentState().GetStateID();

            // The cast on the next line needs the state that is current after this call to be a
            // CameraStateCenter, or it throws InvalidCastException.
            controller.ChangeState(CameraStateBehaviour.CameraState.CenterPosition);
            ((CameraStateCenter)controller.GetCurrentState()).CenterBoardPosition(_transform.position + _offset, prevState);
        }

        public void Stop()
        {
            CameraController controller = Camera.main.GetComponent<CameraController>();
            // Stop returns to the controller's starting state, not to the state saved during
            // Execute.
            controller.ChangeState(controller.GetStartingState().StateID);
        }

        public void Undo()
        {
            
        }
    }
}
