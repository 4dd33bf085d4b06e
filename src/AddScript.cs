/*
 * Turns on or off every renderer in the active scene whose object name equals the input field's
 * text, and calls the logic controller's routine that debugs all flags.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using FENTATRA.House.Core;
using FENTATRA.House.Core.Managers;
using FENTATRA.General.DesingPatterns;

public class AddScript : MonoBehaviour {
	public InputField iField;

	public void HideRenderer() {
		SetRend(false);
	}
	public void ShowRenderer()
	{
		SetRend(true);
	}
	void SetRend(bool active)
	{
		GameObject[] objs = SceneManager.GetActiveScene().GetRootGameObjects();

		foreach (GameObject obj in objs)
		{
			// Passing true includes renderers on inactive children, so hidden objects can match
			// too.
			Renderer[] renders = obj.GetComponentsInChildren<Renderer>(true);

			foreach (Renderer r in renders)
			{
				if (r.name == iField.text)
				{
					r.enabled = active;
				}
			}
		}		
	}

	public void showFlags()
	{
		LogicControllerManager.Instance(false).debugAllFlags(false);
	}
}
