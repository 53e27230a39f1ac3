/*
 * Gives a 2x2 easy piece the same drag-and-drop behaviour as a normal piece. Its four background
 * and four cover sprites are raised and lowered together, a release goes through CheckSlotEasy,
 * and HideCover hides all four covers after the delay. Both sprite arrays need at least four
 * entries, since each loop indexes 0 to 3.
 */
using UnityEngine;

public class SliceEasy : MonoBehaviour {

	public tk2dSprite[] _ArrSpriteBG;
	public tk2dSprite[] _ArrSpriteCover;

	private Vector3 screenPoint;
	private Vector3 offset;	
	private Vector3 _StartPos;	
	/// <summary>
	/// Holds the index of the piece's easy slot, 0 to 19, set when the pieces are created.
	/// </summary>
	public int _SliceNum = -1;

	[HideInInspector] public bool _IsMoveComplete;

	private float _FadeOutTime = 0.0f;

	public void SetIsMoveComplete(bool isComplete)
	{
		_IsMoveComplete = isComplete;
	}

	public void HideCover(float time)
	{
		_FadeOutTime = time;
		Invoke("HideCoverDelay", _FadeOutTime);
	}

	void HideCoverDelay()
	{
		for(int i = 0; i < 4; i++)
		{
			_ArrSpriteCover[i].gameObject.SetActive(false);
		}
	}

	void OnMouseDown()
	{
		if (_IsMoveComplete == true)
			return;

		_StartPos = this.transform.position;

		offset = gameObject.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,screenPoint.z));		

		for(int i = 0; i < 4; i++)
		{
			_ArrSpriteBG[i].SortingOrder += 100;
			_ArrSpriteCover[i].SortingOrder += 100;
		}
	}


	void OnMouseUp() 
	{
		if (_IsMoveComplete == true)
			return;
		
		for(int i = 0; i < 4; i++)
		{
			_ArrSpriteBG[i].SortingOrder -= 100;
			_ArrSpriteCover[i].SortingOrder -= 100;
		}

		if(ManagerScenePlayClasic.instance.CheckSlotEasy(this) == false)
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
