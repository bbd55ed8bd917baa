// Stand-in for Rewired's ControllerStatusChangedEventArgs: what ReInput's connect/disconnect events report.
namespace Rewired
{
	public class ControllerStatusChangedEventArgs : System.EventArgs
	{
		public string name { get; }
		public int controllerId { get; }
		public ControllerType controllerType { get; }

		internal ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType)
		{
			this.name = name;
			this.controllerId = controllerId;
			this.controllerType = controllerType;
		}
	}
}
