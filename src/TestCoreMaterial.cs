/*
 * Drives shader keywords on one material through toggle methods: three independent on/off feature
 * keywords, plus two groups whose members exclude each other, for the outside light and the
 * additional point light. Awake resets the features to off and both groups to NONE, so the
 * material starts from a known state. The outside light toggles also set the linked light object's
 * type to match.
 */
using UnityEngine;
using FENTATRA.House.Core.CustomBehaviour;			// LightHDV light

public class TestCoreMaterial : MonoBehaviour {
	public Material mat;
	public LightHDV lightPos;
	public bool DETAILED = false; 
	public bool EMISSIVE = false;
	public bool GLITTERED = false;
	public void ToggleDETAILED(){
		// The returned value is the state just set, so the field follows the keyword.
		DETAILED = ToggleKeywordDetail ("DETAILED", !DETAILED);
	}
	public void ToggleEMISSIVE(){
		EMISSIVE = ToggleKeywordDetail ("EMISSIVE", !EMISSIVE);
	}
	public void ToggleGLITTERED(){
		GLITTERED = ToggleKeywordDetail ("GLITTERED", !GLITTERED);
	}
	void Awake(){
		DETAILED = ToggleKeywordDetail ("DETAILED", false);
		EMISSIVE = ToggleKeywordDetail ("EMISSIVE", false);
		GLITTERED = ToggleKeywordDetail ("GLITTERED", false);
		EnableOutsideLight (OutsideLightType._OUTSIDELIGHT_NONE);
		EnableADDLIGHT (AddLightType._ADDPOINTLIGHT_NONE);
	}
	public void Toggle_OUTSIDELIGHT_NONE(){
		EnableOutsideLight (OutsideLightType._OUTSIDELIGHT_NONE);
		lightPos.LightType = LightHDV.LightHDVType.PointLight;
	}
	public void Toggle_OUTSIDELIGHT_DIRECT(){
		EnableOutsideLight (OutsideLightType._OUTSIDELIGHT_DIRECT);
		lightPos.LightType = LightHDV.LightHDVType.OutsideLightDirectionLight;
	}
	public void Toggle_OUTSIDELIGHT_POINT(){
		EnableOutsideLight (OutsideLightType._OUTSIDELIGHT_POINT);
		lightPos.LightType = LightHDV.LightHDVType.OutsideLightPointLight;
	}
	public void Toggle_ADDLIGHT_NONE(){
		EnableADDLIGHT (AddLightType._ADDPOINTLIGHT_NONE);
	}
	public void Toggle_ADDLIGHT_FULL(){
		EnableADDLIGHT (AddLightType._ADDPOINTLIGHT_FULL);
	}
	public void Toggle_ADDLIGHT_SPECONLY(){
		EnableADDLIGHT (AddLightType._ADDPOINTLIGHT_SPECONLY);
	}

	public bool EnableOutsideLight(OutsideLightType t){
		// Disabling every member of the group before enabling one keeps exactly one keyword of the
		// group on; the enum name is used as the keyword text, so renaming an enum member changes
		// the keyword.
		mat.DisableKeyword (OutsideLightType._OUTSIDELIGHT_NONE.ToString ());					// clear the mask
		mat.DisableKeyword (OutsideLightType._OUTSIDELIGHT_POINT.ToString ());
		mat.DisableKeyword (OutsideLightType._OUTSIDELIGHT_DIRECT.ToString ());
		mat.EnableKeyword (t.ToString ());
		return true;
	}
	public bool EnableADDLIGHT(AddLightType t){
		mat.DisableKeyword (AddLightType._ADDPOINTLIGHT_NONE.ToString ());					// clear the mask
		mat.DisableKeyword (AddLightType._ADDPOINTLIGHT_FULL.ToString ());
		mat.DisableKeyword (AddLightType._ADDPOINTLIGHT_SPECONLY.ToString ());
		mat.EnableKeyword (t.ToString ());
		return true;
	}
	/// <summary>
	/// Enables or disables the keyword per v and returns v, letting callers store the result.
	/// </summary>
	public bool ToggleKeywordDetail(string keyword, bool v){
		if (v) {
			mat.EnableKeyword (keyword);
			return true;
		} 	else {
			mat.DisableKeyword (keyword);
			return false;
		}
	}

	/// <summary>
	/// Member names must match the shader keyword names, as they are passed through ToString.
	/// </summary>
	public enum AddLightType{				// list of additional lights
		_ADDPOINTLIGHT_NONE,				// NONE
		_ADDPOINTLIGHT_SPECONLY,			// SPEC only
		_ADDPOINTLIGHT_FULL,				// FULL + SPEC
	}
	public enum OutsideLightType{			// one outside light up to now
		_OUTSIDELIGHT_NONE,					// NONE
		_OUTSIDELIGHT_DIRECT,				// DIRECT light
		_OUTSIDELIGHT_POINT					// POINT light
	}
}
