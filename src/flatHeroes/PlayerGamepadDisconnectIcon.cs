/*
 * Component that registers handlers for Rewired's controller connected and disconnected events
 * when Unity calls Start. All three handlers have empty bodies.
 */
using UnityEngine;
using lemon;
using Rewired;

namespace flatHeroes
{
	public class PlayerGamepadDisconnectIcon : LemonObject 
	{
		public PlayerGamepadDisconnectIcon()
		{
		}

		void Start()
		{

			Rewired.ReInput.ControllerConnectedEvent += OnControllerConnected;
			Rewired.ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
		}

		void OnControllerConnected(ControllerStatusChangedEventArgs args) {
    	}
 
    	void OnControllerDisconnected(ControllerStatusChangedEventArgs args) {
    	}

    	void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args) {
    	}

	}
}
