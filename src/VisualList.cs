/*
 * Keeps an ordered list of LemonObjects and rebuilds a parallel show action and a parallel hide
 * action after each add or remove. Show first places the objects along listDirection, then
 * activates and shows them one after another. Hide hides and deactivates them in reverse order.
 * Changes to the public layout fields take effect only at the next UpdateActions.
 */
using lemon;
using System.Collections.Generic;
using UnityEngine;

public class VisualList <T> where T : LemonObject
{
	public Vector3 startPosition;
	public Vector3 listDirection;
	public float timeBetweenShowAnimations = 0.2f;
	public float timeBetweenHideAnimations = 0.1f;
	public float spaceBetweenObjects = 0.2f;

	//-------------//

	protected List<T> m_objects;
	
	private PlaceDirectionAction <T>m_placeObjects;
	private ActionParallelList m_show;
	private ActionParallelList m_hide;

	//-------------//

	public VisualList(List<T> objects)
	{
		// The caller's list is kept by reference, so outside edits change the contents without
		// rebuilding the actions.
		m_objects = objects;
		
		m_placeObjects = new PlaceDirectionAction <T>(m_objects);
		m_show = new ActionParallelList();
		m_hide = new ActionParallelList();
	}
	
	public VisualList()
	{
		m_objects = new List<T>();
		
		m_placeObjects = new PlaceDirectionAction <T>(m_objects);
		m_show = new ActionParallelList();
		m_hide = new ActionParallelList();
	}

	//-------------//

	public int Count
	{
		get
		{
			return m_objects.Count;
		}
	}

	//-------------//

	public void Add(T element)
	{
		m_objects.Add(element);

		UpdateActions();
	}


	public void Add(T element, uint index)
	{
		int actualIndex = (int)index;
		// Indexes at or past the end append: with 3 objects, index 7 inserts at 3.
		if((uint)m_objects.Count <= index)
		{
			actualIndex = m_objects.Count;
		}

		m_objects.Insert(actualIndex, element);
		UpdateActions();
	}

	//-------------//

	public void Remove(T element)
	{
		m_objects.Remove(element);

		UpdateActions();
	}

	//-------------//

	public T Get(int index)
	{
		return m_objects[index];
	}

	//-------------//

	public Action Show()
	{
		return m_show;
	}

	//-------------//

	public Action Hide()
	{
		return m_hide;
	}

	//-------------//

	public void UpdateActions()
	{
		m_show.Clear();
		m_hide.Clear();

		// Setup basic
		int numObjects = m_objects.Count;

		// Setup place action
		m_placeObjects.startPosition = startPosition;
		m_placeObjects.placeDirection = listDirection;
		m_placeObjects.spaceBetweenObjects = spaceBetweenObjects;
		m_show.Add(m_placeObjects);
		
		// Setup objects
		float showAnimationDelay = 0f;
		float hideAnimationDelay = 0f;
		// With 3 objects, shows start at 0, 0.2 and 0.4 s for objects 0, 1 and 2. Hides start at
		// 0, 0.1 and 0.2 s for objects 2, 1 and 0.
		for (int i = 0; i < numObjects; ++i)
		{
			m_show.Add(new DelayedAction(new ActivateAndShowAction(m_objects[i]), showAnimationDelay));
			showAnimationDelay += timeBetweenShowAnimations;
			
			m_hide.Add(new DelayedAction(new HideAndDeactivateAction(m_objects[numObjects - i - 1]), hideAnimationDelay));
			hideAnimationDelay += timeBetweenHideAnimations;
		}
	}
}
