/*
 * Makes one normal puzzle piece draggable. Pressing records the start position and the pointer
 * offset and lifts both sprites 100 sorting orders above the rest. Dragging keeps the grab point
 * under the pointer. Releasing lowers the order again and asks the scene manager's CheckSlot,
 * snapping back to the start on false. Once _IsMoveComplete is set, the press, drag and release
 * handlers ignore input.
 */
using UnityEngine;
using System.Collections;

public class Slice : MonoBehaviour {

	public tk2dSprite _SpriteBG;
	public tk2dSprite _SpriteCover;

	private Vector3 screenPoint;
	private Vector3 offset;	
	private Vector3 _StartPos;	
	[HideInInspector] public int _SliceNum = -1;

	[HideInInspector] public bool _IsMoveComplete;

	private float _FadeOutTime = 0.0f;

	public void SetIsMoveComplete(bool isComplete)
	{
		_IsMoveComplete = isComplete;
	}

	public void HideCover(float time)
	{
		_FadeOutTime = time;
		Invoke("HideCoverDelay", time);
	}

	void HideCoverDelay()
	{
		_SpriteCover.gameObject.SetActive(false);
	}

	IEnumerator LoopFadeOut()
	{
		float delayTime = 0.1f;
		float playTime = 0.0f;

		// Alpha rises in 0.1 second steps as 255 times the elapsed fraction, for example 127 at
		// 0.5 of a 1.0 second fade, and is set to 0 at the end. With _FadeOutTime 0 the loop runs
		// once at playTime 0 without dividing.
		byte hideValue = 0x00;
		while(playTime <= _FadeOutTime)
		{
			if (playTime > 0.0f)
			{
				hideValue = (byte) (255.0f * (playTime/_FadeOutTime));
				if (playTime >= _FadeOutTime)
				{
					hideValue = 0x00;
				}

				if (_SliceNum == 10)
					Debug.Log("hideValue:" + hideValue);
			}
			
			playTime += delayTime;

			_SpriteCover.color = new Color32(0xff, 0xff, 0xff, hideValue);
			yield return new WaitForSeconds(delayTime);



		}

		_SpriteCover.color = new Color32(0xff, 0xff, 0xff, 0x00);
	}

	void OnMouseDown()
	{
		if (_IsMoveComplete == true)
			return;

		_StartPos = this.transform.position;

		offset = gameObject.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,screenPoint.z));		

		_SpriteBG.SortingOrder += 100;
		_SpriteCover.SortingOrder += 100;
	}


	void OnMouseUp() 
	{
		if (_IsMoveComplete == true)
			return;

		_SpriteBG.SortingOrder -= 100;
		_SpriteCover.SortingOrder -= 100;

		if(ManagerScenePlayClasic.instance.CheckSlot(this) == false)
		{	
			this.transform.position = _StartPos;
		}
	}

	void OnMouseDrag()
	{
		if (_IsMoveComplete == true)
			return;

		Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
		Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + offset;
		transform.position = curPosition;
	}
}
