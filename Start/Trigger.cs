using UnityEngine;
using UnityEngine.Events;

namespace Start
{
	/// <summary>
	/// The host's part of Unity's event trigger: the pointer and drag events the start sends to an
	/// element (a touch button, the joystick's handle, a slider) and the handlers wired to them.
	/// </summary>
	public sealed class Trigger : MonoBehaviour
	{
		public UnityEvent pointerDown = new UnityEvent();
		public UnityEvent pointerUp = new UnityEvent();
		public UnityEvent beginDrag = new UnityEvent();
		public UnityEvent endDrag = new UnityEvent();
	}
}
