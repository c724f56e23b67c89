// Stand-in for the Android runtime-permission plug-in: the user's answer is a setting (`UserGrants`, the start program's --permission).
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidPermissionCallback
{
	internal readonly Action<string> m_OnGranted, m_OnDenied;

	public AndroidPermissionCallback(Action<string> onGrantedCallback, Action<string> onDeniedCallback)
	{
		m_OnGranted = onGrantedCallback;
		m_OnDenied = onDeniedCallback;
	}
}

public static class AndroidPermissionsManager
{
	public static bool UserGrants = true;
	// What the phone has granted so far (a fresh install grants nothing).
	public static readonly HashSet<string> Granted = new HashSet<string>();

	public static bool IsPermissionGranted(string permissionName) { return Granted.Contains(permissionName); }

	public static void RequestPermission(string[] permissionNames, AndroidPermissionCallback callback)
	{
		foreach (var p in permissionNames)
		{
			Engine.Output("[permission] " + p + (UserGrants ? " granted" : " denied"));
			if (UserGrants) { Granted.Add(p); callback.m_OnGranted(p); }
			else callback.m_OnDenied(p);
		}
	}
}
