/*
 * Contract for selectable UI controls that adds a look for the disabled and highlighted state,
 * four flags that switch automatic navigation on per direction, and a CancelEvent, with cancel
 * input arriving through ICancelHandler.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Rewired.UI.ControlMapper
{
	public interface ICustomSelectable : ICancelHandler, IEventSystemHandler
	{
		Sprite disabledHighlightedSprite { get; set; }

		Color disabledHighlightedColor { get; set; }

		string disabledHighlightedTrigger { get; set; }

		bool autoNavUp { get; set; }

		bool autoNavDown { get; set; }

		bool autoNavLeft { get; set; }

		bool autoNavRight { get; set; }

		event UnityAction CancelEvent;
	}
}
