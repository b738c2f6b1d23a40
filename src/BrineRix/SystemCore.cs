using UnityEngine;

namespace BrineRix
{
	/// <summary>
	/// Entry point to the shared systems of the scene: GPS and communications.
	/// </summary>
	public class SystemCore : MonoBehaviour
	{
		public static SystemCore Instance { get; private set; }

		public GPSlocation GPSSystem;
		public COMSystem COMSystem;

		void Awake()
		{
			Instance = this;
		}
	}
}
