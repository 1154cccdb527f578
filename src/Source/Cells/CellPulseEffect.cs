/*
 * Makes a cell's renderers pulse while the component is enabled by swapping their materials for a
 * glow shader, and restores them when it is disabled. It also reapplies itself whenever the cell
 * reports its item loaded, so renderers present after a load are covered too.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belsavel.CellBoard
{
	public class CellPulseEffect : MonoBehaviour
	{
		private bool _disabled=false;
		private Dictionary<string, Material> oldMaterials;

		[SerializeField]
		public string shaderName = "Unlit/Texture";
		
		[SerializeField]
		public string pulseShaderName = "Custom/Pulse";
		
		/// <summary>
		/// Static, so one pulse material is created for all instances, from whichever
		/// pulseShaderName is seen first.
		/// </summary>
		static Material pulseMaterial;
		static float kPulseFrequency = 100.0f;
		static float kPulseMaxGlow = 0.07f;

		void OnEnable()
		{
			Cell cell = GetComponent<Cell>();
			if (cell)
			{
				cell.CellItemLoaded += Refresh;
			}
			
			ApplyPulseShader();
			
			_disabled = false;
		}

		void OnDisable()
		{
			Cell cell = GetComponent<Cell>();
			if (cell)
			{
				cell.CellItemLoaded -= Refresh;
			}
			
			DetachPulseShader();
			
			_disabled = true;
		}

		public void Refresh(Cell cell)
		{
			if (_disabled)
			{
				DetachPulseShader();
			} 
			else
			{
				ApplyPulseShader();
			}
		}

		public void ApplyPulseShader()
		{
			_disabled = false;
			
			if (!pulseMaterial)
			{
				pulseMaterial = new Material(Shader.Find(pulseShaderName));			
			}

			if (oldMaterials == null)
			{
				oldMaterials = new Dictionary<string, Material>();
			}
			
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			
			foreach (Renderer r in renderers)
			{		
				// Only renderers on the plain shader are switched. The original material is stored
				// by renderer name, so renderers with the same name share one saved entry.
				if (r.sharedMaterial != null && r.sharedMaterial.shader == Shader.Find(shaderName))
				{
					oldMaterials[r.name] = r.sharedMaterial;
										
					Texture t = r.sharedMaterial.mainTexture;
					
					// Reading r.material after this assignment gives a per-renderer copy, so
					// setting the texture does not alter the shared pulse material.
					r.material = pulseMaterial;
					r.material.mainTexture = t;
	
					r.material.SetFloat("_MaxGlow", kPulseMaxGlow);
					r.material.SetFloat("_Frequency", kPulseFrequency);			
				}
			}
		}
		
		private void DetachPulseShader()
		{
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			
			foreach (Renderer r in renderers)
			{
				if (r.sharedMaterial.shader == Shader.Find("Custom/Pulse") && oldMaterials.Count>0)
				{
					r.sharedMaterial = oldMaterials[r.name];
				}
			}
		}
	}
}
