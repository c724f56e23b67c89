/*
 * Shared serializable enums for levels, characters, scenes, challenges, tutorial steps, cars,
 * menus and map settings. Unity stores enum fields as their integer values, so inserting or
 * reordering members changes what already-saved fields mean.
 */
using UnityEngine;

[System.Serializable]
public enum LEVEL
{
	/// <summary>
	/// Members count up from zero, so Tutorial is 3.
	/// </summary>
	One = 0, 
	Two, 
	Three,
	Tutorial,
};//ENUM

[System.Serializable]
public enum CHARACTERS
{
	Lella,
	Olga,
	Angelo,
	Edoardo,
	Valerio,
	Jacky,
	Cecchini,
	Lenzi,
	Benny,
	Duccio,
	Loic,
	Lorenza,
	Giovanni,
	Hippie
};//ENUM

[System.Serializable]
public enum SCENES
{
	/// <summary>
	/// Default takes 0, so the real scenes run from 1 (Olga1_s1) to 7 (Tutorial_s7).
	/// </summary>
	Default = 0,
	Olga1_s1,
	Olga2_s2,
	Olga3_s3,
	Angelo1_s4,
	Angelo2_s5,
	Eduardo1_s6,
	Tutorial_s7
};//ENUM

[System.Serializable]
public enum CHALLENGES
{
	Default = -1,	// no debug override; -1 so the others keep their challenge numbers
	/// <summary>
	/// Starting at 0 makes each C-number prefix match its value, so C1_Dialogue is 1 and
	/// C9_HospitalStop is 9.
	/// </summary>
	C0_Tutorial = 0,
	C1_Dialogue,
	C2_AvoidAccidents,
	C3_RaceDuel,
	C4_TimeTrial,
	C5_TailCar,
	C6_RobberyStop,
	C7_PoliceChase,
	C8_BigRace,
	C9_HospitalStop
};//ENUM


[System.Serializable]
public enum TutorialStatus
{
	/// <summary>
	/// The steps count up from 0 in declaration order; the Reminder steps follow IntroCredits.
	/// </summary>
	Start,
	ChangeLaneLeft,
	ChangeLaneRight,
	WaitForTobacco,
	StopTobacco,
	ChangeDialogue,
	SelectDialogue,
	ChangeDialogue2,
	SelectDialogue2,
	EndTutorial,
	IntroCredits,
	Reminder,
	ReminderChangeDialogue,
	ReminderChangeLaneLeft,
	EndReminder,
};//ENUM

[System.Serializable]
public enum CARS
{
	LanciaStratos = 0,
	LanciaAurelia,
	Fiat127,
	CitroenSM,
	Datsun240z,
	LotusEsprit,
	FordCapri,
	Renault4GTL,
	Citroen2cv,
	VolkswagenTransporter,
	InnocentiMini,
	PiaggioApe,
	/// <summary>
	/// Police is 12, after the twelve named models.
	/// </summary>
	Police
};//ENUM

[System.Serializable]
public enum CarSoundType
{
	Large = 0,
	Medium,
	Small,
	Sporty
};//ENUM

[System.Serializable]
public enum DECORATIONTYPES
{
	is3D = 0,
	is2D,
	isBillboard
};//ENUM

[System.Serializable]
public enum GameMode
{
	normal = 0,
	night
};//ENUM

[System.Serializable]
public enum LOCATIONS
{
	Rome_l0 = 0,
	Civitavecchia_l1,
	Bracciano_l2,
	Piombino_l3,
	Siena_l4,
	Viareggio_l5,
	/// <summary>
	/// All_l6 is 6, the value after the six single locations.
	/// </summary>
	All_l6
};//ENUM

[System.Serializable]
public enum MenuStatus
{
	mainmenu = 0,
	startgame,
	options,
	howtoplay,
	confirmexit,
	confirmerase,
	confirmoptions,
	credits
};//ENUM

[System.Serializable]
public enum TERRAINTYPES
{
	isGround = 0,
	isWater
};//ENUM

[System.Serializable]
public enum WheelspediaEntryType
{
	All = 0,
	Places,
	People,
	Events,
	Other,
	/// <summary>
	/// As the last member, Count is 5, which is the number of entry types declared before it.
	/// </summary>
	Count
};//ENUM
