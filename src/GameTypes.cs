/*
 * Shared types for the battle game: the controller's turn states, delegate signatures for shot,
 * result, sinking, timer and state events, network game modes, and sound identifiers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Members list the player's turn first and the enemy's turn after it. With no explicit values,
/// each member's integer equals its declared position, so inserting one shifts every later value.
/// </summary>
public enum BATTLE_CONTROLLER_STATE
{
	WAIT_SHIPS,
	MOVE_TO_SHOOT_POS,
	PLAYER_SHOOT,
	WAIT_ENEMY_ANSWER,
	MOVE_TO_PLAYER_SHOOT_ANIMATION_POS,
	PLAY_SHOOT_ANIMATION,
	PLAYER_TURN_FINISHED,
	MOVE_TO_WATCH_ENEMY_MOVE_POS,
	WAIT_ENEMY_SHOOT,
	MOVE_TO_ENEMY_SHOOT_ANIMATION_POS,
	PLAY_ENEMY_SHOOT_ANIMATION,
	ENEMY_TURN_FINISHED
}

public delegate void BooleanEvent(bool On);

internal struct DoubleOfInts
{
	public int A;


	public int B;
}

public delegate void FloatEvent(float value);

public delegate void IntEvent(int s);

public enum NET_GAME_TYPE
{
	NO_GAME,
	LOCAL,
	QUICK,
	STEAM
}

public enum SHOOT_RESULT
{
	HIT,
	MISS
}

public delegate void ShipSinkedEvent(int hitCell, List<int> cells, int shipType, int shipVariant, int startCellId);

public delegate void ShootEvent(int cellId);

public delegate void ShootResultEvent(int cellId, SHOOT_RESULT result);

public delegate void SimpeEvent();

/// <summary>
/// Groups a sunk ship's cell list with its type, variant and start cell, the same values
/// ShipSinkedEvent passes as separate arguments.
/// </summary>
public struct SinkedShip
{
	public List<int> cells;

	public int shipType;

	public int shipVariant;

	public int startCellId;
}

public delegate void StateEvent(BATTLE_CONTROLLER_STATE value);

public delegate void StringEvent(string s);

[Serializable]
public enum SoundGroup
{
	Sound,
	Music
}

/// <summary>
/// Unity stores serialized enums by integer value, so adding members anywhere but the end remaps
/// saved sound choices.
/// </summary>
[Serializable]
public enum SoundType
{
	ButtonClickMain,
	BackgoundMusic,
	BackgoundMusicOnPlay,
	ClickOnAnimatedObject,
	ClickOnSun,
	Win,
	Lose,
	ShakeCookies,
	HitPancake,
	WrongPosition,
	RoundBeggin,
	ClickOnEnemyCell,
	BulletFly,
	EnemyShipSink,
	EnemyBulletFly,
	EnemyShakeCookies,
	EnemyCloseMiss1,
	EnemyCloseMiss1_2,
	EnemyClose2,
	EnemyClose2_2,
	EnemyHit,
	StarsAroundHead,
	MoveEyes,
	CameraToEnemyFly,
	CameraToPlayerFly,
	AvatarHappy,
	PickUpUnit,
	PlaceUnit,
	WrongPlace,
	TurningUnit,
	AutoPlaceBtn,
	AutoPositioning,
	PlayBtn
}

public delegate void TimerStartEvent(bool on, float value);
