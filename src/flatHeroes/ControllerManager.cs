/*
 * Hooks Rewired's controller connect and disconnect events to empty handlers, and offers a static
 * helper that switches every Rewired player to a given set of map layouts. For each player, the
 * helper disables all custom controllers and all maps, then enables each named layout in the
 * "Default" category for either joystick or keyboard.
 */
using UnityEngine;
using Rewired;

namespace flatHeroes{
public class ControllerManager : MonoBehaviour 
{
	private int[] m_assignedControllers;

	private void Awake()
	{
		ReInput.ControllerConnectedEvent += OnControllerConnected;
		ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
		ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;
	}

	private void OnControllerConnected(ControllerStatusChangedEventArgs args)
	{

	}

	private void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
	{

	}
		
	private void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
	{
		
	}

	public static void SetMapsForAllRewiredPlayers(System.Collections.Generic.List<string> maps)
	{
		for(int i=0; i<ReInput.players.AllPlayers.Count; i++)
		{
			Player player = ReInput.players.AllPlayers[i];

			ControllerType defControllerType = ControllerType.Joystick;
			var controllers = player.controllers.CustomControllers;
			for (int j = 0; j < controllers.Count; j++)
			{
				player.controllers.CustomControllers[j].enabled = false;
			}

			// Keyboard maps are chosen only on desktop platforms when the player has no joystick;
			// otherwise joystick maps are used.
			if(lemon.PlatformUtils.IsDesktopPlatform() && player.controllers.joystickCount == 0)
			{
				defControllerType = ControllerType.Keyboard;
			}

			// All maps are disabled first, so only the listed layouts stay enabled; an empty list
			// leaves the player with no maps enabled.
			player.controllers.maps.SetAllMapsEnabled(false);
			for(int j=0; j<maps.Count; j++)
			{
				player.controllers.maps.SetMapsEnabled(true, defControllerType, "Default", maps[j]);
			}
		}
	}	
}
}
