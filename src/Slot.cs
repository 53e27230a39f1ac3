/*
 * Marks a board cell; _SlotNumber must equal the matching piece's _SliceNum.
 */
using UnityEngine;

public class Slot : MonoBehaviour {


	public int _SlotNumber = -1;
}
