	using UnityEngine;
	using static Events.GameEvents;
	using Events;

	/// <summary>
	/// Relays animation moments to the game's event system. Each public method builds one event and
	/// dispatches it, keeping no state between calls.
	/// </summary>
	public class NetReleaseDrawInEvents : MonoBehaviour {
		// Start is called before the first frame update
		void Start() {
		}

		// Update is called once per frame
		void Update() {
		}

		public void PauseNetRelease()
		{
			DispatchEvent(new SailorReleaseHandContractionEvent(SailorReleaseHandContractionEvent.TYPE));
		}

		public void Dive()
		{
			DispatchEvent(new DiveEvent(DiveEvent.TYPE));
		}

		public void ThrowFish()
		{
			DispatchEvent(new DiveEvent(ThrowFishesEvent.TYPE));
		}
	}
