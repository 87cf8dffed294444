/*
 * Persists settings and statistics in PlayerPrefs under fixed string keys, some suffixed with a
 * difficulty index 0–4, and tracks the running session in static fields. A session is expected to
 * call GameStarted first, then PathRun for each attempt, LevelDone on a solve, and LevelWrong,
 * MissingButton or ColorMismatch on failures. It ends with GameDone, which scores endless play and
 * submits leaderboards. Achievements are stored as event flags keyed by the enum's integer value,
 * and the enums and their string arrays are parallel, so their order must stay in step.
 */
using UnityEngine;
using System.Collections.Generic;

public static class DataManager
{
	
	public static int LastVersion
	{
		get
		{
			return PlayerPrefs.GetInt("LastVersion", 0);
		}
		set
		{
			PlayerPrefs.SetInt("LastVersion", value);
		}
	}
	
	/// <summary>
	/// PlayerPrefs has no bool type, so this and the switches below are stored as 1 or 0. A missing
	/// key reads as 1, so each option starts enabled.
	/// </summary>
	public static bool CursorParticles
	{
		get
		{
			return PlayerPrefs.GetInt("CursorParticles", 1) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("CursorParticles", value ? 1 : 0);
		}
	}
	
	public static bool ParticleEffects
	{
		get
		{
			return PlayerPrefs.GetInt("ParticleEffects", 1) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("ParticleEffects", value ? 1 : 0);
		}
	}
	
	public static bool Music
	{
		get
		{
			return PlayerPrefs.GetInt("Music", 1) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("Music", value ? 1 : 0);
		}
	}
	
	public static bool Hints
	{
		get
		{
			return PlayerPrefs.GetInt("Hints", 1) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("Hints", value ? 1 : 0);
		}
	}
	
	public static int LastLevel
	{
		get
		{
			return PlayerPrefs.GetInt("LastLevel", 0);
		}
		set
		{
			PlayerPrefs.SetInt("LastLevel", value);
		}
	}
	
	public static int LatestLevel
	{
		get
		{
			return PlayerPrefs.GetInt("LatestLevel", 0);
		}
		// The setter never lowers the stored value: it writes the larger of the current and new
		// values, so assigning 3 after 7 leaves 7.
		set
		{
			PlayerPrefs.SetInt("LatestLevel", Mathf.Max(LatestLevel, value));
		}
	}
	
	public static int TotalLevels
	{
		get
		{
			return PlayerPrefs.GetInt("TotalLevels", 0);
		}
		set
		{
			PlayerPrefs.SetInt("TotalLevels", value);
		}
	}
		
	public static int TotalTries
	{
		get
		{
			return PlayerPrefs.GetInt("TotalTries", 0);
		}
		set
		{
			PlayerPrefs.SetInt("TotalTries", value);
		}
	}
	
	public static float TotalPercentage 
	{
		// With no tries yet, the float division 0/0 gives NaN rather than throwing.
		get
		{
			return (float)TotalLevels / (float)TotalTries;
		}
	}
	
	public static int DraggedButtons
	{
		get
		{
			return PlayerPrefs.GetInt("DraggedButtons", 0);
		}
		set
		{
			PlayerPrefs.SetInt("DraggedButtons", value);
		}
	}
	
	public static float SumOfAllResults
	{
		get
		{
			return PlayerPrefs.GetFloat("SumOfAllResults", 0);
		}
		// Stored with SetFloat, so unlike the int counters it keeps a fractional total.
		set
		{
			PlayerPrefs.SetFloat("SumOfAllResults", value );
		}
	}
	
	/// <summary>
	/// Per-difficulty keys append the number to the name, e.g. difficulty 2 reads
	/// TotalEndlessLevels2. Any int is accepted, and a never-written key reads 0.
	/// </summary>
	public static int GetTotalEndlessLevels(int difficulty)
	{
		return PlayerPrefs.GetInt("TotalEndlessLevels"+difficulty, 0);
	}
	
	public static void SetTotalEndlessLevels(int val, int difficulty)
	{
		PlayerPrefs.SetInt("TotalEndlessLevels"+difficulty, val);
	}
	
	public static int GetTotalEndlessTries(int difficulty)
	{
		return PlayerPrefs.GetInt("TotalEndlessTries"+difficulty, 0);
	}
	
	public static void SetTotalEndlessTries(int val, int difficulty)
	{
		PlayerPrefs.SetInt("TotalEndlessTries"+difficulty, val);
	}
	
	public static int GetTotalEndlessScore(int difficulty)
	{
		return PlayerPrefs.GetInt("TotalEndlessScore"+difficulty, 0);
	}
	
	public static void SetTotalEndlessScore(int val, int difficulty)
	{
		PlayerPrefs.SetInt("TotalEndlessScore"+difficulty, val);
	}
	
	/// <summary>
	/// Sums difficulties 0 through 4. The fixed bound matches the five per-difficulty board and
	/// achievement entries.
	/// </summary>
	public static int GetTotalEndlessScore()
	{
		int val = 0;
		for(int i = 0; i < 5; i++)
			val += GetTotalEndlessScore(i);
		return val;
	}
	
	public static int GetTotalEndlessLevels()
	{
		int val = 0;
		for(int i = 0; i < 5; i++)
			val += GetTotalEndlessLevels(i);
		return val;
	}
	
	public static int GetTotalEndlessTries()
	{
		int val = 0;
		for(int i = 0; i < 5; i++)
			val += GetTotalEndlessTries(i);
		return val;
	}
	
	/// <summary>
	/// Solve rate for one difficulty; 0 tries and 0 levels give NaN.
	/// </summary>
	public static float GetTotalEndlessPercent(int difficulty)
	{
		return (float)GetTotalEndlessLevels(difficulty) / (float)GetTotalEndlessTries(difficulty);
	}
	
	public static float GetTotalEndlessPercent()
	{
		return (float)GetTotalEndlessLevels() / (float)GetTotalEndlessTries();
	}

	public static int GetMaxEndlessLevels(int difficulty)
	{
		return PlayerPrefs.GetInt("MaxEndlessLevels"+difficulty, 0);
	}
	
	public static void SetMaxEndlessLevels(int val, int difficulty)
	{
		PlayerPrefs.SetInt("MaxEndlessLevels"+difficulty, val);
	}
	
	public static int GetMaxEndlessTries(int difficulty)
	{
		return PlayerPrefs.GetInt("MaxEndlessTries"+difficulty, 0);
	}
	
	public static void SetMaxEndlessTries(int val, int difficulty)
	{
		PlayerPrefs.SetInt("MaxEndlessTries"+difficulty, val);
	}
	
	public static int GetMaxEndlessScore(int difficulty)
	{
		return PlayerPrefs.GetInt("MaxEndlessScore"+difficulty, 0);
	}
	
	public static void SetMaxEndlessScore(int val, int difficulty)
	{
		PlayerPrefs.SetInt("MaxEndlessScore"+difficulty, val);
	}
	
	/// <summary>
	/// Uses the levels and tries that GameDone stores together with the best endless score, so it
	/// describes that single game, not all play.
	/// </summary>
	public static float GetMaxEndlessPercent(int difficulty)
	{
		return (float)GetMaxEndlessLevels(difficulty) / (float)GetMaxEndlessTries(difficulty);
	}
	
	public static int GetMaxArcadeLevels(int difficulty)
	{
		return PlayerPrefs.GetInt("MaxArcadeLevels"+difficulty, 0);
	}
	
	/// <summary>
	/// The argument order here is (difficulty, val), the reverse of the endless setters.
	/// </summary>
	public static void SetMaxArcadeLevels(int difficulty, int val)
	{
		PlayerPrefs.SetInt("MaxArcadeLevels"+difficulty, val);
	}
	
	public static int GetTotalArcadeLevels(int difficulty)
	{
		return PlayerPrefs.GetInt("TotalArcadeLevels"+difficulty, 0);
	}
	
	public static void SetTotalArcadeLevels(int difficulty, int val)
	{
		PlayerPrefs.SetInt("TotalArcadeLevels"+difficulty, val);
	}
	
	public static int GetTotalArcadeLevels()
	{
		int result = 0;
		for(int i = 0; i < 5; i++)
			result += GetTotalArcadeLevels(i);
		return result;
	}
	
	/// <summary>
	/// Weights difficulty i by (i+1)^2 and counts the best run 100 times as much as a cumulative
	/// solve. Example: difficulty 2 with 10 total and a best of 5 adds 10*9 + 5*9*100 = 4590. Each
	/// term is truncated to int separately.
	/// </summary>
	public static int GetArcadeOverallScore()
	{
		int result = 0;
		for(int i = 0; i < 5; i++)
			result += (int)((float)GetTotalArcadeLevels(i) * Mathf.Pow(i+1, 2));
			
		for(int i = 0; i < 5; i++)
			result += (int)((float)GetMaxArcadeLevels(i) * Mathf.Pow(i+1, 2) * 100);	
		
		return result;
	}
	
	/// <summary>
	/// Indexed by Boards: each entry must sit at the same position as its enum member and its
	/// BoardNames entry, with null at TERMINATOR.
	/// </summary>
	public static string[] GPSBoards = new string[]
		{
			"YOUR_LEADERBOARD_ID_TOTAL_ARCADE_SCORE", //BOARD_TOTAL_ARCADE_SCORE,
			"YOUR_LEADERBOARD_ID_TOTAL_ENDLESS_SCORE", //BOARD_TOTAL_ENDLESS_SCORE,
			"YOUR_LEADERBOARD_ID_CASUAL_PROGRESS", //BOARD_CASUAL_PROGRESS,
			"YOUR_LEADERBOARD_ID_ACHIEVEMENTS", //BOARD_ACHIEVEMENTS,
			"YOUR_LEADERBOARD_ID_TOTAL_LEVELS_SOLVED", //BOARD_TOTAL_LEVELS_SOLVED
			"", //BOARD_TOTAL_TRIES
			"YOUR_LEADERBOARD_ID_OVERALL_RATIO", //BOARD_OVERALL_RATIO
			"YOUR_LEADERBOARD_ID_TOTAL_BUTTON_DRAGS", //TOTAL_BUTTON_DRAGS
			"", //BOARD_SUM_OF_ALL_RESULTS
			"YOUR_LEADERBOARD_ID_ARCADE_EASIEST_MAX", //ARCADE_EASIEST_MAX
			"YOUR_LEADERBOARD_ID_ARCADE_EASY_MAX", //ARCADE_EASY_MAX
			"YOUR_LEADERBOARD_ID_ARCADE_MEDIUM_MAX", //ARCADE_MEDIUM_MAX
			"YOUR_LEADERBOARD_ID_ARCADE_HARD_MAX", //ARCADE_HARD_MAX
			"YOUR_LEADERBOARD_ID_ARCADE_HARDEST_MAX", //ARCADE_HARDEST_MAX
			"YOUR_LEADERBOARD_ID_ENDLESS_EASIEST_MAX", //ENDLESS_EASIEST_MAX
			"YOUR_LEADERBOARD_ID_ENDLESS_EASY_MAX", //ENDLESS_EASY_MAX
			"YOUR_LEADERBOARD_ID_ENDLESS_MEDIUM_MAX", //ENDLESS_MEDIUM_MAX
			"YOUR_LEADERBOARD_ID_ENDLESS_HARD_MAX", //ENDLESS_HARD_MAX
			"YOUR_LEADERBOARD_ID_ENDLESS_HARDEST_MAX", //ENDLESS_HARDEST_MAX
			null, //TERMINATOR
		};
		
	public static string[] BoardNames = new string[]
		{
			"Total Arcade Score",
			"Endless Total Score",
			"Casual Progress",
			"Achievements",
			"Total Levels Solved",
			"Total Tries",
			"Overall Ratio",
			"Total Button Drags",
			"Sum of all results",
			"Arcade Easiest HighScore",
			"Arcade Easy HighScore",
			"Arcade Medium HighScore",
			"Arcade Hard HighScore",
			"Arcade Hardest HighScore",
			"Endless Easiest HighScore",
			"Endless Easy HighScore",
			"Endless Medium HighScore",
			"Endless Hard HighScore",
			"Endless Hardest HighScore",
			null,
		};
		
	/// <summary>
	/// Member order is the index into GPSBoards and BoardNames. GameDone adds a difficulty to
	/// EndlessEasiest, so the five Endless members must stay consecutive in difficulty order, and
	/// likewise the Arcade ones.
	/// </summary>
	public enum Boards
	{
		TotalArcadeScore,
		TotalEndlessScore,
		CasualProgress,
		Achievements,
		TotalLevelsSolved,
		TotalTries,
		OverallRatio,
		TotalButtonDrags,
		SumOfAllResults,
		ArcadeEasiest,
		ArcadeEasy,
		ArcadeMedium,
		ArcadeHard,
		ArcadeHardest,
		EndlessEasiest,
		EndlessEasy,
		EndlessMedium,
		EndlessHard,
		EndlessHardest, 
		TERMINATOR
	}
		
	public static void SubmitMiscStats()
	{
		SocialSystem.SubmitBoard(Boards.TotalLevelsSolved, TotalLevels);
		SocialSystem.SubmitBoard(Boards.TotalTries, TotalTries);
		// The ratio is scaled to a percentage, so 30 solves over 40 tries submits 75.
		SocialSystem.SubmitBoard(Boards.OverallRatio, TotalPercentage * 100);
		SocialSystem.SubmitBoard(Boards.TotalButtonDrags, DraggedButtons);
		SocialSystem.SubmitBoard(Boards.SumOfAllResults, SumOfAllResults);
		SocialSystem.SubmitBoard(Boards.CasualProgress, LatestLevel);
		
		// Counts owned achievements by probing every stored flag below TERMINATOR, so a member
		// added before TERMINATOR is included automatically.
		int achievements = 0;
		for(int i = 0; i < (int)Achievements.TERMINATOR; i++)
			if(HasAchievement((Achievements)i))
				achievements++;
		SocialSystem.SubmitBoard(Boards.Achievements, achievements);
	}
	
	/// <summary>
	/// Parallel to the Achievements enum by position, with null at TERMINATOR.
	/// </summary>
	public static string[] GPSAchievements = new string[]
		{
			"YOUR_ACHIEVEMENT_ID_FIRST_LECTURE", //FirstLecture
			"YOUR_ACHIEVEMENT_ID_RECYCLING", //Recylcing
			"YOUR_ACHIEVEMENT_ID_SWAP_MASTER", //SwapMaster
			"YOUR_ACHIEVEMENT_ID_EARLY_BIRD", //EarlyBird
			"YOUR_ACHIEVEMENT_ID_STUBBORN", //Stubborn
			"YOUR_ACHIEVEMENT_ID_COLORBLIND", //Colorblind
			"YOUR_ACHIEVEMENT_ID_INSANITY", //Insanity
			"YOUR_ACHIEVEMENT_ID_CHEATER", //Cheater
			"YOUR_ACHIEVEMENT_ID_REHABILITATED_CHEATER", //RehabilitatedCheater
			"YOUR_ACHIEVEMENT_ID_PENTIUM", //Pentium
			"YOUR_ACHIEVEMENT_ID_ZEN_MATH", //ZENmath
			"YOUR_ACHIEVEMENT_ID_ROOKIE", //Rookie
			"YOUR_ACHIEVEMENT_ID_SOPHOMORE", //Sophomore
			"YOUR_ACHIEVEMENT_ID_MAINSTREAM_MATH", //MainstreamMath
			"YOUR_ACHIEVEMENT_ID_OVERACHIEVER", //Overachiever
			"YOUR_ACHIEVEMENT_ID_MATH_BRAIN", //MathBrain
			"YOUR_ACHIEVEMENT_ID_STRETCHING_NUMBERS", //StretchingNumbers
			"YOUR_ACHIEVEMENT_ID_BRAINDIO", //Braindio
			"YOUR_ACHIEVEMENT_ID_ADHD_CURE", //ADHDcure
			"YOUR_ACHIEVEMENT_ID_MATHDICCTED", //Mathdiccted
			"YOUR_ACHIEVEMENT_ID_NUM1_FAN", //Num1Fan
			"YOUR_ACHIEVEMENT_ID_RULE_SHEEP", //RuleSheep
			"YOUR_ACHIEVEMENT_ID_HUMAN_DECALCULATOR", //HumanDecalculator
			"YOUR_ACHIEVEMENT_ID_PIECE_OF_ADDITION", //PieceOfAddition
			"YOUR_ACHIEVEMENT_ID_POTATO_NUMBER", //PotatoNumber
			"YOUR_ACHIEVEMENT_ID_DECALC_KNIGHT", //DecalcKnight
			"YOUR_ACHIEVEMENT_ID_MATHFULL", //MathFull
			"YOUR_ACHIEVEMENT_ID_THE_MATHER", //TheMather
			"YOUR_ACHIEVEMENT_ID_QUESTION_MARK", //QuestionMark
			null, //TERMINATOR
		};
		
	/// <summary>
	/// Title and description pairs that Achievement reads with the enum value as index. Inserting a
	/// row shifts the text of every later achievement.
	/// </summary>
	public static string[][] AchievementText = new string[][]
		{
			new string[]{"First Lesson", "Complete first 5 levels"},
			new string[]{"Recyling", "Complete first 5 levels that use waypoints more than once"},
			new string[]{"The SwapMaster", "Complete all levels with button swapping buttons"},
			new string[]{"Early Bird", "Complete all 50 levels in the first release of the game"},
			new string[]{"Stubborn", "Show complete and utter disregard to game mechanics"},
			new string[]{"Colorblind", "Refuse to accept game's racist color separation of the buttons"},
			new string[]{"Insanity", "Doing the same thing over and over and expecting different results"},
			new string[]{"Cheater", "Cheat in one of the first 15 levels"},
			new string[]{"Rehabilitated Cheater", "Complete all of the first 15 levels the right way after cheating"},
			new string[]{"Pentium", "Don't solve the levels... Guess."},
			new string[]{"ZEN math", "Do math by not doing math"},
			new string[]{"Rookie", "Solve 25 levels on easiest in Casual Endless"},
			new string[]{"Sophomore", "Solve 25 levels on easy in Casual Endless"},
			new string[]{"Mainstream Math", "Solve 25 levels on normal in Casual Endless"},
			new string[]{"Overachiever", "Solve 25 levels on hard in Casual Endless"},
			new string[]{"MathBrain", "Solve 25 levels on hardest in Casual Endless"},
			new string[]{"Stretching numbers", "Get 5,000 points in Casual Endless"},
			new string[]{"Braindio", "Get 25,000 points in Casual Endless"},
			new string[]{"ADHD cure", "Get 50,000 points in Casual Endless"},
			new string[]{"Mathdiccted", "Get 100,000 points in Casual Endless"},
			new string[]{"#1 fan", "Get 10,000,000 points in total in Casual Endless"},
			new string[]{"Rule Sheep", "Don't try to deviate to anything you haven't been told"},
			new string[]{"Human DeCalculator", "Solve 10 levels in 1 minute and 30 seconds in Endless mode"},
			new string[]{"Piece of Addition", "Achieve highscore of at least 30 levels in Arcade Easiest"},
			new string[]{"Potato Number", "Achieve highscore of at least 30 levels in Arcade Easy"},
			new string[]{"DeCalc Knight", "Achieve highscore of at least 30 levels in Arcade Medium"},
			new string[]{"Mathfull", "Achieve highscore of at least 30 levels in Arcade Hard"},
			new string[]{"The Mather", "Achieve highscore of at least 30 levels in Arcade Hardest"},
			new string[]{"???", "That's not supposed to be there!"},
			null,
		};
		
	/// <summary>
	/// The integer value is part of the saved key, so reordering or inserting members remaps
	/// achievements players have already earned. LevelDone adds a difficulty to Endless_Rookie, so
	/// Rookie through MathBrain must stay consecutive.
	/// </summary>
	public enum Achievements
	{
		Progress_FirstLecture,
		Progress_Recyling,
		Progress_TheSwapMaster,
		Progress_EarlyBird,
		
		Special_Stubborn,
		Special_Colorblind,
		Special_Insanity,
		Special_Cheater,
		Special_RehabilitatedCheater,
		Special_Pentium,
		Special_ZENmath,
		
		Endless_Rookie,
		Endless_Sophomore,
		Endless_MainstreamAlgebra,
		Endless_Overachiever,
		Endless_MathBrain,
		Endless_StretchingNumbers,
		Endless_Braindio,
		Endless_ADHDcure,
		Endless_Mathdiccted,
		Special_Num1Fan,
		Special_Sheep,
		Special_HumanDecalculator,
		
		Arcade_PieceOfAddition,
		Arcade_PotatoNumber,
		Arcade_DeCalcKnight,
		Arcade_Mathfull,
		Arcade_TheMather,
		
		Special_QuestionMark,
	
		TERMINATOR
	}
	
	/// <summary>
	/// Session state that GameStarted resets and GameDone reads to compute the endless score.
	/// </summary>
	private static int currentDifficulty = 0;
	private static int currentLevels = 0;
	private static int currentTries = 0;
	private static int totalButtons = 0;
	
	/// <summary>
	/// Time.time stamps of recent endless solves, pruned to the last 90 seconds for the
	/// HumanDecalculator check.
	/// </summary>
	private static List<float> levelSolveTimes = new List<float>();
	/// <summary>
	/// Previous result passed to LevelWrong, used to detect an identical repeat.
	/// </summary>
	private static string lastWrongResult = "---";
	/// <summary>
	/// One slot per Count member, indexed by its int value. It is zeroed by GameStarted, LevelDone
	/// and GameDone, so each count covers a single level.
	/// </summary>
	private static int[] counters = new int[(int)Count.TERMINATOR];
	/// <summary>
	/// Distinct wrong results, each with the Time.time it was first seen; entries are pruned after
	/// 60 seconds.
	/// </summary>
	private static Dictionary<string,float> wrongResults = new Dictionary<string, float>();
	
	private enum Count
	{
		wrongResults,
		sameResult,
		emptyPoint,
		noInput,
		missingButton,
		colorMismatch,
		TERMINATOR
	}
	
	/// <summary>
	/// Called once per attempt. It bumps lifetime tries, the endless tries for the session's
	/// difficulty when in CasualEndless, and the session count that GameDone divides by.
	/// </summary>
	public static void PathRun()
	{
		Debug.Log("DataManager.PathRun()");
		
		TotalTries++;
		
		if(Controller.gameType == Controller.GameType.CasualEndless)
			SetTotalEndlessTries(GetTotalEndlessTries(currentDifficulty) + 1, currentDifficulty);

		currentTries++;
	}
	
	/// <summary>
	/// Records a solve. buttons adds to the session total that the endless score grows with, and
	/// emptyPoint steers the cheat and rule-follower achievements in the first 15 progress levels.
	/// </summary>
	public static void LevelDone(bool emptyPoint, int buttons)
	{
		Debug.Log("DataManager.LevelDone()");
		
		TotalLevels++;
		
		totalButtons += buttons;
		
		if(Controller.gameType == Controller.GameType.CasualEndless)
		{
			if(!HasAchievement(Achievements.Special_HumanDecalculator))
			{
				// Expired stamps are collected first and removed after the loop, because removing
				// from a List while enumerating it throws.
				List<float> todelete = new List<float>();
				foreach(float time in levelSolveTimes)
					if(Time.time - time > 90)
						todelete.Add(time);
			
				foreach(float time in todelete)
					levelSolveTimes.Remove(time);
				
				levelSolveTimes.Add(Time.time);
				
				// After pruning, ten stamps means ten solves within 90 seconds, this one included.
				// The whole block is skipped once the achievement is owned, so the list stops
				// growing.
				if(levelSolveTimes.Count >= 10)
					Achievement(Achievements.Special_HumanDecalculator);
			}
			
			SetTotalEndlessLevels(GetTotalEndlessLevels(currentDifficulty) + 1, currentDifficulty);
			// Rookie through MathBrain are consecutive, so difficulty 3 awards Endless_Rookie + 3
			// = Endless_Overachiever. The check repeats on every later solve, and Achievement only
			// shows its message the first time.
			if(GetTotalEndlessLevels(currentDifficulty) >= 25)
				Achievement(Achievements.Endless_Rookie + currentDifficulty);
		}
		else if(Controller.gameType == Controller.GameType.CasualRegular)
		{

			// Level indices are zero-based here: 4 is the fifth level, matching "Complete first 5
			// levels", and 49 is the fiftieth.
			if(Controller.currentLevel == 4)
				Achievement(Achievements.Progress_FirstLecture);
			if(Controller.currentLevel == 19)
				Achievement(Achievements.Progress_Recyling);
			if(Controller.currentLevel == 39)
				Achievement(Achievements.Progress_TheSwapMaster);
			if(Controller.currentLevel == 49)
				Achievement(Achievements.Progress_EarlyBird);
			
			// For levels 0–14, a solve with emptyPoint false marks that level's event, but only
			// the first time. Each new mark recounts all 15, and the fifteenth awards
			// RehabilitatedCheater if Cheater is held, otherwise Sheep.
			if(Controller.currentLevel < 15)
			{
				if(!emptyPoint)
				{
					if(!GetEvent("AllButtonsLevel"+Controller.currentLevel))
					{
						SetEvent("AllButtonsLevel"+Controller.currentLevel, true);
						
						int number = 0; 
						for(int i = 0; i < 15; i++)
							if(GetEvent("AllButtonsLevel"+i))
								number++;
							
						if(number == 15)
						{
							if(HasAchievement(Achievements.Special_Cheater))
								Achievement(Achievements.Special_RehabilitatedCheater);
							else
								Achievement(Achievements.Special_Sheep);
						}
					}
				}
				else
				{
					// A solve with emptyPoint set awards Cheater unless Sheep was already earned.
					if(!HasAchievement(Achievements.Special_Sheep))
						Achievement(Achievements.Special_Cheater);
				}
			}
		}
		
		currentLevels++;
		
		// Resetting here means the 9-repeat and 7-no-input thresholds must be reached within one
		// level.
		for(int i = 0; i < (int)Count.TERMINATOR; i++)
			counters[i] = 0;
	}
	
	/// <summary>
	/// Ends a session by submitting lifetime stats and, in CasualEndless, turning the session
	/// counts into a score. The currentTries check keeps the ratio's divisor non-zero.
	/// </summary>
	public static void GameDone()
	{
		Debug.Log("DataManager.GameDone()");
		
		SubmitMiscStats();
		
		if(Controller.gameType == Controller.GameType.CasualEndless && currentTries > 0)
		{
			float percent = (float)currentLevels / (float)currentTries;
			// Score = levels * ratio^2 * 50 * 2^difficulty * buttons/10. Example: 10 levels in 20
			// tries (ratio 0.5) on difficulty 1 with 40 buttons gives 10*0.25*50*2*4 = 1000. Any
			// fraction is truncated by the int cast.
			int score = (int)((float)currentLevels * Mathf.Pow(percent,2) * 50 * Mathf.Pow(2,currentDifficulty) * (totalButtons / 10f));
			string debug = "Levels completed: " + currentLevels + "   Tries: " + currentTries + "   Buttons used: " + totalButtons + "   Ratio: " + (percent*100).ToString("F1") + " %";
		
			SetTotalEndlessScore(GetTotalEndlessScore(currentDifficulty)+score, currentDifficulty);
			SocialSystem.SubmitBoard(Boards.TotalEndlessScore, GetTotalEndlessScore());
			
			// A tie with the stored best also counts as a high score, and it replaces the tries
			// and levels that GetMaxEndlessPercent reads.
			if(score >= GetMaxEndlessScore(currentDifficulty))
			{
				SetMaxEndlessTries(currentTries, currentDifficulty);
				SetMaxEndlessLevels(currentLevels, currentDifficulty);
				SetMaxEndlessScore(score, currentDifficulty);
				
				
				Message.AchievementSfx();
				Message.Show("HighScore", "f00", score.ToString(), debug, false);
				// Adding the difficulty to EndlessEasiest selects the matching per-difficulty
				// board.
				SocialSystem.SubmitBoard(Boards.EndlessEasiest + currentDifficulty, score);
			}
			else
			{
				Message.Show("Score", "a0f", score.ToString(), debug, false);
			}
			
			// Thresholds are checked independently, so one 60,000-point game awards the first
			// three at once.
			if(score >= 5000)
				Achievement(Achievements.Endless_StretchingNumbers);
			if(score >= 25000)
				Achievement(Achievements.Endless_Braindio);
			if(score >= 50000)
				Achievement(Achievements.Endless_ADHDcure);
			if(score >= 100000)
				Achievement(Achievements.Endless_Mathdiccted);
				
			// Strictly greater than ten million, summed over all difficulties.
			if(GetTotalEndlessScore() > 10000000)
			{
				Achievement(Achievements.Special_Num1Fan);
			}
		}
		
		for(int i = 0; i < (int)Count.TERMINATOR; i++)
			counters[i] = 0;
	}
	
	/// <summary>
	/// Handles a failed attempt's result text. While Pentium is unowned, it keeps the distinct
	/// results seen in the last 60 seconds.
	/// </summary>
	public static void LevelWrong(string wrongResult)
	{
		if(!HasAchievement(Achievements.Special_Pentium))
		{
			List<string> todelete = new List<string>();
			
			foreach(KeyValuePair<string, float> pair in wrongResults)
				if(Mathf.Abs(Time.time - pair.Value) > 60)
					todelete.Add(pair.Key);
			
			foreach(string key in todelete)
				wrongResults.Remove(key);
			
			if(!wrongResults.ContainsKey(wrongResult))
				wrongResults.Add(wrongResult, Time.time);
		}
		
		// Counts failures whose text contains "No Input"; the 7th within a level awards ZENmath.
		if(wrongResult.Contains("No Input"))
			counters[(int)Count.noInput]++;
		
		if(wrongResult == lastWrongResult)
			counters[(int)Count.sameResult]++;
		
		if(counters[(int)Count.noInput] == 7)
			Achievement(Achievements.Special_ZENmath);
		
		// The 9th consecutive identical result awards Insanity only if it starts with a digit once
		// "=" is removed and whitespace trimmed. The && short-circuit means the indexing runs only
		// when the count is 9.
		if(counters[(int)Count.sameResult] == 9 && char.IsDigit(wrongResult.Replace("=",string.Empty).Trim()[0]))
			Achievement(Achievements.Special_Insanity);
		
		// The test is for exactly 7, so Pentium fires when the seventh distinct result arrives.
		// Once Pentium is owned the dictionary is no longer updated.
		if(wrongResults.Count == 7)
			Achievement(Achievements.Special_Pentium);
		
		lastWrongResult = wrongResult;
	}
	
	/// <summary>
	/// Each call counts one within the current level, and the 9th awards Stubborn. ColorMismatch
	/// below follows the same pattern for Colorblind.
	/// </summary>
	public static void MissingButton()
	{
		counters[(int)Count.missingButton]++;
		if(counters[(int)Count.missingButton] == 9)
			Achievement(Achievements.Special_Stubborn);
	}
	
	public static void ColorMismatch()
	{
		counters[(int)Count.colorMismatch]++;
		if(counters[(int)Count.colorMismatch] == 9)
			Achievement(Achievements.Special_Colorblind);
	}
	
	/// <summary>
	/// Each achievement is an event flag named after the enum's integer. For example,
	/// Special_Cheater (value 7) is stored under Event_Achievement_7.
	/// </summary>
	public static bool HasAchievement(Achievements achievement)
	{
		string event_name = "Achievement_"+((int)achievement).ToString();
		return GetEvent(event_name);
	}
	
	/// <summary>
	/// Submits to SocialSystem on every call, even for an owned achievement. Only the first call
	/// sets the flag and calls Message with the title and description from AchievementText.
	/// </summary>
	public static void Achievement(Achievements achievement)
	{
		string event_name = "Achievement_"+((int)achievement).ToString();
		
		SocialSystem.SubmitAchievement(achievement);
		
		if(!GetEvent(event_name))
		{
			SetEvent(event_name, true);
			Message.AchievementSfx();
			Message.Show("Achievement", "0ff", AchievementText[(int)achievement][0], AchievementText[(int)achievement][1], true);
		}
	}
	
	/// <summary>
	/// Must run before the session's other calls, because it fixes the difficulty index used in
	/// per-difficulty keys and clears session counts and counters. levelSolveTimes and wrongResults
	/// are not cleared, so they carry across sessions.
	/// </summary>
	public static void GameStarted(int difficulty)
	{
		Debug.Log("DataManager.GameStarted()");
		
		currentDifficulty = difficulty;
		currentTries = currentLevels = totalButtons = 0;
		
		for(int i = 0; i < (int)Count.TERMINATOR; i++)
			counters[i] = 0;
	}
	
	/// <summary>
	/// Every event key is prefixed with Event_, which keeps events apart from the settings and
	/// stats keys. An unset event reads false.
	/// </summary>
	public static bool GetEvent(string name)
	{
		return PlayerPrefs.GetInt("Event_"+name, 0) == 1;
	}
	
	public static void SetEvent(string name, bool val)
	{
		PlayerPrefs.SetInt("Event_"+name, val?1:0);
	}
}
