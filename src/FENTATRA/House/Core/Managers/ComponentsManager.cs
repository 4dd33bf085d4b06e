namespace FENTATRA.House.Core.Managers {
	using FENTATRA.General.DesingPatterns;
	using General.Debugging;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.SceneManagement;

	/// <summary>
	/// Class holding references of Components which are to be accessible
	/// via the Identificator (ObjectID) .
	/// 
	/// Components register themselves to the manager with specific identificator.
	/// Other components can call identificator to get reference to this component.
	/// </summary>
	public class ComponentsManager : MonoSingleton<ComponentsManager> {
		/// <summary>
		/// Scriptable data holder containing links to all ObjectIds in the game
		/// </summary>
		[SerializeField]
		private IdentificatorsDataHolder identDataHolder;
		/// <summary>
		/// The registered identifiable components, keyed by their ID.
		/// </summary>
		private Dictionary<string, IdentifiableComponent> IdentifiableComponents = new Dictionary<string, IdentifiableComponent>();
		/// <summary>
		/// Optional components are kept in a dictionary and in a list. The dictionary is used for
		/// lookup by ID, and the list is used for ordered iteration in
		/// RefreshOptimizationComponents.
		/// </summary>
		private Dictionary<string, IdentifiableOptComponent> IdentifiableOptComponents = new Dictionary<string, IdentifiableOptComponent>();
		private List<IdentifiableOptComponent> ListOfIdentifiableOptComponents = new List<IdentifiableOptComponent>();

		public IdentificatorsDataHolder IdentDataHolder {
			get {
				return identDataHolder;
			}

			set {
				identDataHolder = value;
			}
		}

		/// <summary>
		/// Every component evaluates progress before any of them applies. This lets Apply see the
		/// evaluation results of all components in the same pass.
		/// </summary>
		public void RefreshOptimizationComponents() {
			for (int i = 0; i < ListOfIdentifiableOptComponents.Count; i++) {
				ListOfIdentifiableOptComponents[i].EvaluateGameProgress();
			}

			for (int i = 0; i < ListOfIdentifiableOptComponents.Count; i++) {
				ListOfIdentifiableOptComponents[i].Apply();
			}
		}

		/// <summary>
		/// Registers the component.
		/// </summary>
		/// <returns><c>true</c>, if component was registered, <c>false</c> otherwise.</returns>
		public bool RegisterIDComponent(IdentifiableComponent component) {
			bool success = false;
			if (component != null)
				if (component.CompID != null) {
					IdentifiableComponent tmpComponent;
					// IDs are unique. A second component with an ID that is already registered is
					// rejected with a warning, and the first component stays registered.
					if (!IdentifiableComponents.TryGetValue(component.CompID.ID, out tmpComponent)) {
						IdentifiableComponents.Add(component.CompID.ID, component);
						success = true;
					} else {
						Logging.LogWarning("Failed to register component: " + component.name + " Duplicit ID:" + component.CompID.ID, 11);
					}
				}

			return success;
		}

		/// <summary>
		/// UnRegisters the ID component.
		/// </summary>
		/// <param name="component">Component.</param>
		public void UnRegisterIDComponent(IdentifiableComponent component) {
			if (component != null)
				if (component.CompID != null) {
					// Removes by ID alone, so unregistering a component that lost a duplicate-ID
					// clash removes the component that did register.
					IdentifiableComponents.Remove(component.CompID.ID);
				}
		}

		/// <summary>
		/// Tries to get ID Component.
		/// </summary>
		/// <returns>Component.</returns>
		/// <param name="identificator">Identificator.</param>
		public IdentifiableComponent TryGetIDComponent(ObjectID identificator) {
			IdentifiableComponent component = null;

			IdentifiableComponent tmpComponent;

			if (identificator != null) {
				if (IdentifiableComponents.TryGetValue(identificator.ID, out tmpComponent)) {
					component = tmpComponent;
				}
			}

			return component;
		}

		/// <summary>
		/// Tries to get the ID Component in EDITOR's environment.
		/// </summary>
		/// <returns>The ID component IN EDITOR.</returns>
		/// <param name="identificator">Identificator.</param>
		public IdentifiableComponent TryGetIDComponentINEDITOR(ObjectID identificator) {
			// Searches the active scene's hierarchy, including inactive objects, without using the
			// registry, so it also finds components that never registered.
			IdentifiableComponent component = null;
			if (identificator != null) {
				Scene currentScene = SceneManager.GetActiveScene();
				GameObject[] rootObjects = currentScene.GetRootGameObjects();

				foreach (var item in rootObjects) {
					if (component == null) {
						IdentifiableComponent[] comps = item.GetComponentsInChildren<IdentifiableComponent>(true);
						foreach (var comp in comps) {
							// Compares the ObjectID references, not their ID strings, so an equal
							// but separate ObjectID asset does not match.
							if (comp.CompID == identificator) {
								component = comp;
								break;
							}
						}
					} else {
						break;
					}
				}
			}

			return component;
		}

		/// <summary>
		/// Registers the OPTIONAL id component.
		/// </summary>
		/// <returns><c>true</c>, if iD optional component was registered, <c>false</c> otherwise.</returns>
		/// <param name="component">Component.</param>
		public bool RegisterIDOptComponent(IdentifiableOptComponent component) {
			// NUll checks
			if (component == null)
				return false;
			// A null CompID is treated as a failed registration, and nothing is logged.
			if (component.CompID == null)
				return false;

			IdentifiableOptComponent tmpComponent;
			if (!IdentifiableOptComponents.TryGetValue(component.CompID.ID, out tmpComponent)) {
				IdentifiableOptComponents.Add(component.CompID.ID, component);
				// The dictionary and the list are only updated together, so they always hold the
				// same components.
				ListOfIdentifiableOptComponents.Add(component);
				return true;
			} else {
				Logging.LogWarning("Failed to register OPT component: " + component.name + " Duplicit ID:" + component.CompID.ID, 11);
				return false;
			}
		}

		/// <summary>
		/// UnRegisters the ID OPT component.
		/// </summary>
		/// <param name="component">Component.</param>
		public void UnRegisterIDOptComponent(IdentifiableOptComponent component) {
			// NUll checks
			if (component == null)
				return;
			if (component.CompID == null)
				return;

			IdentifiableOptComponents.Remove(component.CompID.ID);
			// Removal from the list uses the component reference, so the list and the dictionary
			// stay in step.
			ListOfIdentifiableOptComponents.Remove(component);
		}

		/// <summary>
		/// Tries to get the ID OPTIONAL component.
		/// </summary>
		/// <returns>The ID opt component.</returns>
		/// <param name="identificator">Identificator.</param>
		public IdentifiableOptComponent TryGetIDOptComponent(ObjectID identificator) {
			if (identificator == null)
				return null;

			IdentifiableOptComponent tmpComponent;

			if (IdentifiableOptComponents.TryGetValue(identificator.ID, out tmpComponent))
				return tmpComponent;

			return null;
		}
	}
}
