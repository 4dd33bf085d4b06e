/*
 * Animates a LightHDV component on the object with the given ObjectID. Up to six properties
 * (color, intensity, radius, softness, specular power and specular color) are blended from their
 * values at start toward configured targets over NodeDuration, each with its own shaping curve.
 * NodeExecutionStart resolves the component, resets elapsed time and records every start value;
 * NodeExecutionUpdate advances time and writes the blended values of the enabled properties;
 * NodeExecutionFinish can snap them to their exact targets. Start must run before the other two on
 * each activation, because it sets the reference and the baselines they read.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core;
using FENTATRA.House.Core.CustomBehaviour;
using FENTATRA.House.Core.Managers;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
	[LogicNode(Name = "LightHDVAnimateParams", CategoryName = Categories.Game_Object, Height = 280f, Width = 250f, colorR = 67, colorG = 191, colorB = 154, isEventVerifer = false)]
	public class LightHDVAnimateParams : BaseLogicNode
	{
		[SerializeField]
		private List<LogicTransition> slotOut1 = new List<LogicTransition>();

		[SerializeField, GUILogicField(GUIType = GUIType.ObjectID, Label = "Light HDV")]
		private ObjectID lightHDVObjectID;

		/// <summary>
		/// Each include flag has an ID from 1 to 6. The target value and curve fields of that
		/// property carry the matching DepedencyAND, so the flag and its two fields form one group.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldWidth = 140u, FieldName = "includeColor", ID = 1u)]
		private bool includeColor;

		[SerializeField, GUILogicField(GUIType = GUIType.Color, FieldWidth = 140u, FieldName = "lightColor", DepedencyAND = 1u)]
		private Color lightColor = Color.white;

		/// <summary>
		/// Each phase curve maps normalized progress 0..1 to a blend factor and defaults to the
		/// line from (0,0) to (1,1). Color.Lerp and Mathf.Lerp clamp that factor, so an
		/// overshooting curve stays between the start value and the target.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Curve, DepedencyAND = 1u)]
		private AnimationCurve colorPhaseCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldWidth = 140u, FieldName = "includeIntensity", ID = 2u)]
		private bool includeIntensity;

		[SerializeField, GUILogicField(GUIType = GUIType.Float, FieldWidth = 140u, FieldName = "lightIntensity", DepedencyAND = 2u)]
		private float lightIntensity = 1f;

		[SerializeField, GUILogicField(GUIType = GUIType.Curve, DepedencyAND = 2u)]
		private AnimationCurve intensityPhaseCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldWidth = 140u, FieldName = "includeRadius", ID = 3u)]
		private bool includeRadius;

		[SerializeField, GUILogicField(GUIType = GUIType.Float, FieldWidth = 140u, FieldName = "lightIntensity", DepedencyAND = 3u)]
		private float lightRadius = 5f;

		[SerializeField, GUILogicField(GUIType = GUIType.Curve, DepedencyAND = 3u)]
		private AnimationCurve radiusPhaseCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldWidth = 140u, FieldName = "includeSoftness", ID = 4u)]
		private bool includeSoftness;

		/// <summary>
		/// Target softness. Like the radius and specular power targets, it defaults to 5.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Float, FieldWidth = 140u, FieldName = "lightSoftness", DepedencyAND = 4u)]
		private float lightSoftness = 5f;

		[SerializeField, GUILogicField(GUIType = GUIType.Curve, DepedencyAND = 4u)]
		private AnimationCurve softnessPhaseCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldWidth = 140u, FieldName = "includeSpecularPower", ID = 5u)]
		private bool includeSpecularPower;

		[SerializeField, GUILogicField(GUIType = GUIType.Float, FieldWidth = 140u, FieldName = "specularPower", DepedencyAND = 5u)]
		private float specularPower = 5f;

		[SerializeField, GUILogicField(GUIType = GUIType.Curve, DepedencyAND = 5u)]
		private AnimationCurve specularPowerPhaseCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldWidth = 140u, FieldName = "includeSpecularColor", ID = 6u)]
		private bool includeSpecularColor;

		/// <summary>
		/// Target specular color, blended with Color.Lerp, which works on each RGBA channel
		/// separately.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Color, FieldWidth = 140u, FieldName = "specularColor", DepedencyAND = 6u)]
		private Color specularColor = Color.white;

		[SerializeField, GUILogicField(GUIType = GUIType.Curve, DepedencyAND = 6u)]
		private AnimationCurve specularColorPhaseCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		/// <summary>
		/// When this is false, the component keeps the values from the last update. These can stop
		/// short of the targets if the final tick's progress was below 1 or a curve does not end at
		/// 1.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldWidth = 140u, FieldName = "At end set final values")]
		private bool atEndSetFinalValues = true;

		/// <summary>
		/// Seconds since NodeExecutionStart. It is reset there and grows by deltaTime on each
		/// update.
		/// </summary>
		private float elapsedTime;

		/// <summary>
		/// These six baselines are filled in Start and are read only while blending. They are not
		/// serialized, so a copy gets them again when its own Start runs.
		/// </summary>
		private Color startColor;

		private float startIntensity;

		private float startRadius;

		private float startSoftness;

		private Color startSpecColor;

		private float startSpecPower;

		/// <summary>
		/// Stays null until Start finds the object. While it is null, Update and Finish change
		/// nothing.
		/// </summary>
		private LightHDV lightRef = null;

		public override bool SlotIn1
		{
			get
			{
				return true;
			}
		}

		public override List<LogicTransition> SlotOut1
		{
			get
			{
				return slotOut1;
			}
			set
			{
				slotOut1 = value;
			}
		}

		public override string GetHelpString()
		{
			return string.Empty;
		}

		public override void NodeExecutionStart(float timeStart, NodeSlotEnum signalINFlags, LogicHandler logic)
		{
			base.NodeExecutionStart(timeStart, signalINFlags, logic);
			elapsedTime = 0f;
			// Clearing the reference first keeps a component from an earlier run from being
			// animated if the lookup fails this time.
			lightRef = null;
			IdentifiableComponent identifiableComponent = MonoSingleton<ComponentsManager>.Instance(false).TryGetIDComponent(lightHDVObjectID);
			if (identifiableComponent != null)
			{
				lightRef = identifiableComponent.GetComponent<LightHDV>();
				// All six baselines are captured whatever the include flags say, so each enabled
				// property blends from the value it held when the node started, including values
				// an earlier run left behind.
				startColor = lightRef.LightColor;
				startIntensity = lightRef.LightIntensity;
				startRadius = lightRef.LightRadius;
				startSoftness = lightRef.LightSoftness;
				startSpecColor = lightRef.SpecularColor;
				startSpecPower = lightRef.SpecularPower;
			}
		}

		public override void NodeExecutionUpdate(float deltaTime)
		{
			base.NodeExecutionUpdate(deltaTime);
			// A negative NodeDuration turns the blending off completely.
			if (NodeDuration >= 0f && lightRef != null)
			{
				elapsedTime += deltaTime;
				// For example, with NodeDuration 4 and elapsed 3 this gives 0.75, so with the
				// default curve, softness moving from 2 to 6 reads 5. Once elapsed passes the
				// duration, the ratio stays at 1.
				float num = Mathf.Clamp01(elapsedTime / NodeDuration);
				// Every enabled property reuses the same progress value, and only its own curve
				// makes its timing differ from the others.
				if (includeColor)
				{
					lightRef.LightColor = Color.Lerp(startColor, lightColor, colorPhaseCurve.Evaluate(num));
				}
				if (includeIntensity)
				{
					lightRef.LightIntensity = Mathf.Lerp(startIntensity, lightIntensity, intensityPhaseCurve.Evaluate(num));
				}
				if (includeRadius)
				{
					lightRef.LightRadius = Mathf.Lerp(startRadius, lightRadius, radiusPhaseCurve.Evaluate(num));
				}
				if (includeSoftness)
				{
					lightRef.LightSoftness = Mathf.Lerp(startSoftness, lightSoftness, softnessPhaseCurve.Evaluate(num));
				}
				if (includeSpecularPower)
				{
					lightRef.SpecularPower = Mathf.Lerp(startSpecPower, specularPower, specularPowerPhaseCurve.Evaluate(num));
				}
				if (includeSpecularColor)
				{
					lightRef.SpecularColor = Color.Lerp(startSpecColor, specularColor, specularColorPhaseCurve.Evaluate(num));
				}
			}
		}

		public override NodeSlotEnum NodeExecutionFinish()
		{
			base.NodeExecutionFinish();
			// Only enabled properties are snapped, and it happens only when atEndSetFinalValues is
			// true and the component was found at start.
			if (lightRef != null && atEndSetFinalValues)
			{
				if (includeColor)
				{
					lightRef.LightColor = lightColor;
				}
				if (includeIntensity)
				{
					lightRef.LightIntensity = lightIntensity;
				}
				if (includeRadius)
				{
					lightRef.LightRadius = lightRadius;
				}
				if (includeSoftness)
				{
					lightRef.LightSoftness = lightSoftness;
				}
				if (includeSpecularPower)
				{
					lightRef.SpecularPower = specularPower;
				}
				if (includeSpecularColor)
				{
					lightRef.SpecularColor = specularColor;
				}
			}
			return NodeSlotEnum.S1;
		}

		public override BaseLogicNode MakeCopyOfLogicNode(Type type = null)
		{
			// Configuration fields are copied by assignment. The curves and slotOut1 are reference
			// types, so the copy shares them with this node, and runtime state is left for the
			// copy's own NodeExecutionStart.
			LightHDVAnimateParams lightHDVAnimateParams = (base.MakeCopyOfLogicNode(typeof(LightHDVAnimateParams)) as LightHDVAnimateParams);
			lightHDVAnimateParams.slotOut1 = slotOut1;
			lightHDVAnimateParams.lightHDVObjectID = lightHDVObjectID;
			lightHDVAnimateParams.includeColor = includeColor;
			lightHDVAnimateParams.lightColor = lightColor;
			lightHDVAnimateParams.colorPhaseCurve = colorPhaseCurve;
			lightHDVAnimateParams.includeIntensity = includeIntensity;
			lightHDVAnimateParams.lightIntensity = lightIntensity;
			lightHDVAnimateParams.intensityPhaseCurve = intensityPhaseCurve;
			lightHDVAnimateParams.includeRadius = includeRadius;
			lightHDVAnimateParams.lightRadius = lightRadius;
			lightHDVAnimateParams.radiusPhaseCurve = radiusPhaseCurve;
			lightHDVAnimateParams.includeSoftness = includeSoftness;
			lightHDVAnimateParams.lightSoftness = lightSoftness;
			lightHDVAnimateParams.softnessPhaseCurve = softnessPhaseCurve;
			lightHDVAnimateParams.includeSpecularPower = includeSpecularPower;
			lightHDVAnimateParams.specularPower = specularPower;
			lightHDVAnimateParams.specularPowerPhaseCurve = specularPowerPhaseCurve;
			lightHDVAnimateParams.includeSpecularColor = includeSpecularColor;
			lightHDVAnimateParams.specularColor = specularColor;
			lightHDVAnimateParams.specularColorPhaseCurve = specularColorPhaseCurve;
			lightHDVAnimateParams.atEndSetFinalValues = atEndSetFinalValues;
			return lightHDVAnimateParams;
		}
	}
}
