/*
 * Starts loading ScenePlay as soon as this behaviour starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ManagerSceneProgress : MonoBehaviour
{
	void Start()
	{
		SceneManager.LoadScene("ScenePlay");
	}
}
