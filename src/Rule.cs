/*
 * Holds the game's tuning values in one shared instance. Awake assigns every field not marked
 * obsolete, replacing any earlier values. Record reads PlayTime and MaxMissCount through
 * Singleton<Rule>.Instance.
 */
using UnityEngine;

public class Rule : Singleton<Rule> {
	public SecInt W;
	public SecInt H;
	public SecInt BlockSize;

	public SecFloat DropSpeed;
	public SecFloat SwapSpeed;
	public LeanTweenType DropType;

	public SecFloat Damping;
	public SecFloat DampingTime;

	public SecInt RemoveGroupCount;

	public SecFloat PlayTime;
	
	[System.Obsolete("deprecated", true)]
	public SecFloat ComboTime;

	[System.Obsolete("fever deprecated", true)]
	public SecFloat FeverTime;
	[System.Obsolete("fever deprecated", true)]
	public SecFloat FeverAddTime;
	[System.Obsolete("fever deprecated", true)]
	public SecFloat FeverPenaltyTime;
	[System.Obsolete("fever deprecated", true)]
	public SecInt FeverComboCount;
	
	public SecInt MaxMissCount;
	
	[System.Obsolete("item point deprecated", true)]
	public SecInt ItemPointPenalty;

	public SecInt ScoreLevel2;
	public SecInt ScoreLevel3;

	public SecInt BombDepth;

	public SecFloat HintTime;
	public SecFloat DisplayHintTime;
	

	void Awake()
	{
		W = 7;
		H = 8;
		BlockSize = 90;

		DropSpeed = 0.3f;
		SwapSpeed = 0.15f;
		DropType = LeanTweenType.linear;

		Damping = 5f;
		DampingTime = 0.15f;

		RemoveGroupCount = 3;

		// Base time limit, from which Record.TimeLimit subtracts 2 per level.
		PlayTime = 60f;
		
		// SetMiss cancels the combo only once the miss count exceeds this.
		MaxMissCount = 1;

		ScoreLevel2 = 200000;
		ScoreLevel3 = 500000;

		BombDepth = 2;

		HintTime = 3f;
		DisplayHintTime = 1f;

	}
}
