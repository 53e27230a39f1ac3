using UnityEngine;
using UnityEngine.UI;

public class UiPlayMode : MonoBehaviour
{
	public Button _BtnPlayModeEasy;
	public Button _BtnPlayModeHard;

	/**
	 * 0 : playMode easy off buttonImage
	 * 1 : playMode easy onn buttion Image
	 * 2 : playMode hard off buttonImage
	 * 3 : playMode hard on buttonImage
	 * */
	public Sprite[] _ArrBtnPlayModeBg;

	/// <summary>
	/// Any mode other than 1 is drawn as hard; sprite indices follow the table above.
	/// </summary>
	public void Init() {
		int nPlayMode = ManagerGame.instance.GetPlayMode();
		if(nPlayMode == 1) {	// easy mode
			_BtnPlayModeEasy.image.sprite = _ArrBtnPlayModeBg[1];	// easy on image
			_BtnPlayModeHard.image.sprite = _ArrBtnPlayModeBg[2];	// hard off image
		} else {
			_BtnPlayModeEasy.image.sprite = _ArrBtnPlayModeBg[0];	// easy off image
			_BtnPlayModeHard.image.sprite = _ArrBtnPlayModeBg[3];	// hard on image
		}
	}

	/// <summary>
	/// Saves the mode and redraws both buttons at once.
	/// </summary>
	public void OnBtnPlayModeEasyClick() {
		ManagerGame.instance.SetPlayMode(1);
		Init();
	}

	public void OnBtnPlayModeHardClick() {
		ManagerGame.instance.SetPlayMode(2);
		Init();
	}
}
