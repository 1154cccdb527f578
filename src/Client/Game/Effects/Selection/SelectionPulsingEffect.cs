/*
 * While its object is selected, pulses the color of every renderer beneath it between colorStart
 * and colorEnd along a sine wave. On deselection it fades the blend back toward colorStart at a
 * rate scaled by disableSpeed.
 */
using Belsavel.InputHandling;
using UnityEngine;

namespace Belsavel.Game
{
	public class SelectionPulsingEffect : MonoBehaviour, ISelectionSubscriber
	{
		static float pi4 = Mathf.PI*4;
		
		float timer = 0;
		bool isPulsing = false;
		
		public Color colorStart = Color.black;
		public Color colorEnd = Color.gray;

		public float frequency = 1.0f;
		public float disableSpeed = 0.75f;

		float lerp;
		
		bool IsPulsing
		{
			get
			{
				return isPulsing;
			}
			set
			{
				isPulsing = value;
				if(isPulsing)
				{
					timer = 0;
				}
			}
		}
		
		void Start()
		{
			// Each RGB channel is raised by 1 once at Start, so black becomes (1,1,1) and gray
			// about (1.5,1.5,1.5); alpha is kept.
			colorStart = new Color(colorStart.r + 1f, colorStart.g + 1f, colorStart.b + 1f, colorStart.a);
			colorEnd = new Color(colorEnd.r + 1f, colorEnd.g + 1f, colorEnd.b + 1f, colorEnd.a);
		}

		public void OnManagedSelection()
        {
			IsPulsing = true;
		}

		public void OnManagedDeselection()
        {
			IsPulsing = false;
		}

		public bool IsActive()
        {
			return enabled;
		}
			
		void UpdateMaterials()
		{
			Renderer[] rens = gameObject.GetComponentsInChildren<Renderer>();
			
			if(rens == null) return;
			
			foreach(Renderer ren in rens)
				ren.material.color = Color.Lerp(colorStart, colorEnd, lerp);
		}
		
		// Update is called once per frame
		void Update ()
		{
			if(frequency == 0) return;
			
			if(isPulsing)
			{
				timer += Time.deltaTime;
				
				// The sine is mapped to 0..1. With frequency 1 the angle grows by 4π per second,
				// which gives two full pulses a second.
				lerp = Mathf.Sin(timer * pi4 * frequency) / 2 + .5f;
				
				UpdateMaterials();
			}
			else
			{
				if(lerp != 0)
				{
					lerp = Mathf.Clamp(lerp - Time.deltaTime * pi4 * frequency * disableSpeed, 0, 1);
					UpdateMaterials();
				}
			}
		}
	}
}
