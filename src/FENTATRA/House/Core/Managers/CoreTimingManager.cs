#pragma warning disable 0114
namespace FENTATRA.House.Core.Managers
{
	using FENTATRA.General.Debugging;
	using General.DesingPatterns;
	using System.Collections.Generic;
	using System;

	/// <summary>
	/// UPDATE cycle management
	/// This class is supposedly additional Update calling loop
	/// 
	/// Basically you dont need to have Update() methods in each MonoBehaviour script
	/// , of which you do not need to "monitor" the status every frame.
	///  => Instead, register such script to this Manager,
	///     implement IUpdatedFromCoreTiming 
	///     to path the values and it will update
	///     each frame it's state from this manager in specific order
	///     
	/// 
	/// !!NOTE: ITS ABLISOHULY NECCESARY TO DEREGISTER IT BEFORE OBJ GET'S DESTROYED IN SCENE
	/// </summary>
	public class CoreTimingManager : MonoSingleton<CoreTimingManager> {
		private enum UpdateType {
			Update,
			LateUpdate
		}

		/// <summary>
		/// The numeric values set the update order: lower values update earlier each frame.
		/// </summary>
		public enum CoreTimingPriorityTableUpdate {
			CameraManager = 1,
			StageManager = 2,
			LogicHandlers = 3,
		}

		List<int> coreTimingPriorityTableCached;

		private List<int> CoreTimingPriorityTableCached {
			get {
				if (coreTimingPriorityTableCached == null) {
					coreTimingPriorityTableCached = new List<int>();
					// Enum.GetValues returns values sorted by their numeric value, so the cached
					// list is already in priority order.
					foreach (var item in Enum.GetValues(typeof(CoreTimingPriorityTableUpdate))) {
						coreTimingPriorityTableCached.Add((int)item);
					}
				}
				return coreTimingPriorityTableCached;
			}
		}

		// Private table
		private Dictionary<int, List<IUpdatedFromCoreTiming>> table = new Dictionary<int, List<IUpdatedFromCoreTiming>>();

		/// <summary>
		/// Init
		/// </summary>
		public override void Init() {
			// One list is created per priority. Register depends on these lists already existing.
			base.Init();

			foreach (var item in CoreTimingPriorityTableCached) {
				table.Add(item, new List<IUpdatedFromCoreTiming>());
			}
		}

		/// <summary>
		/// Called from Monobehaviour Update method
		/// </summary>
		public override void Update() {
			base.Update();

			ExecuteUpdate(UpdateType.Update);
		}

		/// <summary>
		/// Called from Monobehaviour LateUpdate method
		/// </summary>
		public override void LateUpdate() {
			base.LateUpdate();

			ExecuteUpdate(UpdateType.LateUpdate);
		}

		/// <summary>
		/// Register new MonoBehaviour script
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="order"></param>
		public void Register(IUpdatedFromCoreTiming obj, CoreTimingPriorityTableUpdate order) {
			if (obj == null) {
				Logging.LogError("Registering empty object for Core Timing !", 11);
				return;
			}

			List<IUpdatedFromCoreTiming> list;
			table.TryGetValue((int)order, out list);
			// The list exists only after Init has run, and Register does not check for duplicates.
			// Registering the same object twice calls its updates twice per frame.
			list.Add(obj);
		}

		private void ExecuteUpdate(UpdateType ut) {
			foreach (var item in CoreTimingPriorityTableCached) {
				List<IUpdatedFromCoreTiming> list;
				if (table.TryGetValue(item, out list)) {
					// Within one priority, objects are updated in the order they were registered.
					for (int i = 0; i < list.Count; i++) {
						if (ut == UpdateType.Update) {
							list[i].CoreTimingUpdate();
						} else if (ut == UpdateType.LateUpdate) {
							list[i].CoreTimingLateUpdate();
						}
					}
				}
			}
		}
	}
}
