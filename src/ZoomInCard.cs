/*
 * Opens a popup that lays the chosen mission's picture out as an 8 by 10 grid of tk2d slice
 * sprites in place of the main UI, and destroys those sprites and restores the main UI on close.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ZoomInCard : MonoBehaviour
{
	[Header("UI MAIN")]
	public GameObject _UI_MAIN;

	[Header("POPUP ZoomIn")]
	public GameObject _POPUP_ZoomIn;

	[Header("Prefab ZoomInSlice")]
	public GameObject _PF_ZOOM_IN_SLICE;

	[Header("Mission Atlas Array")]
	public tk2dSpriteCollectionData[] _AtlasCollections;

	// 생성된 slice 배열
	private List<GameObject>	_LstSlice;

	// 가로세로 슬롯 갯수
	private int _MAX_SLOT_COL_CNT = 8;
	private int _MAX_SLOT_ROW_CNT = 10;

	// 시작 슬롯 위치
	private float _POS_START_SLOT_X = -2.8f;
	private float _POS_START_SLOT_Y =  3.5f;

	// 시작 슬록 사이즈
	private float _SLOT_SIZE_W_H = 0.8f;

	public void InitPopup(int missionNumber) {
		_LstSlice = new List<GameObject>();

		_POPUP_ZoomIn.SetActive(true);
		_UI_MAIN.SetActive(false);

		// Integer division picks the atlas: missions 1 to 24 use collection 0, and 25 to 49 use
		// collection 1.
		int nAtlasIdx = missionNumber / 25;
		// Set on the prefab before instantiating so every clone starts with that collection.
		_PF_ZOOM_IN_SLICE.GetComponent<tk2dSprite>().Collection = _AtlasCollections[nAtlasIdx];

		int count = 0;
		for(int i = 0; i < _MAX_SLOT_ROW_CNT; i++) {
			for(int j = 0; j < _MAX_SLOT_COL_CNT; j++) {
				GameObject objSlice = Instantiate<GameObject>(_PF_ZOOM_IN_SLICE);
				objSlice.transform.SetParent(_POPUP_ZoomIn.transform);
				Vector3 pos = objSlice.transform.position;

				// Column j moves right and row i moves down by one slot, so slot j 7, i 9 sits at
				// x 2.8, y -3.7.
				pos.x = _POS_START_SLOT_X + j * _SLOT_SIZE_W_H;
				pos.y = _POS_START_SLOT_Y - i * _SLOT_SIZE_W_H;
				pos.z = -1;
				objSlice.transform.position = pos;

				// Slices are numbered row by row from 1, e.g. mission 5's first slot asks for
				// "mission_05_slice_01" and its last "mission_05_slice_80".
				string sliceName = string.Format("mission_{0:00}_slice", missionNumber) + string.Format("_{0:00}", count + 1);
				tk2dSprite sliceSprite = objSlice.GetComponent<tk2dSprite>();
				int spriteId = sliceSprite.GetSpriteIdByName(sliceName);

				sliceSprite.SetSprite(spriteId);

				count++;

				_LstSlice.Add(objSlice);
			}
		}
	}

	public void OnBtnClose() {
		for(int i = 0; i < _LstSlice.Count; i++) {
			Destroy(_LstSlice[i]);
		}

		_LstSlice.Clear();

		ManagerSceneMain.instance._IsZoomInOpen = false;

		_POPUP_ZoomIn.SetActive(false);
		_UI_MAIN.SetActive(true);
	}
}
