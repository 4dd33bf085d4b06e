/*
 * Feeds one light's values into shader properties on chosen material slots of chosen renderers,
 * every frame and also in the editor. Those values are its position or direction, color,
 * intensity, radius or softness, and optional specular settings. The light type picks which
 * property set is written: the point-light properties, or the shared outside-light properties
 * using either the position or the reversed forward vector. Shader property IDs are static and are
 * filled on Awake and OnEnable before any material write, and each entry caches its material on
 * the first refresh.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FENTATRA.House.Core.CustomBehaviour
{
	[ExecuteInEditMode]
	public class LightHDV : MonoBehaviour
	{
		
		/************ Constants ************/
		
		private static readonly string _PointLightPositionPropName = "_PointLightPosition";
		private static readonly string _PointLightColorPropName = "_PointLightColor";
		private static readonly string _PointLightIntensityPropName = "_PointLightIntensity";
		private static readonly string _PointLightRadiusPropName = "_PointLightRadius";
		private static readonly string _PointLightSpecularPowerPropName = "_SpecularPower";
		private static readonly string _PointLightSpecularColorPropName = "_SpecularColor";
		
		/// <summary>
		/// Both outside-light types write to this same property set, so a material keeps whichever
		/// outside light updated it last that frame.
		/// </summary>
		private static readonly string _OL_TintPropName = "_OL_Tint";
		private static readonly string _OL_IntensityPropName = "_OL_Intensity";
		private static readonly string _OL_VectorPropName = "_OL_Vector";
		private static readonly string _OL_DistancePropName = "_OL_Distance";
		private static readonly string _OL_SoftnessPropName = "_OL_Softness";

		
		
		
		/************ Inspector props ************/
		
		[SerializeField]
		public LightHDVType LightType;
		
		/// <summary>
		/// Each entry names a renderer and a slot index into its shared materials; null entries, or
		/// entries without a renderer, are skipped.
		/// </summary>
		[SerializeField]
		public List<MaterialOnMesh> AffectedMaterials = new List<MaterialOnMesh>();
		
		[SerializeField]
		public Color LightColor = Color.white;
		
		[SerializeField]
		public float LightIntensity = 1;
		
		[SerializeField]
		public float LightRadius = 5;
		
		[SerializeField]
		public float LightSoftness = 1;
		
		[SerializeField]
		public float SpecularPower = 10;
		
		[SerializeField]
		public Color SpecularColor = Color.white;


		/********** Light types **********/
		public enum LightHDVType
		{
			PointLight,
			OutsideLightPointLight,
			OutsideLightDirectionLight
		}



		/********** Materials on Meshes **********/

		[System.Serializable]
		public class MaterialOnMesh
		{
			public Renderer rend;
			/// <summary>
			/// This is filled from the renderer on the first refresh and then reused, so later slot
			/// changes on the renderer are not picked up until it is cleared, as Start does.
			/// </summary>
			public Material cachedRendMat;
			public int slotIndex;
			public bool updateSpecular; // should update specular parameters for this material from script
		}

		// Provides a visual representation of the Point light radius in the Editor
		void OnDrawGizmosSelected()
		{
			// Only the two positional types draw a sphere; the directional type draws nothing.
			switch(LightType)
			{
			case LightHDVType.PointLight:
				Gizmos.color = Color.yellow;
				Gizmos.DrawWireSphere(transform.position,LightRadius);
				break;
			case LightHDVType.OutsideLightPointLight:
				Gizmos.color = Color.yellow;
				Gizmos.DrawWireSphere(transform.position,LightRadius);
				break;
			}
		}

		/************ Internal Methods ************/
		void InitProps()
		{
			// points
			_PointLightPositionPropID = Shader.PropertyToID(_PointLightPositionPropName);
			_PointLightColorPropID = Shader.PropertyToID(_PointLightColorPropName);
			_PointLightIntensityPropID = Shader.PropertyToID(_PointLightIntensityPropName);
			_PointLightRadiusPropID = Shader.PropertyToID(_PointLightRadiusPropName);
			_PointLightSpecularPowerPropID = Shader.PropertyToID(_PointLightSpecularPowerPropName);
			_PointLightSpecularColorPropID = Shader.PropertyToID(_PointLightSpecularColorPropName);
			// outside dir lights
			_OL_TintPropID = Shader.PropertyToID(_OL_TintPropName);
			_OL_IntensityPropID = Shader.PropertyToID(_OL_IntensityPropName);
			_OL_VectorPropID = Shader.PropertyToID(_OL_VectorPropName);
			_OL_DistancePropID = Shader.PropertyToID(_OL_DistancePropName);
			_OL_SoftnessPropID = Shader.PropertyToID(_OL_SoftnessPropName);

			
		}
		/// <summary>
		/// These are static, so every instance shares the IDs; PropertyToID returns the same ID for
		/// the same name, so re-running InitProps gives the same values.
		/// </summary>
		static int _PointLightPositionPropID;
		static int _PointLightColorPropID;
		static int _PointLightIntensityPropID;
		static int _PointLightRadiusPropID;
		static int _PointLightSpecularPowerPropID;
		static int _PointLightSpecularColorPropID;
		
		static int _OL_TintPropID;
		static int _OL_IntensityPropID;
		static int _OL_VectorPropID;
		static int _OL_DistancePropID;
		static int _OL_SoftnessPropID;
		void Awake()
		{
			InitProps();
		}
		void OnEnable()
		{
			InitProps();
		}
		
		void Start()
		{
			// cache the material for each affected renderer
			foreach(MaterialOnMesh m in AffectedMaterials)
				if(m!=null)
					m.cachedRendMat=null; // it will be assigned automatically in some lines when we do RefreshAll
			
			RefreshAll();
		}
		
		void Update()
		{
			RefreshAll();
		}

		void RefreshAll()
		{
			foreach(MaterialOnMesh m in AffectedMaterials)
			{
				if(m!=null && m.rend!=null)
				{
					// if we don't have a cache material for this , then assign on now
					if(m.cachedRendMat==null)
						m.cachedRendMat=m.rend.sharedMaterials[m.slotIndex];
					UpdateMaterial(m.cachedRendMat,m.updateSpecular);
				}
			}
		}

		void UpdateMaterial(Material m, bool updateSpecular)
		{
			if(m!=null)
			{
				switch(LightType)
				{
					case LightHDVType.PointLight:
						m.SetVector(_PointLightPositionPropID,transform.position);
						m.SetColor(_PointLightColorPropID,LightColor);
						m.SetFloat(_PointLightIntensityPropID,LightIntensity);
						m.SetFloat(_PointLightRadiusPropID,LightRadius);
						// Specular values are sent only for point lights, and only where the entry
						// asks for them.
						if(updateSpecular)
						{
							m.SetFloat(_PointLightSpecularPowerPropID,SpecularPower);
							m.SetColor(_PointLightSpecularColorPropID,SpecularColor);
						}
						break;
					case LightHDVType.OutsideLightPointLight:
						m.SetVector(_OL_VectorPropID,transform.position);
						m.SetColor(_OL_TintPropID,LightColor);
						m.SetFloat(_OL_IntensityPropID,LightIntensity);
						// The radius field doubles as the outside-light distance.
						m.SetFloat(_OL_DistancePropID,LightRadius);
						m.SetFloat(_OL_SoftnessPropID,LightSoftness);
						break;
					case LightHDVType.OutsideLightDirectionLight:
						// The vector is the reverse of the light's facing; for example, a light
						// facing straight down writes (0, 1, 0), pointing from surfaces toward the
						// light.
						m.SetVector(_OL_VectorPropID,-transform.forward);
						m.SetColor(_OL_TintPropID,LightColor);
						m.SetFloat(_OL_IntensityPropID,LightIntensity);
						m.SetFloat(_OL_DistancePropID,LightRadius);
						m.SetFloat(_OL_SoftnessPropID,LightSoftness);
						break;
				}
			}
		}
	}
}
