/*
 * Shows a fixed toast message, passing false as the second argument, whenever Toast is called.
 */
using UnityEngine;

public class ToastExample : MonoBehaviour
{

	void Start()
	{
		
	}

	public void Toast()
	{
		ToastPlugin.ToastHelper.ShowToast("This is a Toast", false);
	}
}
