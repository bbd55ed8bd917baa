/*
 * Shows short text messages stacked on screen, oldest on top, and takes each away after a time.
 * ShowMessage takes a pooled TextMesh, slides it in and parents it to the previous message, so the
 * stack is a chain of transforms. Update removes the top message once it is old enough, re-parents
 * the next one and animates it to the top, then shows one waiting string if there is room.
 * maxMessages limits the total number of wrapped lines, not the number of messages, and text
 * beyond it waits in m_messageQueue. The first enabled instance becomes the static instance
 * returned by Get.
 */
using UnityEngine;
using System.Collections.Generic;
using lemon;

namespace flatHeroes{
public class InGameMessageManager : MonoBehaviour {
	
	/// <summary>
	/// Set only by the first Awake; later instances stay unregistered and never run Init.
	/// </summary>
	static InGameMessageManager
		ms_instance = null;
	
	Message
		m_lastMessage;
	
	Stack<Message>
		m_messagePool;
	
	/// <summary>
	/// Messages on screen, oldest first; m_messageQueue holds text that did not fit yet.
	/// </summary>
	Queue<Message>
		m_messageList;
	Queue<string>
		m_messageQueue;
	
	/// <summary>
	/// Sum of numLines over m_messageList, checked against maxMessages.
	/// </summary>
	int m_numLinesAccumulated;
	
	public FontType fontType = FontType.OpenSansLight;
	
	public int maxMessages = 10;
	public float initPosX = 0.8f;
	public float initPosY = 0.7f;
	/// <summary>
	/// Zero or less turns off word wrapping, so every message counts as one line.
	/// </summary>
	public float maxWidth = -1;
	public Vector3 m_offsetBetweenMessages = new Vector3(0, -6.5f,0);
	public Vector3 appearOffset = new Vector3(50, 0,0);
	
	public float textSize = 0.08f;
	
	/// <summary>
	/// Added once for each line beyond the first of the previous message, so wrapped text pushes
	/// the next message further down.
	/// </summary>
	Vector3 
		m_offsetExtraPerNewLine = new Vector3(0,-7,0);
	
	public float timePerMessage = 2f;
	
	public float minTimePerMessage = 0.5f;
	
	public Transform anchorTransform;
	
	float
		m_moveInTime = 0.3f;
	
	float
		m_moveTopTime = 0.3f;
	
	public TimeMode timeMode;
	
	public bool messagesCanPush;
	
	ActionList m_moveTopAction;

	PositionInterpolation m_moveTopInterpolation;

	/// <summary>
	/// A pooled text object; appearTime is read from the clock chosen by timeMode.
	/// </summary>
	class Message{
		static int idCounter=0;
		
		public int id;
		
		public TextMesh textMesh;
		
		public float appearTime;
		
		public int numLines = 1;
		
		public Message(float size, FontType fontType){
		
			textMesh = TextObject.GenerateObject(fontType).GetComponent<TextMesh>();
			textMesh.fontSize = 50;
			textMesh.anchor = TextAnchor.UpperLeft;
			textMesh.alignment = TextAlignment.Left;
		
			textMesh.transform.localScale = Vector3.one*size;
		}

		public void Init(string text, float appearTime){
			
			// The counter is static, so ids stay unique across all messages and all reuses from
			// the pool.
			id = idCounter++;
			this.appearTime = appearTime;
			textMesh.name = "InGameMessage("+text+")";
			textMesh.color=StyleManager.Get().m_currentPalette.special;
			textMesh.text = text;
		}
		
	}
	
	
	void Awake () {
		if(ms_instance==null){
			ms_instance = this;
			
			ms_instance.Init();
		}
	}
	
	public static InGameMessageManager Get(){
		return ms_instance;
	}

	public void Init () {
		
		m_messagePool = new Stack<Message>(maxMessages);
		
		m_messageList = new Queue<Message>(maxMessages);
		m_messageQueue = new Queue<string>();
		
		m_moveTopInterpolation = new PositionInterpolation(transform, Vector3.zero, m_moveTopTime, Ease.OutBackLight);
		
		
		m_moveTopAction = new ActionList();
		m_moveTopAction.Add(m_moveTopInterpolation);
		
		m_moveTopAction.Add(new WaitAction(0.5f));
		
	
		m_moveTopAction.timeMode = timeMode;
		

		
	}
	

	
	/// <summary>
	/// Nothing is removed or added while the top-move animation runs, so the stack never shifts
	/// twice at once.
	/// </summary>
	void Update () {	
		
		if(!m_moveTopInterpolation.isActive){
			if(m_messageList.Count>0){
				Message message = m_messageList.Peek();
				
				float diffTime = CurrentTime()-message.appearTime;
				// Expires after timePerMessage. With pushing on, it can go after minTimePerMessage
				// if text is waiting or the line count is over the limit.
				if(diffTime>timePerMessage || 
				   messagesCanPush && diffTime>minTimePerMessage && 
				   (m_messageQueue.Count>0 || m_numLinesAccumulated>maxMessages)){
					
					message = m_messageList.Dequeue();
					
					m_numLinesAccumulated -= message.numLines;
					
					// The next message was parented to the one being removed; it is re-parented to
					// the anchor or this object before the removed one goes back to the pool at
					// 1000.
					if(m_messageList.Count>0){
						
						Message topMessage = m_messageList.Peek();
				
						if(anchorTransform!=null){
							topMessage.textMesh.transform.parent = anchorTransform;
					
							m_moveTopInterpolation.useLocalValues = true;
							m_moveTopInterpolation.Set(topMessage.textMesh.transform.localPosition, m_offsetBetweenMessages);
						}
						else{
							topMessage.textMesh.transform.parent = transform;
							
							m_moveTopInterpolation.useLocalValues = false;
							m_moveTopInterpolation.Set(topMessage.textMesh.transform.position, GetTopMessagePosition());
						}
						m_moveTopInterpolation.Set(topMessage.textMesh.transform);
						m_moveTopInterpolation.Execute();
					}
					
					PutMessageBackToPool(message);
				}
				
			}
			
			// Takes at most one waiting string per frame.
			if(m_messageQueue.Count>0 && m_numLinesAccumulated<maxMessages){
				string text = m_messageQueue.Dequeue();
				ShowMessage(text);
			}
		}
		
	}
	
	/// <summary>
	/// Returns every shown message to the pool and drops waiting text; a running top-move animation
	/// is not stopped.
	/// </summary>
	public void Clear(){
		
		while(m_messageList.Count>0){
			Message message = m_messageList.Dequeue();
			
			PutMessageBackToPool(message);
			
		}

		m_numLinesAccumulated = 0;
		
		m_messageQueue.Clear();
	}
	
	/// <summary>
	/// Text that arrives while the line budget is full waits in the queue and is shown later by
	/// Update.
	/// </summary>
	public void ShowMessage(string text){
		if(m_numLinesAccumulated>=maxMessages){
			m_messageQueue.Enqueue(text);
			return;
		}

		Message message = GetMessageFromPool();
		
		message.Init(text, CurrentTime());
		
		if(maxWidth>0){
			
			int numLines;
			
			StringUtils.WordWrapTextMesh(message.textMesh, text, maxWidth, true, out numLines);
			message.numLines = numLines;
		}

		Vector3 positionDiff;
	
		// With an anchor or an earlier message, the position is local to its parent. For example,
		// if the previous message wrapped to 3 lines, positionDiff is (0,-6.5,0)+(0,-7,0)*2 =
		// (0,-20.5,0), and the text slides from (50,-20.5,0) back to that point in 0.3 s.
		if( m_messageList.Count>0 || anchorTransform!=null){
			
			positionDiff = m_offsetBetweenMessages;
			if(m_lastMessage!=null){
				positionDiff += m_offsetExtraPerNewLine*(m_lastMessage.numLines-1);
			}
			
			Vector3 newPosition = positionDiff +appearOffset;
			
			if(m_messageList.Count==0){
				message.textMesh.transform.parent = anchorTransform;
			}
			else{
			
				message.textMesh.transform.parent = m_lastMessage.textMesh.transform;
			}

			
			PositionInterpolation i = new PositionInterpolation(message.textMesh.transform, newPosition, positionDiff, m_moveInTime, Ease.InOutSin);
			i.timeMode = timeMode;
			i.Execute();
			
			message.textMesh.transform.localPosition = newPosition;
		}
		else{
		
			Vector3 newPosition = GetTopMessagePosition();
			// appearOffset is scaled by textSize here because this position is in world units:
			// (50,0,0)*0.08 gives a 4-unit slide.
			Vector3 startPosition = newPosition+(appearOffset*textSize);

			message.textMesh.transform.parent = transform;
			
			PositionInterpolation i = new PositionInterpolation(message.textMesh.transform, startPosition, newPosition, m_moveInTime, Ease.InOutSin);
			i.useLocalValues = false;
			i.timeMode = timeMode;
			i.Execute();
			
			message.textMesh.transform.position = startPosition;
		
		}
		
		
			
		
		m_numLinesAccumulated += message.numLines;
		
		m_messageList.Enqueue(message);
		
		m_lastMessage = message;

		
	}
	
	
	/// <summary>
	/// Turns the initPosX/initPosY screen fractions into a world point; the z passed to
	/// ScreenToWorldPoint is a distance from the camera.
	/// </summary>
	Vector3 GetTopMessagePosition(){
		Camera camera = CameraUtils.main;
		
		float z=-camera.transform.position.z-2;
		
		return camera.ScreenToWorldPoint( new Vector3(initPosX*Screen.width, initPosY*Screen.height, z));
	}
	

	
	
	Message GetMessageFromPool(){
		if(m_messagePool.Count>0){
			Message message = m_messagePool.Pop();
			
			message.textMesh.gameObject.SetActive(true);
			
			return message;
		}
			
		return new Message(textSize, fontType);
	}
	
	
	float CurrentTime(){
		switch(timeMode){		
		case TimeMode.Game: return Time.time;
		case TimeMode.Real: return Time.realtimeSinceStartup;
		}
		
		// Reached only for a timeMode value that matches neither case.
		return Time.time;
	}
	
	void PutMessageBackToPool(Message message){

		message.textMesh.transform.position = Vector3.one*1000;
		
		message.textMesh.gameObject.SetActive(false);
		
		m_messagePool.Push(message);
	}


	/// <summary>
	/// Finishes in a single step by returning Stopped right after the message is shown.
	/// </summary>
	public class ShowMessageAction:Action{
	
		InGameMessageManager 
			m_target;
			
		string
			m_message;
		
		public	ShowMessageAction (InGameMessageManager target, string message) {
			m_target = target;
			m_message = message;
		}
		
		protected override ActionStatus Step () {
			m_target.ShowMessage(m_message);
			
			return ActionStatus.Stopped;
			
		}
	}
	
}
}
