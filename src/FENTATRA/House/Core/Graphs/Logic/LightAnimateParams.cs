/*
 * Animates a Unity Light, found by ObjectID, over the node's NodeDuration. Any chosen mix of
 * color, intensity and range is blended from the light's values at start toward target values,
 * each shaped by its own curve. NodeExecutionStart resolves the light and records its starting
 * values, NodeExecutionUpdate adds up time and writes the blended values each tick, and
 * NodeExecutionFinish can snap the enabled properties to their exact targets. Start has to run
 * first on each activation, because it resets the elapsed time and the lightRef that the other two
 * methods depend on.
 */
using FENTATRA.General.DesingPatterns;
using FENTATRA.House.Attributes;
using FENTATRA.House.Core;
using FENTATRA.House.Core.Managers;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FENTATRA.House.Core.Graphs.Logic
{
	[LogicNode(Name = "LightAnimateParams", CategoryName = Categories.Renderer, Height = 280f, Width = 250f, colorR = 67, colorG = 191, colorB = 154, isEventVerifer = false)]
	public class LightAnimateParams : BaseLogicNode
	{
		[SerializeField]
		private List<LogicTransition> slotOut1 = new List<LogicTransition>();

		[SerializeField, GUILogicField(GUIType = GUIType.ObjectID, Label = "Light Unity")]
		private ObjectID lightObjectID;

		/// <summary>
		/// includeColor, includeIntensity and includeRadius carry IDs 1 to 3, matching the
		/// DepedencyAND of their target and curve fields. A property whose flag is false is never
		/// written in any phase.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldWidth = 140u, FieldName = "includeColor", ID = 1u)]
		private bool includeColor;

		[SerializeField, GUILogicField(GUIType = GUIType.Color, FieldWidth = 140u, FieldName = "lightColor", DepedencyAND = 1u)]
		private Color lightColor = Color.white;

		/// <summary>
		/// Maps normalized progress 0..1 to a blend factor. The default straight line keeps the
		/// blend proportional to time, and because Color.Lerp and Mathf.Lerp clamp their factor, a
		/// curve that leaves 0..1 cannot push a value past its start or its target.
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

		/// <summary>
		/// Target for Light.range, reached when the radius curve evaluates to 1.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Float, FieldWidth = 140u, FieldName = "lightIntensity", DepedencyAND = 3u)]
		private float lightRadius = 5f;

		[SerializeField, GUILogicField(GUIType = GUIType.Curve, DepedencyAND = 3u)]
		private AnimationCurve radiusPhaseCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		/// <summary>
		/// When this is false, the light keeps whatever the last update wrote. That can fall short
		/// of the target if the final tick's progress was below 1 or the curve does not end at 1.
		/// </summary>
		[SerializeField, GUILogicField(GUIType = GUIType.Boolean, FieldWidth = 140u, FieldName = "At end set final values")]
		private bool atEndSetFinalValues = true;

		/// <summary>
		/// Seconds since NodeExecutionStart. It is reset to 0 there and advanced by deltaTime on
		/// each update.
		/// </summary>
		private float elapsedTime;

		private Color startColor;

		private float startIntensity;

		private float startRadius;

		private float startSoftness;

		private Color startSpecColor;

		private float startSpecPower;

		/// <summary>
		/// Stays null until Start finds the object. While it is null, Update and Finish leave the
		/// light alone.
		/// </summary>
		private Light lightRef = null;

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
			// Clearing the reference first keeps a light from a previous run from being animated
			// when the object cannot be found this time.
			lightRef = null;
			IdentifiableComponent identifiableComponent = MonoSingleton<ComponentsManager>.Instance(false).TryGetIDComponent(lightObjectID);
			if (identifiableComponent != null)
			{
				lightRef = identifiableComponent.GetComponent<Light>();
				// Start values are captured at this moment, so each run blends from the light's
				// current state, including values an earlier run left behind.
				startColor = lightRef.color;
				startIntensity = lightRef.intensity;
				startRadius = lightRef.range;
			}
		}

		public override void NodeExecutionUpdate(float deltaTime)
		{
			base.NodeExecutionUpdate(deltaTime);
			// A negative NodeDuration turns the blending off completely.
			if (NodeDuration >= 0f && lightRef != null)
			{
				elapsedTime += deltaTime;
				// For example, with NodeDuration 2 and elapsed 0.5 this gives 0.25, and with the
				// default curve and intensity going from 1 to 3 the light reads 1.5. Once elapsed
				// passes the duration, the ratio stays at 1.
				float num = Mathf.Clamp01(elapsedTime / NodeDuration);
				if (includeColor)
				{
					lightRef.color = Color.Lerp(startColor, lightColor, colorPhaseCurve.Evaluate(num));
				}
				if (includeIntensity)
				{
					lightRef.intensity = Mathf.Lerp(startIntensity, lightIntensity, intensityPhaseCurve.Evaluate(num));
				}
				if (includeRadius)
				{
					lightRef.range = Mathf.Lerp(startRadius, lightRadius, radiusPhaseCurve.Evaluate(num));
				}
			}
		}

		public override NodeSlotEnum NodeExecutionFinish()
		{
			base.NodeExecutionFinish();
			// The snap is independent of progress, so it also lands on the targets if the node
			// finishes early.
			if (lightRef != null && atEndSetFinalValues)
			{
				if (includeColor)
				{
					lightRef.color = lightColor;
				}
				if (includeIntensity)
				{
					lightRef.intensity = lightIntensity;
				}
				if (includeRadius)
				{
					lightRef.range = lightRadius;
				}
			}
			return NodeSlotEnum.S1;
		}

		public override BaseLogicNode MakeCopyOfLogicNode(Type type = null)
		{
			// Only configuration is copied. Runtime state such as elapsedTime and lightRef is
			// rebuilt by NodeExecutionStart, and the curves and slotOut1 are shared references.
			LightAnimateParams lightAnimateParams = (base.MakeCopyOfLogicNode(typeof(LightAnimateParams)) as LightAnimateParams);
			lightAnimateParams.slotOut1 = slotOut1;
			lightAnimateParams.lightObjectID = lightObjectID;
			lightAnimateParams.includeColor = includeColor;
			lightAnimateParams.lightColor = lightColor;
			lightAnimateParams.colorPhaseCurve = colorPhaseCurve;
			lightAnimateParams.includeIntensity = includeIntensity;
			lightAnimateParams.lightIntensity = lightIntensity;
			lightAnimateParams.intensityPhaseCurve = intensityPhaseCurve;
			lightAnimateParams.includeRadius = includeRadius;
			lightAnimateParams.lightRadius = lightRadius;
			lightAnimateParams.radiusPhaseCurve = radiusPhaseCurve;
			lightAnimateParams.atEndSetFinalValues = atEndSetFinalValues;
			return lightAnimateParams;
		}
	}
}
