/*
 * Writes one light's position, color, intensity and radius into one of three numbered point-light
 * property sets on a list of materials, every frame and also in the editor. LightType picks the
 * slot, so up to three instances aimed at different slots can light the same materials together.
 * Property IDs are static and are set on Awake and OnEnable, before Start and Update refresh the
 * materials.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FENTATRA.House.Core.CustomBehaviour
{
	[ExecuteInEditMode]
	public class LightInventoryHDV : MonoBehaviour
	{

		/************ Constants ************/
		
		private static readonly string _PointLightPosition1PropName = "_PointLight1Position";
		private static readonly string _PointLightColor1PropName = "_PointLight1Color";
		private static readonly string _PointLightIntensity1PropName = "_PointLight1Intensity";
		private static readonly string _PointLightRadius1PropName = "_PointLight1Radius";

		private static readonly string _PointLightPosition2PropName = "_PointLight2Position";
		private static readonly string _PointLightColor2PropName = "_PointLight2Color";
		private static readonly string _PointLightIntensity2PropName = "_PointLight2Intensity";
		private static readonly string _PointLightRadius2PropName = "_PointLight2Radius";

		
		private static readonly string _PointLightPosition3PropName = "_PointLight3Position";
		private static readonly string _PointLightColor3PropName = "_PointLight3Color";
		private static readonly string _PointLightIntensity3PropName = "_PointLight3Intensity";
		private static readonly string _PointLightRadius3PropName = "_PointLight3Radius";
		
		
		
		
		/************ Inspector props ************/
		
		[SerializeField]
		public LightInvHDVType LightType;
		
		/// <summary>
		/// Materials are written directly, with no renderer lookup; null entries are skipped in
		/// UpdateMaterial.
		/// </summary>
		[SerializeField]
		public List<Material> AffectedMaterials = new List<Material>();
		
		[SerializeField]
		public Color LightColor = Color.white;
		
		[SerializeField]
		public float LightIntensity = 1;
		
		[SerializeField]
		public float LightRadius = 5;
		
		
		/********** Light types **********/
		public enum LightInvHDVType
		{
			/// <summary>
			/// Each value selects the property names with the matching number. Two instances on the
			/// same slot and material overwrite each other, and the last update of the frame is
			/// kept.
			/// </summary>
			PointLight1,
			PointLight2,
			PointLight3
		}


		// Provides a visual representation of the Point light radius in the Editor
		void OnDrawGizmosSelected()
		{
			// The sphere is drawn for every slot type and shows LightRadius around the light.
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere(transform.position,LightRadius);
		}
		
		/************ Internal Methods ************/
		void InitProps()
		{
			// points
			_PointLight1PositionPropID = Shader.PropertyToID(_PointLightPosition1PropName);
			_PointLight1ColorPropID = Shader.PropertyToID(_PointLightColor1PropName);
			_PointLight1IntensityPropID = Shader.PropertyToID(_PointLightIntensity1PropName);
			_PointLight1RadiusPropID = Shader.PropertyToID(_PointLightRadius1PropName);

			_PointLight2PositionPropID = Shader.PropertyToID(_PointLightPosition2PropName);
			_PointLight2ColorPropID = Shader.PropertyToID(_PointLightColor2PropName);
			_PointLight2IntensityPropID = Shader.PropertyToID(_PointLightIntensity2PropName);
			_PointLight2RadiusPropID = Shader.PropertyToID(_PointLightRadius2PropName);

			_PointLight3PositionPropID = Shader.PropertyToID(_PointLightPosition3PropName);
			_PointLight3ColorPropID = Shader.PropertyToID(_PointLightColor3PropName);
			_PointLight3IntensityPropID = Shader.PropertyToID(_PointLightIntensity3PropName);
			_PointLight3RadiusPropID = Shader.PropertyToID(_PointLightRadius3PropName);
		}
		/// <summary>
		/// These are shared by all instances; PropertyToID gives the same ID for the same name, so
		/// calls from every Awake and OnEnable agree.
		/// </summary>
		static int _PointLight1PositionPropID;
		static int _PointLight1ColorPropID;
		static int _PointLight1IntensityPropID;
		static int _PointLight1RadiusPropID;

		static int _PointLight2PositionPropID;
		static int _PointLight2ColorPropID;
		static int _PointLight2IntensityPropID;
		static int _PointLight2RadiusPropID;

		
		static int _PointLight3PositionPropID;
		static int _PointLight3ColorPropID;
		static int _PointLight3IntensityPropID;
		static int _PointLight3RadiusPropID;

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
			RefreshAll();
		}
		
		void Update()
		{
			RefreshAll();
		}
		
		void RefreshAll()
		{
			// Every listed material is rewritten each frame, so values edited in the inspector
			// reach the materials on the next update.
			foreach(Material m in AffectedMaterials)
			{
				UpdateMaterial(m);
			}
		}
		
		void UpdateMaterial(Material m)
		{
			if(m!=null)
			{
				// A LightType outside the three values writes nothing.
				switch(LightType)
				{
					case LightInvHDVType.PointLight1:
						// The position is this object's world position; nothing converts it into
						// the material's or a mesh's space.
						m.SetVector(_PointLight1PositionPropID,transform.position);
						m.SetColor(_PointLight1ColorPropID,LightColor);
						m.SetFloat(_PointLight1IntensityPropID,LightIntensity);
						m.SetFloat(_PointLight1RadiusPropID,LightRadius);
						break;
					case LightInvHDVType.PointLight2:
						m.SetVector(_PointLight2PositionPropID,transform.position);
						m.SetColor(_PointLight2ColorPropID,LightColor);
						m.SetFloat(_PointLight2IntensityPropID,LightIntensity);
						m.SetFloat(_PointLight2RadiusPropID,LightRadius);
						break;
					case LightInvHDVType.PointLight3:
						m.SetVector(_PointLight3PositionPropID,transform.position);
						m.SetColor(_PointLight3ColorPropID,LightColor);
						m.SetFloat(_PointLight3IntensityPropID,LightIntensity);
						m.SetFloat(_PointLight3RadiusPropID,LightRadius);
						break;
				}
			}
		}
	}
}
