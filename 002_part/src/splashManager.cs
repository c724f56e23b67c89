/*
 * Declares serializable enums for startup screen stages and user-change states.
 */
using UnityEngine;

[System.Serializable]
public enum StartStatus 
{
	disclaimer,
	logo_santa,
	logo_lanlelia,
	logo_unity,
	pressa,
	loading,
	load_error,
	load_ok,
	load_stop
};

[System.Serializable]
public enum ChangeUserStatus
{
		pressa,
		loading
};
