/*
 * Plays the sound named by clipName through PlaySFX each time the animator enters the state
 * carrying this behaviour; an empty name plays nothing.
 */
using System;
using UnityEngine;

public class AudioPlaySFXStateMachineBehavior : StateMachineBehaviour {

    public String clipName;
    public String ActionForAudio;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if(!string.IsNullOrEmpty(clipName))
        {
            Belsavel.Audio.AudioController.Instance.PlaySFX(clipName);
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
    }

}
