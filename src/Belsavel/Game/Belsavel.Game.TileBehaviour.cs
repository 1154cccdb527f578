/*
 * Drives one tile's scene object each frame from its Tile's state: it moves toward the tile's
 * destination, speeds up under gravity while falling, turns a landing into a short bounce, and
 * pulses the scale while hinted. Reaching the destination usually sets the state to Idle, and the
 * Tile state setter then disables this component until a new state is set.
 */
using Belsavel;
using Belsavel.Core;
using Belsavel.Audio;
using Belsavel.Game;
using UnityEngine;
using SimpleJSON;

namespace Belsavel.Game
{
	public class TileBehaviour : MonoBehaviour
	{
		public const string SFX_PIECE_DROP = "sfx_piece_drop.wav";

		public Tile tile;

		Tile.State _previousState;

		float _pulseStartTime;
		Vector3 offsetVelocity = Vector3.zero;

		void Update()
		{
			switch (tile.TileState)
			{
				case Tile.State.Hint:
					Pulse();
					break;
				case Tile.State.Falling:
					tile.speed += Tile.GRAVITY * Time.deltaTime;
					MoveTowardsDestination();
					break;
				case Tile.State.Swapping:
				case Tile.State.Shuffling:
				case Tile.State.ConveyorBelt:
					MoveTowardsDestination();
					break;
				case Tile.State.Bouncing:
					HandleBouncing();
					break;
				case Tile.State.Touched:
				MoveTowardsDestination ();
				break;
			}

			// Recorded after handling, so Pulse and the drop sound can tell when a state has just
			// been entered.
			_previousState = tile.TileState;
		}

		/// <summary>
		/// Resets the activation based on state.
		/// Enables the tile behaviour only while the tile is not idle
		/// </summary>
		public void ResetActivationBasedOnState()
		{
			var update = tile.TileState != Tile.State.Idle;
			enabled = update;
			if (!update)
			{
				_previousState = Tile.State.Idle;
			}
		}

		void HandleBouncing()
		{
			offsetVelocity.Set(
				offsetVelocity.x, 
				offsetVelocity.y + (Tile.GRAVITY * Time.deltaTime), 
				offsetVelocity.z);
			
			this.transform.localPosition += offsetVelocity * Time.deltaTime;
			
			// Local position is relative to the slot, so y below zero means the tile has sunk back
			// past its resting point; it snaps to the slot origin and goes idle.
			if (this.transform.localPosition.y < 0f)
			{
				this.transform.localPosition = Vector3.zero;
				tile.TileState = Tile.State.Idle;
			}
		}

		void Bounce()
		{
			// Push upwards (backwards)
			offsetVelocity.Set(0, Tile.BOUNCE * -tile.speed, 0);
			
			tile.TileState = Tile.State.Bouncing;
		}

		void MoveTowardsDestination()
		{
			// Abs is used because falling speed is negative and MoveTowards needs a positive step.
			transform.position = Vector3.MoveTowards(transform.position, tile.destination, Time.deltaTime * Mathf.Abs(tile.speed));
			if (Vector3.Distance(transform.position, tile.destination) < 0.001f)
			{
				if (tile.TileState == Tile.State.Falling)
				{
					Bounce();
				}
				else if(tile.TileState != Tile.State.Touched)
				{
					tile.TileState = Tile.State.Idle;
				}

				transform.position = tile.destination;

				// Checks last frame's state, because Bounce has already changed the current state
				// away from Falling.
				if (_previousState == Tile.State.Falling)
				{
					AudioController.Instance.PlaySFXNoOverlap(SFX_PIECE_DROP);
				}
			}
		}

		void Pulse()
		{
			var currentTime = Time.time;
			if (_previousState != Tile.State.Hint)
			{
				_pulseStartTime = Time.time;
			}

			const float pulseSpeed = 0.15f;
			const float pulseOffset = 1f;
			
			// Scale swings between 0.85 and 1.15, one full cycle per second, starting from when
			// the hint began.
			var pulse = pulseSpeed * Mathf.Sin(Mathf.PI * 2f * (currentTime - _pulseStartTime)) + pulseOffset;
			transform.localScale = new Vector3(pulse, pulse, 1f);
		}
	}
}
