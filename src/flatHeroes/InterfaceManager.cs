/*
 * Decides which button-icon style (a console pad, keyboard and mouse, and so on) the interface
 * shows, and keeps every registered ButtonIcon showing it. Init sets the static instance,
 * subscribes to gamepad connect and disconnect events and picks per-platform default and fallback
 * sets. On desktop platforms each connection change recounts the pads and, through TransformToSet,
 * swaps icons: icons flagged lemonActive are animated, the others are changed at once. A set is
 * chosen from the pads only when one model family makes up more than half of them.
 */
using System.Collections.Generic;
using lemon;
using lemon.flat;
using UnityEngine;

namespace flatHeroes{

	public class InterfaceManager{
		
		public enum IconSet{
			XboxOneController,
			Xbox360Controller,
			PlayStation3Controller,
			PlayStation4Controller,
			KeyboardAndMouse,
			NintendoSwitchMainController,
			NintendoSwitchGeneric,
			Custom,
			None,
		};
	
			
		List<ButtonIcon>
			m_iconList;
	
		static InterfaceManager
			ms_instance;
		
		/// <summary>
		/// Until a set is assigned, this holds the enum's zero value, XboxOneController.
		/// </summary>
		public IconSet iconSet{get; private set;}
		
		public IconSet defaultIconSet{get; private set;}
		
		public IconSet fallBackIconSet{get; private set;}
		
		/// <summary>
		/// Static and read by DetermineIconSet, so the Joy-Con split state outlives any single
		/// instance.
		/// </summary>
		public static bool splitedJoycons=false;
	
	
		public static InterfaceManager Get(){
			return ms_instance;
		}
		
		public void Init(){
			ms_instance = this;
			
			
			m_iconList = new List<ButtonIcon>(64);
	
			GamePad.onControllerConected.Subscribe(OnControllerChanged);
			GamePad.onControllerDisconected.Subscribe(OnControllerChanged);
			
			
			switch(Application.platform){
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.WindowsEditor:
			case RuntimePlatform.LinuxPlayer:
				defaultIconSet = IconSet.KeyboardAndMouse;
				fallBackIconSet = IconSet.Xbox360Controller;
				
				break;
			default:
				defaultIconSet = InterfaceManager.IconSet.Xbox360Controller;
				fallBackIconSet =InterfaceManager.IconSet.Xbox360Controller;
				break;
			}
			
		}
		
		/// <summary>
		/// A new icon shows the current set at once, so it looks right even if the set never
		/// changes again.
		/// </summary>
		public void RegisterButton(ButtonIcon buttonIcon){
	
			buttonIcon.SetSymbol(iconSet, true);
	
			m_iconList.Add(buttonIcon);
		}
		
		public void UnRegisterButton(ButtonIcon buttonIcon){
			m_iconList.Remove(buttonIcon);
		}
	
		
		public void SetIconSet(IconSet iconSet){
			this.iconSet = iconSet;
		}
		
		public void SetIconSetDetermined(){
			SetIconSet(DetermineIconSet());
		}
	
		public bool IsGamePadIconSet(){
			// True for the six controller sets; false for KeyboardAndMouse, Custom and None.
			return iconSet==IconSet.Xbox360Controller ||iconSet==IconSet.PlayStation3Controller || iconSet==IconSet.XboxOneController || iconSet==IconSet.PlayStation4Controller || iconSet==IconSet.NintendoSwitchGeneric || iconSet==IconSet.NintendoSwitchMainController;
		}
		
		
		/// <summary>
		/// Does nothing if the set is unchanged. Switching to None records it but leaves every icon
		/// showing its old symbol.
		/// </summary>
		public void TransformToSet(IconSet iconSet){
			if(this.iconSet==iconSet)return;
			
			SetIconSet(iconSet);
	
			if(this.iconSet!=InterfaceManager.IconSet.None){
				for(int i=0;i<m_iconList.Count;i++){
					if(m_iconList[i].lemonActive)
						m_iconList[i].GenerateSwapIconAction(iconSet).Execute();
					else
						m_iconList[i].SetSymbol(iconSet, true);
				}
			}
		
		}
	
		void OnControllerChanged(lemon.Event data){
			if(PlatformUtils.IsDesktopPlatform()){
				TransformToSet(DetermineIconSet());
			}
		}
		
		void OnControllerSplited(lemon.Event data){
			if(PlatformUtils.IsDesktopPlatform()){
				TransformToSet(DetermineIconSet());
			}
			
		}
		
		void OnControllerSwitchSplited(lemon.Event data){

			splitedJoycons=true;
			TransformToSet(IconSet.NintendoSwitchGeneric);
			
			
		}
		
		void OnControllerSwitchArmed(lemon.Event data){
			
			splitedJoycons=false;
			TransformToSet(IconSet.NintendoSwitchMainController);
			
		}
		
		/// <summary>
		/// Xbox360Controller is also the result for models not listed, after an error is logged.
		/// </summary>
		public static IconSet GetIconSet(GamePad.Model model){
			switch(model){
			case GamePad.Model.DualShock3:
				return IconSet.PlayStation3Controller;
			case GamePad.Model.DualShock4:
				return IconSet.PlayStation4Controller;
			case GamePad.Model.Xbox360Wireless:
			case GamePad.Model.Xbox360Wired:
				return IconSet.Xbox360Controller;
			case GamePad.Model.XboxOne:
				return IconSet.XboxOneController;
			case GamePad.Model.SwitchArmedJoyCons:
			case GamePad.Model.SwitchProController:
				return IconSet.NintendoSwitchMainController;
			case GamePad.Model.SwitchJoyconL:
			case GamePad.Model.SwitchJoyconR:
				return IconSet.NintendoSwitchGeneric;
			
			default:
				Debug.LogError("Unrecognized gamepad model "+model);
				return IconSet.Xbox360Controller;
			}
		}
		
		/// <summary>
		/// A family wins only with a strict majority, checked in the order shown. For example, 2
		/// PS4 pads out of 3 gives 4 &gt; 3, so PlayStation4Controller is chosen. A 2-and-2 split
		/// out of 4 fails every check and gives fallBackIconSet; with no pads the default set is
		/// used.
		/// </summary>
		private IconSet DetermineIconSet(){
			if(GamePad.numGamepadsConnected<1 ){
				
				return defaultIconSet;
			}
			
			if(GamePad.numPlaystation4Gamepads*2 > GamePad.numGamepadsConnected){
				return IconSet.PlayStation4Controller;
			}
			else if(GamePad.numPlaystation3Gamepads*2 > GamePad.numGamepadsConnected){
				return IconSet.PlayStation3Controller;
			}
			else if(GamePad.numXboxOneGamepads*2 > GamePad.numGamepadsConnected){
				return IconSet.XboxOneController;
			}
			else if(GamePad.numXbox360Gamepads*2 > GamePad.numGamepadsConnected){
				return IconSet.Xbox360Controller;
			}
			else if(GamePad.numSwitchGamepads*2 > GamePad.numGamepadsConnected){
				if(splitedJoycons)
					return IconSet.NintendoSwitchGeneric;
				else return IconSet.NintendoSwitchMainController;
			}
			else{
				return fallBackIconSet;
			}
			
			
			
		}
		
		
	}

}
