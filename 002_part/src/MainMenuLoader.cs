/*
 * Loads the MAINMENU scene by name when DoneButton is called.
 */
using System;
using UnityEngine;

[Serializable]
public class MainMenuLoader : MonoBehaviour
{
	public virtual void DoneButton()
	{
		Application.LoadLevel("MAINMENU");
	}

	public virtual void Main()
	{
	}
}
