/*
 * Drives the whole game from one scene object: the title intro, the LCD menus, level loading, the
 * arcade clock, the statistics pages, a keyboard-driven level editor, and the LCD glow and sound
 * cues. Input arrives through the static SpecialButton, which dispatches on the static mode and
 * currentMenu and reaches instance state through the thisobj reference set in Awake. Display
 * helpers run as coroutines that report completion through the shared finishedTyping flag, so a
 * caller starts one helper, polls the flag and then resets it before starting the next. Menu and
 * typing loops are stopped by a handshake: set breakMenuCoroutine, then wait for
 * menuCoroutineBroken before starting a replacement loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Controller : MonoBehaviour
{
    public const bool DEMO = false;
    
    public AudioClip sfx_Type, sfx_Flash, sfx_Correct, sfx_Wrong, sfx_Action, sfx_TimeUp;
	public Buttons buttons;
	public LCD lcd;
	public PathControl pathControl;

	/// <summary>
	/// Selects which branch of SpecialButton and Update handles input and drawing.
	/// </summary>
	public enum GameMode //Enums are simple integers under the hood
	{
		Menu,
		InGame,
		LevelEditor_PickingButtons,
		Typing,
		Message,
        Stats
	}

	/// <summary>
	/// Shared by every static entry point; GoToMenu, LoadLevel, the Typing menu action and the
	/// editor keys change it.
	/// </summary>
	public static GameMode mode;
    /// <summary>
    /// Decides where LevelDoneCoroutine takes the next level from and whether Update runs the
    /// arcade clock.
    /// </summary>
    public enum GameType
    {
        CasualRegular,
        CasualEndless,
        Arcade
    }
    public static GameType gameType;

    /// <summary>
    /// Difficulty index 0-4 chosen in the Endless or Arcade menu; it is passed to the level
    /// generator and offsets the arcade achievement, high-score and board values.
    /// </summary>
    int maxGenDifficulty;

	/// <summary>
	/// Set in Awake; every static method reaches the scene instance through it, so no static call
	/// may come before Awake.
	/// </summary>
	static Controller thisobj;
    /// <summary>
    /// In game, an empty string puts the stored-values line under the expression, while any other
    /// text replaces that line; null appends nothing.
    /// </summary>
    public static string ExpressionMessage;

    //Stats
    int currentPage;
    /// <summary>
    /// Index of the last statistics page, not a page count; currentPage stays between 0 and this
    /// value.
    /// </summary>
    int totalPages;
    /// <summary>
    /// Every statistics line, built by GoToStats and split into pages of ten by DisplayStatPage.
    /// </summary>
    List<string> statText;
    /// <summary>
    /// 0 with the calculator in place, 1 with the stats view fully shown; Update moves it toward
    /// the target at 2 per second.
    /// </summary>
    float statShowLerp;
    public Transform calculator;
    public GameObject background;

    void Awake()
	{
		thisobj = this;
        Screen.showCursor = false;
	}

	/// <summary>
	/// Intro sequence. Busy starts true, so SpecialButton ignores keys until the first RunMenu has
	/// typed the main menu.
	/// </summary>
	IEnumerator Start()
	{
        DataManager.LastVersion = 1;

		yield return new WaitForSeconds(1);

        StartCoroutine(TypeText("Talrilia presents game...\nDeveloped by Jalvaria\nMusic by Lordevel"));
		while(!finishedTyping)
		{
			yield return new WaitForFixedUpdate();
		}
		// Every helper sets finishedTyping when done; resetting it here stops the next wait from
		// passing at once.
		finishedTyping = false;
        yield return new WaitForSeconds(2);
        lcd.Expression = string.Empty;
        StartCoroutine(TypeMessage("DeCalc"));
        while (!finishedTyping)
        {
            yield return new WaitForFixedUpdate();
        }
        finishedTyping = false;
        // keep defaults to true, so the title stays on the target line after blinking.
        StartCoroutine(BlinkTarget("full"));
        while (!finishedTyping)
        {
            yield return new WaitForFixedUpdate();
        }
        finishedTyping = false;
		yield return new WaitForSeconds(2);
        GoToMenu(Menus.MainMenu);
        HelpHUD.Show(HelpHUD.MainMenuInfo);
	}

	/// <summary>
	/// Indexed by Menus. A leading '*' makes RunMenu print the title above the items instead of
	/// blinking it on the target line.
	/// </summary>
	public static string[] menuNames = new string[]{"Main Menu",
                                              "*End game?",
											  "Casual Mode",
											  "Arcade Mode",
											  "Select Difficulty",
											  "Settings"};

	/// <summary>
	/// Indexed by Menus, so the order must match the enum. SpecialButton picks actions by position,
	/// and special_back selects the last entry, so Back or Quit must stay last.
	/// </summary>
	public static string[][] menuItemsCollection = new string[][]{
		new string[]{"Casual mode", "Arcade Mode", "Statistics", "Settings", "Quit"},
		new string[]{"No", "Yes"},
		new string[]{"New Game", "Continue", "Endless Game", "Level Select", "Back"},
		new string[]{"Easiest", "Easy", "Medium", "Hard", "Hardest", "Back"},
		new string[]{"Easiest", "Easy", "Medium", "Hard", "Hardest", "Back"},
		new string[]{"Particles", "Cursor trail", "Music", "Tutorial", "Back"}
	};

	public enum Menus
	{
		MainMenu,
        EndGame,
		CasualMode,
		Arcade,
		EndlessDifficulty,
		Settings
	}

	static Menus currentMenu;
	int selectedItem;
	/// <summary>
	/// True while a menu is being typed or a level loads; it blocks most keys in SpecialButton and
	/// pauses the arcade clock in Update.
	/// </summary>
	public static bool Busy = true;
	bool breakMenuCoroutine;
	/// <summary>
	/// Starts true so the first RunMenu or RunTyping does not wait for a loop that never ran.
	/// </summary>
	bool menuCoroutineBroken = true;
	/// <summary>
	/// How many menu buttons the previous menu placed, so AddMenuButtons can remove the extras when
	/// a shorter menu follows.
	/// </summary>
	int lastMenuButtonCount;
	bool finishedTyping;
	/// <summary>
	/// Cycles from 0 to 0.5 s below 15 s of arcade time; the clock is drawn only during its first
	/// 0.25 s.
	/// </summary>
	float timeFlashProgress;

	public static bool LevelEditing;
	public static bool PathRecordBuilding;
	LevelData levelEdit;
	/// <summary>
	/// Set from a digit key minus one, so the '0' key selects -1.
	/// </summary>
	int currentPathID;
	int currentNumber;
	/// <summary>
	/// One record list per path ID, created with PathControl.maxPaths entries by RunLevelEditor.
	/// </summary>
	List<List<PathRecord>> levelPathRecords;

	/// <summary>
	/// Waits for the stats view to slide away, stops any running menu or typing loop, shows the
	/// title, types the items, adds one button per item, then blinks the selected item until told
	/// to stop.
	/// </summary>
	IEnumerator RunMenu(string[] menuItems, string intro)
	{
        while (statShowLerp > 0)
        {
            yield return new WaitForFixedUpdate();
        }
        // Ask the current loop to exit and wait for its acknowledgement, so two loops never write
        // the LCD at once.
        breakMenuCoroutine = true;
        while (!menuCoroutineBroken)
        {
            yield return new WaitForFixedUpdate();
        }
        menuCoroutineBroken = false;
        breakMenuCoroutine = false;
        lcd.Reset();
        string menuPrefix = string.Empty;
        // intro must be non-empty because its first character is read. Example: "*End game?"
        // becomes the prefix "End game?\n" with no blink.
        if (intro[0] != '*')
        {
            StartCoroutine(BlinkTarget(intro, false));
            while (!finishedTyping)
            {
                yield return new WaitForFixedUpdate();
            }
            finishedTyping = false;
        }
        else
        {
            menuPrefix = intro.Substring(1) + "\n";
        }

		StartCoroutine(TypeText(menuPrefix + ComposeMenu(menuItems)));
		while(!finishedTyping)
		{
			yield return new WaitForFixedUpdate();
		}
		finishedTyping = false;
		StartCoroutine(AddMenuButtons(menuItems.Length));
		selectedItem = 0;

		// Keys are accepted once the items are typed, even while the buttons are still appearing.
		Busy = false;

		bool flashState = false;
		while(true)
		{
			if(breakMenuCoroutine)
				break;
			
			// Alternating between -1 and selectedItem blanks the selected entry every other tick,
			// a 0.5 s blink period.
			lcd.Expression = menuPrefix + ComposeMenu(menuItems, flashState ? selectedItem : -1);
			flashState = !flashState;
			yield return new WaitForSeconds(0.25f);
		}
		menuCoroutineBroken = true;
	}

	/// <summary>
	/// Waits until the grid is hidden, then puts num1, num2 and onward in row 0 so item i is
	/// pressed as digit i+1, and removes the leftovers of a longer previous menu. Example: MainMenu
	/// (5) to EndGame (2) adds columns 0-1 and removes columns 2-4. The 0.1 s pause happens only
	/// when an add or remove succeeds.
	/// </summary>
	IEnumerator AddMenuButtons(int count)
	{
		while(!buttons.buttonsHidden)
		{
			yield return new WaitForFixedUpdate();
		}
		int i = 0;
		for(; i < count; i++)
		{
            if (!buttons.AddButton(Calculator.Function.num1 + i, new Vector2(i, 0), i, true))
                continue;
            yield return new WaitForSeconds(0.1f);
		}
		for(; i < lastMenuButtonCount; i++)
		{
            if (!buttons.RemoveButton(new Vector2(i, 0)))
                continue;
            yield return new WaitForSeconds(0.1f);
		}

		lastMenuButtonCount = count;
	}

	/// <summary>
	/// Seconds per path step, indexed by Speed; a higher index is slower.
	/// </summary>
	static float[] speedDelay = new float[]{0.1f, 0.25f, 0.5f, 1};
	enum Speed
	{
		Hyper,
		Fast,
		Medium,
		Slow,
		TERMINATOR
	}
	static Speed speed = Speed.Fast;
	static string[] speedText = new string[]{"HYPER", "FAST", "MEDIUM", "SLOW"};

	public static int currentLevel {get; private set;}
    public static string target { get; private set; }
    public static float remainingTime {get; private set;}
    public static int finishedLevels { get; private set; }


    /// <summary>
    /// Types text onto the LCD expression, one character per click. To hold about 0.01 s per
    /// character when frames are longer, it measures the real wait and spreads that many characters
    /// over the frames without waiting: a 0.05 s wait gives skip 5, so the next four characters
    /// draw at once and the fifth waits again. Spaces play no sound and do not count toward skip.
    /// </summary>
    IEnumerator TypeText(string text)
    {
        audio.clip = sfx_Type;
        // Volume is halved while typing and set back to 1 at the end.
        audio.volume = 0.5f;
        int skip = 0;
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == ' ')
                continue;
            lcd.Expression = text.Substring(0, i + 1);
            audio.Play();
            if (--skip <= 0)
            {
                float time = Time.time;
                yield return new WaitForSeconds(0.01f);
                skip = (int)((Time.time - time) / 0.01f);
            }
        }
        audio.volume = 1;
        finishedTyping = true;
    }

    /// <summary>
    /// Types into the LCD message line at 0.1 s per character. With backwards it shows ever shorter
    /// prefixes, erasing from the end; the last step still shows the first character, so the line
    /// is then cleared.
    /// </summary>
    IEnumerator TypeMessage(string text, bool backwards = false)
    {
        audio.clip = sfx_Type;
        for (int i = backwards ? text.Length - 1 : 0; backwards ? i >= 0 : i < text.Length; i += backwards ? -1 : 1)
        {
            if (text[i] == ' ')
                continue;
            lcd.Message = text.Substring(0, i + 1);
            audio.Play();
            yield return new WaitForSeconds(0.1f);
        }
        if (backwards)
        {
            lcd.Message = string.Empty;
        }
        finishedTyping = true;
    }

    /// <summary>
    /// Flashes text on the target line: with keep, three blinks and then left visible with a final
    /// sound; without it, four blinks ending blank. It clears finishedTyping at its start, which
    /// the other helpers do not.
    /// </summary>
    IEnumerator BlinkTarget(string text, bool keep = true)
    {
        finishedTyping = false;
        audio.clip = sfx_Flash;
        for (int i = 0; i < (keep ? 3 : 4); i++)
        {
            lcd.Target = text;
            audio.Play();
            yield return new WaitForSeconds(0.1f);
            lcd.Target = string.Empty;
            yield return new WaitForSeconds(0.1f);
        }
        if (keep)
        {
            audio.Play();
            lcd.Target = text;
        }
        finishedTyping = true;
    }

	/// <summary>
	/// Lays items out two per line in 16-character cells, numbered from 1. Example: "Quit" at index
	/// 4 becomes "5)Quit" plus 10 spaces. A hidden index becomes 16 spaces, so the layout does not
	/// shift while the selection blinks. The padding counts two characters for the number prefix,
	/// which holds for single-digit numbers.
	/// </summary>
	string ComposeMenu(string[] menuItems, int hideItem = -1)
	{
		string text = string.Empty;
		for(int i = 0; i < menuItems.Length; i++)
		{
			int k = 0;
			if(i != hideItem)
			{
                text += (i + 1) + ")";
				text += menuItems[i];
				k += menuItems[i].Length + 2;
			}
			for(; k < 16; k++)
			{
				text += " ";
			}
			// A line break after each odd index gives the two-column layout that the up and down
			// keys step through.
			if(i % 2 == 1)
			{
				text += "\n";
			}
		}
		return text;
	}

	/// <summary>
	/// Static entry for changing menus: sets Busy and Menu mode and starts RunMenu, which stops the
	/// previous loop itself. flashName replaces the blinked title, as the Settings toggles do to
	/// show the new state.
	/// </summary>
	static void GoToMenu(Menus menu, string flashName = null)
	{
		Busy = true;
		mode = GameMode.Menu;
		currentMenu = menu;
		thisobj.StartCoroutine(thisobj.RunMenu(menuItemsCollection[(int)menu], flashName != null ? flashName : menuNames[(int)menu]));

		switch (menu)
        {
            // The arcade menu also shows the arcade statistics panel.
            case Menus.Arcade:
                Stats.ShowArcadeStats();
                break;
        }
	}

    public static void LevelDone()
    {
        // Counts solved levels for the arcade score before the next level is chosen.
        finishedLevels++;
        thisobj.StartCoroutine(thisobj.LevelDoneCoroutine());
    }

    public static void LevelWrong()
    {
        // Each wrong answer costs one second of arcade time; Update uses the value only in arcade
        // games.
        remainingTime--;
    }

    /// <summary>
    /// Hides the grid, then loads the next level. In arcade it also adds bonus time alongside the
    /// load.
    /// </summary>
    IEnumerator LevelDoneCoroutine()
    {
        thisobj.buttons.HideButtons();
        while(!buttons.buttonsHidden)
        {
            yield return new WaitForEndOfFrame();
        }
        if (gameType == GameType.CasualRegular)
        {
            // After the last built-in level, Message mode makes the next key in SpecialButton
            // return to the main menu.
            if (currentLevel == Levels.levels.Length - 1)
            {
                mode = GameMode.Message;
                StartCoroutine(CongratulationsCoroutine());
            }
            else
            {
                currentLevel++;
                StartCoroutine(LoadLevel(new LevelData(Levels.levels[currentLevel]), currentLevel + 1));
            }
        }
        else
        {
            // Endless and arcade games get a fresh generated level at the chosen difficulty.
            currentLevel++;
            StartCoroutine(LoadLevel(LevelGenerator.GenerateLevel(maxGenDifficulty), currentLevel + 1));
        }

        if (gameType == GameType.Arcade)
        {
            // Example: Hard (3) with currentLevel 20 gives 20 + 15 - 5 = 30 s. The 5 s floor
            // applies from currentLevel 60 + 20 times the difficulty.
            float secondsToAdd = Mathf.Max(5, 20 + 5 * maxGenDifficulty - currentLevel * 0.25f);
            while (secondsToAdd > 0)
            {
                // Time is added at 40 game seconds per real second, so 30 s lands in about 0.75 s;
                // Min keeps the last step from overshooting.
                remainingTime += Mathf.Min(Time.deltaTime * 40, secondsToAdd);
                secondsToAdd -= Time.deltaTime * 40;
                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// Places each function from the one after NONE up to TERMINATOR, row by row, stopping early at
    /// TERMINATOR; the enum must have no gaps between them.
    /// </summary>
    void PlaceAllButtons()
    {
        Calculator.Function func = Calculator.Function.NONE;
        for (int y = 0; y < Buttons.hButtons; y++)
        {
            for (int x = 0; x < Buttons.wButtons; x++)
            {
                func++;
                if (func == Calculator.Function.TERMINATOR)
                    return;
                buttons.AddButton(func, new Vector2(x, y), -1);
            }
        }
    }

	/// <summary>
	/// Level-select prompt with the same stop handshake as RunMenu. It blinks the title, types the
	/// prompt, adds three menu buttons and the digit pad, then redraws the prompt plus
	/// Calculator.displayText every fixed step until stopped.
	/// </summary>
	IEnumerator RunTyping(string text, string intro)
	{
		breakMenuCoroutine = true;
		while(!menuCoroutineBroken)
		{
			yield return new WaitForFixedUpdate();
		}
		menuCoroutineBroken = false;
		breakMenuCoroutine = false;

        StartCoroutine(BlinkTarget(intro, false));
        while (!finishedTyping)
        {
            yield return new WaitForFixedUpdate();
        }
        finishedTyping = false;
		StartCoroutine(TypeText(text));
		while(!finishedTyping)
		{
			yield return new WaitForEndOfFrame();
		}
		finishedTyping = false;
		ActionPrompt();
		StartCoroutine(AddMenuButtons(3));
		// PlaceNumericButtons sets finishedTyping, which the next loop waits on; AddMenuButtons
		// does not.
		StartCoroutine(PlaceNumericButtons());
		while(!finishedTyping)
		{
			yield return new WaitForEndOfFrame();
		}
		finishedTyping = false;
		while(!breakMenuCoroutine)
		{
			lcd.Expression = text + Calculator.displayText;
			yield return new WaitForFixedUpdate();
		}
		menuCoroutineBroken = true;
	}

    /// <summary>
    /// Builds the digit pad: num1 to num9 in a 3x3 block from (0,0), then num0 at (0,3). num1 to
    /// num9 must be consecutive in the enum for func++ to walk them.
    /// </summary>
    IEnumerator PlaceNumericButtons()
    {
        finishedTyping = false;
		Calculator.Function func = Calculator.Function.num1;
        for (int y = 0; y < 3; y++)
        {
            for (int x = 0; x < 3; x++)
            {
                buttons.AddButton(func++, new Vector2(x, y), -1);
                yield return new WaitForSeconds(0.1f);
            }
        }
        buttons.AddButton(Calculator.Function.num0, new Vector2(0, 3), -1);
        finishedTyping = true;
    }

	/// <summary>
	/// Static entry for every special or digit key. It dispatches on mode, then on the key, and in
	/// menus on currentMenu and the selected item.
	/// </summary>
	public static void SpecialButton(Calculator.Function func)
	{
        // While Busy, only left and right get through, and only in game, so the path speed can
        // still change during a level load.
        if (Busy && ((func != Calculator.Function.special_right && func != Calculator.Function.special_left) || mode != GameMode.InGame))
            return;

        // Taken before any change, so menu actions use the item selected when OK arrived.
        // special_back and the digit keys set selectedItem and then call this method again with
        // OK.
        int lastSelected = thisobj.selectedItem;

        // OK or back also closes any message, stats or help panel; in game, closing help uses up
        // the press, so it neither runs the path nor opens the end menu.
        if (func == Calculator.Function.special_OK || func == Calculator.Function.special_back)
        {
            Message.hide = true;
            Stats.show = false;
            if (HelpHUD.Shown)
            {
                HelpHUD.Hide();
                if (mode == GameMode.InGame)
                    return;
            }
        }

		switch(mode)
		{
            case GameMode.Message:
                // Any key that passes the Busy check ends the congratulations loop and returns to
                // the main menu.
                thisobj.stopCongrats = true;
                Message.hide = true;
                GoToMenu(Menus.MainMenu);
                break;
            case GameMode.Stats:
                switch (func)
                {
                    case Calculator.Function.special_left:
                        // Paging stays within 0 to totalPages; the page is redrawn even when it
                        // did not change.
                        if (thisobj.currentPage > 0)
                            thisobj.currentPage--;
                        thisobj.DisplayStatPage(thisobj.currentPage);
                        break;
                    case Calculator.Function.special_right:
                        if (thisobj.currentPage < thisobj.totalPages)
                            thisobj.currentPage++;
                        thisobj.DisplayStatPage(thisobj.currentPage);
                        break;
                    case Calculator.Function.special_back:
                        thisobj.lcd.Message = string.Empty;
                        GoToMenu(Menus.MainMenu);
                        break;
                    case Calculator.Function.special_OK:
                        break;
                }
                break;
			case GameMode.Menu:
				switch(func)
				{
				case Calculator.Function.special_left:
					// Items sit in two columns, so left and right step by one and up and down by
					// two. Example with 5 items: down from 2 goes to 4, while down from 3 is
					// blocked because 3 is not below 3.
					if(thisobj.selectedItem > 0)
						thisobj.selectedItem--;
					break;
				case Calculator.Function.special_right:
					if(thisobj.selectedItem < menuItemsCollection[(int)currentMenu].Length - 1)
						thisobj.selectedItem++;
					break;
				case Calculator.Function.special_down:
					if(thisobj.selectedItem < menuItemsCollection[(int)currentMenu].Length - 2)
						thisobj.selectedItem += 2;
					break;
				case Calculator.Function.special_up:
					if(thisobj.selectedItem > 1)
						thisobj.selectedItem -= 2;
					break;
				case Calculator.Function.special_OK:
					switch(currentMenu)
					{
						case Menus.MainMenu:
							switch(thisobj.selectedItem)
							{
							case 0:
								GoToMenu(Menus.CasualMode);
								break;
							case 1:
								GoToMenu(Menus.Arcade);
								break;
                            case 2:
                                thisobj.GoToStats();
                                break;
							case 3:
								GoToMenu(Menus.Settings);
								break;
							case 4:
								Application.Quit();
								break;
                            }
                            break;
                        case Menus.EndGame:
                            // "No" resumes the level: stops the menu loop, removes the two menu
                            // buttons, restores the level's buttons and puts the target back.
                            if (thisobj.selectedItem == 0)
                            {
                                thisobj.breakMenuCoroutine = true;
                                mode = GameMode.InGame;
                                thisobj.buttons.RemoveButton(new Vector2(0, 0));
                                thisobj.buttons.RemoveButton(new Vector2(1, 0));
                                thisobj.buttons.RestoreButtons();
                                thisobj.lcd.Target = target;
                            }
                            else
                            {
                                // "Yes" ends the game and returns to the main menu.
                                GoToMenu(Menus.MainMenu);
                                DataManager.GameDone();
                                Ad.blockAd = true;
                            }
                            break;
						case Menus.CasualMode:
							switch(lastSelected)
							{
							case 0:
							case 1:
								thisobj.breakMenuCoroutine = true;
								gameType = GameType.CasualRegular;
								// Continue restarts at DataManager.LastLevel, which LoadLevel
								// stores zero-based.
								currentLevel = lastSelected == 0 ? 0 : DataManager.LastLevel;
								thisobj.StartCoroutine(thisobj.LoadLevel(new LevelData(Levels.levels[currentLevel]), currentLevel + 1));
								break;
							case 3:
								thisobj.breakMenuCoroutine = true;
								thisobj.lcd.Expression = string.Empty;
								mode = GameMode.Typing;
								Calculator.Reset();
                                // The upper bound shown is LatestLevel + 1, one-based, which
                                // matches the range check in Typing mode.
                                thisobj.StartCoroutine(thisobj.RunTyping("Type level number (1-" + (DataManager.LatestLevel + 1) + ")\nLoad Level: ", "Level Select"));
								break;
							case 2:
								GoToMenu(Menus.EndlessDifficulty);
                                Stats.ShowEndlessStats();
								break;
                            case 4:
                                GoToMenu(Menus.MainMenu);
                                break;
							}
							break;
						case Menus.EndlessDifficulty:
                            // Index 5 is Back in the difficulty list.
                            if (lastSelected == 5)
                            {
                                GoToMenu(Menus.CasualMode);
                            }
                            else
                            {
                                thisobj.breakMenuCoroutine = true;
                                gameType = GameType.CasualEndless;
                                thisobj.maxGenDifficulty = lastSelected;
                                currentLevel = 0;
                                DataManager.GameStarted(lastSelected);
                                thisobj.StartCoroutine(thisobj.LoadLevel(LevelGenerator.GenerateLevel(lastSelected), 1));
                            }
							break;
						case Menus.Arcade:
                            if (lastSelected == 5)
                            {
                                GoToMenu(Menus.MainMenu);
                            }
                            else
                            {
								thisobj.breakMenuCoroutine = true;
                                gameType = GameType.Arcade;
                                thisobj.maxGenDifficulty = lastSelected;
                                currentLevel = 0;
                                // Starting arcade time: Easiest 60 s, Hard 150 s, Hardest 60 + 30
                                // x 4 = 180 s.
                                remainingTime = 60 + 30 * lastSelected;
                                finishedLevels = 0;
                                DataManager.GameStarted(lastSelected);
                                thisobj.StartCoroutine(thisobj.LoadLevel(LevelGenerator.GenerateLevel(lastSelected), 1));
                            }
							break;
						case Menus.Settings:
							// Each toggle flips a stored setting and reopens Settings with the new
							// state as the blinked title.
							switch(lastSelected)
							{
							case 0:
								DataManager.ParticleEffects = !DataManager.ParticleEffects;
								GoToMenu(Menus.Settings, "Particles" + (DataManager.ParticleEffects ? " On" : " Off"));
								ParticleEffect.Refresh();
								break;
							case 1:
								DataManager.CursorParticles = !DataManager.CursorParticles;
								GoToMenu(Menus.Settings, "Cursor Trail" + (DataManager.CursorParticles ? " On" : " Off"));
								Cursor.Refresh();
								break;
							case 2:
								DataManager.Music = !DataManager.Music;
								GoToMenu(Menus.Settings, "Music" + (DataManager.Music ? " On" : " Off"));
								Music.Refresh();
								break;
                            case 3:
                                DataManager.Hints = !DataManager.Hints;
                                GoToMenu(Menus.Settings, "Tutorial" + (DataManager.Hints ? " On" : " Off"));
                                break;
							case 4:
								GoToMenu(Menus.MainMenu);
								break;
							}
							break;
						}
						break;
                    case Calculator.Function.special_back:
                        // Selects the last item and runs OK on it; in the main menu the last item
                        // is Quit.
                        thisobj.selectedItem = menuItemsCollection[(int)currentMenu].Length - 1;
                        Controller.SpecialButton(Calculator.Function.special_OK);
                        break;
                    default:
                        // Digit keys pick an item by its printed number and confirm it at once.
                        if (func >= Calculator.Function.num0 && func <= Calculator.Function.num9)
                        {
                            thisobj.selectedItem = func - Calculator.Function.num0 - 1; //-1 because of the receding number in the beginning
                            Controller.SpecialButton(Calculator.Function.special_OK);
                        }
                        break;
				}
				break;
			case GameMode.InGame:
				switch(func)
				{
				case Calculator.Function.special_OK:
					thisobj.pathControl.RunPath();
					break;
                case Calculator.Function.special_back:
                    // Hides the grid and opens EndGame; its "No" branch brings the buttons back
                    // with RestoreButtons.
                    mode = GameMode.Menu;
                    thisobj.buttons.HideButtons();
                    GoToMenu(Menus.EndGame);
                    Ad.blockAd = false;
                    break;
				// Left slows the path (higher Speed index) up to Slow; right speeds it up down to
				// Hyper.
				case Calculator.Function.special_left:
					if(speed < Speed.TERMINATOR - 1)
					{
						speed++;
					}
					break;
				case Calculator.Function.special_right:
					if(speed > 0)
					{
						speed--;
					}
					break;
                case Calculator.Function.special_help:
                    if (HelpHUD.Shown)
                    {
                        HelpHUD.Hide();
                    }
                    else
                    {
                        HelpHUD.Show(HelpHUD.LevelHelp[currentLevel]);
                    }
                    break;
            }
            break;
        case GameMode.LevelEditor_PickingButtons:
            break;
        case GameMode.Typing:
            // Digits go to the calculator display; a sixth character resets it and plays the wrong
            // cue.
            if (func >= Calculator.Function.num0 && func <= Calculator.Function.num9)
            {
                Calculator.InputData(func);
                if (Calculator.displayText.Length > 5)
                {
                    Calculator.Reset();
                    Wrong();
                }
            }
            if (func == Calculator.Function.special_OK)
            {
                int level;
                // Converts to zero-based; a parse failure becomes -1, so the range check rejects
                // it. Example: "12" gives 11, accepted only when LatestLevel is at least 11.
                if (int.TryParse(Calculator.displayText, out level))
                    level--;
                else
                    level = -1;
                if (level < 0 || level > DataManager.LatestLevel)
                {
                    Wrong();
                    Calculator.Reset();
                    break;
                }
                currentLevel = level;
                thisobj.breakMenuCoroutine = true;
                gameType = GameType.CasualRegular;
                thisobj.StartCoroutine(thisobj.LoadLevel(new LevelData(Levels.levels[currentLevel]), currentLevel + 1));
            }
            if (func == Calculator.Function.special_back)
            {
                mode = GameMode.Menu;
                thisobj.buttons.HideButtons();
                GoToMenu(Menus.CasualMode);
            }
            break;
        }
    }

    /// <summary>
    /// Stops the menu loop, switches to Stats mode and builds every line before showing page 0;
    /// Update slides the calculator away through statShowLerp.
    /// </summary>
    void GoToStats()
    {
        breakMenuCoroutine = true;
        mode = GameMode.Stats;
        lcd.Reset();
        statText = new List<string>();
        statText.Add("Statistics:");
        statText.Add(" - Total Levels Solved: " + DataManager.TotalLevels);
        statText.Add(" - Total Tries: " + DataManager.TotalTries);
        statText.Add(" - Overall Ratio: " + (DataManager.TotalPercentage * 100f).ToString("F1") + " %");
        statText.Add(" - Sum of all results: " + DataManager.SumOfAllResults);
        statText.Add(" - Total Button Grabs: " + DataManager.DraggedButtons);
        statText.Add("Earned Achievements:");
        for (int i = 0; i < (int)DataManager.Achievements.TERMINATOR; i++)
        {
            if (DataManager.HasAchievement((DataManager.Achievements)i))
            {
                statText.Add(" - " + DataManager.AchievementText[i][0]);
                Debug.Log(DataManager.AchievementText[i][0]);
            }
        }
        // Example: 13 lines give (13 - 1) / 10 = 1, so pages 0 and 1, shown as "Page 1 of 2".
        totalPages = (statText.Count - 1) / 10;
        Debug.Log(statText.Count);
        currentPage = 0;
        DisplayStatPage(0);
    }

    /// <summary>
    /// Shows up to ten lines starting at page * 10; the last page may be shorter.
    /// </summary>
    void DisplayStatPage(int page)
    {
        string toshow = string.Empty;
        for (int i = 0, j = page * 10; j < statText.Count && i < 10; j++, i++)
        {
            toshow += statText[j] + "\n";
        }
        lcd.Message = "Page " + (page + 1) + " of " + (totalPages + 1);
        lcd.Stats = toshow;
    }

	/// <summary>
	/// Clears the grid, announces the level, lays out its buttons and path points, blinks the
	/// target, then hands control to the player.
	/// </summary>
	IEnumerator LoadLevel(LevelData level, int levelNum)
	{
		// Busy blocks most input and freezes the arcade clock for the whole load.
		Busy = true;
		mode = GameMode.InGame;
		Calculator.Reset();
		pathControl.RandomizeColors();
		lcd.Reset();
        // Progress is saved only for built-in levels, as zero-based indices.
        if (gameType == GameType.CasualRegular)
        {
            DataManager.LatestLevel = levelNum - 1;
            DataManager.LastLevel = levelNum - 1;
        }

		// Waits only after a button was actually removed, so empty cells cost no time.
		for(int y = 0; y < Buttons.hButtons; y++)
		{
			for(int x = 0; x < Buttons.wButtons; x++)
			{
                if (buttons.RemoveButton(new Vector2(x, y)))
                {
                    yield return new WaitForSeconds(0.05f);
                }
			}
		}
		StartCoroutine(TypeMessage("Level " + levelNum));
		while(!finishedTyping)
		{
            yield return new WaitForFixedUpdate();
		}
        finishedTyping = false;

		float waitTime = 0.1f;

		pathControl.SetPath(level.points);

        // The help button goes at the top right only when hints are on and this level has a help
        // entry.
        if (gameType == GameType.CasualRegular && HelpHUD.LevelHelp.ContainsKey(currentLevel) && DataManager.Hints)
        {
            buttons.AddButton(Calculator.Function.special_help, new Vector2(Buttons.wButtons - 1, 0), -1);
        }

		List<int> rowCount = new List<int>();//the amount of buttons in each row
        for (int row = 0; row < Buttons.hButtons; row++)
		{
			rowCount.Add(0);
		}

		//add non-random buttons
		foreach(ButtonRecord r in level.buttons)
		{
            // The first pass places fixed buttons and counts them per row, so the random pass
            // knows which rows are full.
            if (r.randomPos)
                continue;
            rowCount[r.y]++;

            buttons.AddButton(r.function, new Vector2(r.x, r.y), r.pathID, false);
            yield return new WaitForSeconds(waitTime);
		}
		int currentRow = 0;
		//add random buttons
		foreach(ButtonRecord r in level.buttons)
		{
            if (!r.randomPos)
                continue;
            // Random buttons fill rows from the top: full rows are skipped, then random columns
            // are tried until AddButton accepts one. There must be a free cell left in the grid.
            while (rowCount[currentRow] == Buttons.wButtons)
            {
                currentRow++;
            }

			while(!buttons.AddButton(r.function, new Vector2(UnityEngine.Random.Range(0, Buttons.wButtons), currentRow), r.pathID, false)){}
			rowCount[currentRow]++;
            yield return new WaitForSeconds(waitTime);
		}

        yield return new WaitForSeconds(0.5f);

		// Path points are added once all buttons are in place; the load continues after
		// PathControl reports pointsAdded.
		pathControl.AddPoints();
		while(!pathControl.pointsAdded)
		{
			yield return new WaitForFixedUpdate();
		}

		yield return new WaitForSeconds(0.5f);

		StartCoroutine(BlinkTarget(level.target));
		while(!finishedTyping)
		{
			yield return new WaitForFixedUpdate();
		}
		finishedTyping = false;
		yield return new WaitForSeconds(0.2f);

		// Erasing the level label runs without being awaited while play begins.
		StartCoroutine(TypeMessage("Level " + levelNum, true));
        // Kept so the EndGame "No" branch can put the target back on the LCD.
        target = level.target;

		pathControl.StartPathVisualizer();

		// From here input is accepted and the arcade clock runs.
		Busy = false;

        if (gameType == GameType.CasualRegular && currentLevel == 0)
            HelpHUD.Show(HelpHUD.LevelHelp[0]);
	}

    /// <summary>
    /// Ends an arcade run: glows magenta for 3 s, then grants the 30-level achievement for the
    /// difficulty, stores and submits a new high score, adds the run to the difficulty's total,
    /// submits the overall arcade score and returns to the main menu. The achievement and board
    /// values are offset by maxGenDifficulty, so those enums must list the difficulties in order
    /// from Easiest.
    /// </summary>
    IEnumerator TimeUp()
    {
        StopLCDAnims();
        lcd.Glow(Color.magenta);
        audio.clip = sfx_TimeUp;
        audio.Play();
        yield return new WaitForSeconds(3);
        lcd.StopGlow();
        if (finishedLevels >= 30)
            DataManager.Achievement(DataManager.Achievements.Arcade_PieceOfAddition + maxGenDifficulty);
        int prevHighscore = DataManager.GetMaxArcadeLevels(maxGenDifficulty);
        if (finishedLevels > prevHighscore)
        {
            DataManager.SetMaxArcadeLevels(maxGenDifficulty, finishedLevels);
            Message.AchievementSfx();
            Message.Show("HighScore", "f00", finishedLevels + " levels solved", "<color=#f00>New HighScore!</color> Previous: " + prevHighscore + " levels");
            SocialSystem.SubmitBoard(DataManager.Boards.ArcadeEasiest + maxGenDifficulty, finishedLevels);
        }
        else
        {
            Message.Show("Score", "a0f", finishedLevels + " levels solved", "HighScore: " + prevHighscore + " levels");
        }
        DataManager.SetTotalArcadeLevels(maxGenDifficulty, DataManager.GetTotalArcadeLevels(maxGenDifficulty) + finishedLevels);
        SocialSystem.SubmitBoard(DataManager.Boards.TotalArcadeScore, DataManager.GetArcadeOverallScore());
        GoToMenu(Menus.MainMenu);
        Stats.show = false;
    }

    void Update()
	{
        // Fits 16.2 world units across the screen with a half-height of at least 4.55625, the
        // value the formula gives at a 16:9 ratio: 16.2 / (16/9) / 2 = 4.55625.
        camera.orthographicSize = Mathf.Max(16.2f / (camera.pixelWidth / camera.pixelHeight) / 2, 4.55625f);
		switch(mode)
		{
		case GameMode.InGame:
			string expr = Calculator.displayText;
			// Pads the expression to at least three lines so the values line stays in place.
			// Example: a one-line display gets two line breaks added.
			for(int i = expr.Split('\n').Length - 1; i < 2; i++)
			{
                expr += "\n";
			}
            if (ExpressionMessage != null && ExpressionMessage.Length == 0)
            {
                if (Calculator.Ans != null)
                    expr += "Ans = " + Calculator.Ans.ToString() + "; ";
                if (Calculator.M != null)
                    expr += "M = " + Calculator.M.ToString() + "; ";
                if (Calculator.X != null)
                    expr += "X = " + Calculator.X.ToString() + "; ";
                if (Calculator.Y != null)
                    expr += "Y = " + Calculator.Y.ToString() + "; ";
                if (Calculator.Z != null)
                    expr += "Z = " + Calculator.Z.ToString() + "; ";
            }
            else
            {
                expr += ExpressionMessage;
            }
			lcd.Expression = expr;
            if (gameType != GameType.Arcade)
            {
                lcd.Speed = speedText[(int)speed];
            }
            else
            {
                if (timeFlashProgress < 0.25f)
                {
                    // Drawn as minutes and seconds; 75.4 s shows "1:15".
                    lcd.Speed = (int)remainingTime / 60 + ":" + ((int)remainingTime % 60).ToString("D2");
                }
                else
                {
                    lcd.Speed = string.Empty;
                }
            }
            if (gameType == GameType.Arcade)
            {
                // The clock runs only while not Busy, so loads and bonus time do not cost time.
                if (!Busy)
                    remainingTime -= Time.deltaTime;
                
                if (remainingTime < 30f)
                {
                    // Below 30 s the music speeds up linearly: 15 s gives pitch 1.05, 0 s gives
                    // 1.1.
                    Music.pitch = 1 + (1f - remainingTime / 30f) * 0.1f;
                }
                else
                {
                    Music.pitch = 1f;
                }
                if (remainingTime < 15f)
                {
                    timeFlashProgress += Time.deltaTime;
                    if (timeFlashProgress > 0.5f)
                        timeFlashProgress = 0;
                }
                else
                {
                    timeFlashProgress = 0;
                }
                // Switching to Message mode keeps this block from running again before TimeUp
                // finishes.
                if (remainingTime <= 0)
                {
                    thisobj.buttons.HideButtons();
                    Music.pitch = 1f;
                    mode = GameMode.Message;
                    Busy = true;
                    StartCoroutine(TimeUp());
                    lcd.Reset();
                    lcd.Message = "Time Up!";
                }
            }

			PathControl.delay = speedDelay[(int)speed];
			break;
        case GameMode.Menu:
        case GameMode.Message:
            break;
		}

        if (mode == GameMode.Stats)
        {
            // At 2 per second the slide takes 0.5 s each way.
            statShowLerp = Mathf.Clamp01(statShowLerp + Time.deltaTime * 2);
        }
        else
        {
            statShowLerp = Mathf.Clamp01(statShowLerp - Time.deltaTime * 2);
        }
        calculator.localPosition = Vector3.Lerp(new Vector3(0, 0, 10), new Vector3(0, -6.5f, 10), Mathf.SmoothStep(0f, 1f, statShowLerp));
        background.renderer.material.color = Color.Lerp(new Color(0.1f, 0.1f, 0.1f), Color.white, statShowLerp);

		//Level Editor code
		if(mode == GameMode.Menu && currentMenu == Menus.MainMenu && !Busy && Input.GetKeyDown(KeyCode.F2))
			RunLevelEditor();
		// Return toggles between placing buttons and playing the built level in InGame mode;
		// returning stops the same key press reaching the other branch in this frame.
		if(LevelEditing && mode != GameMode.LevelEditor_PickingButtons && Input.GetKeyDown(KeyCode.Return))
		{
			mode = GameMode.LevelEditor_PickingButtons;
			return;
		}

		if(LevelEditing && mode == GameMode.LevelEditor_PickingButtons)
		{
			// Home copies the encoded level to the clipboard through a TextEditor.
			if(Input.GetKeyDown(KeyCode.Home))
			{
				TextEditor t = new TextEditor();
				t.content = new GUIContent(BuildLevelString());
				t.SelectAll();
				t.Copy();
				Debug.Log("Level String Copied");
			}
			if(Input.GetKeyDown(KeyCode.Return))
			{
				mode = GameMode.InGame;
				return;
			}
			// End toggles path recording. Starting clears the current path's records; stopping
			// removes the old point markers and rebuilds the points from every recorded path.
			if(Input.GetKeyDown(KeyCode.End))
			{
				if(!PathRecordBuilding)
				{
					levelPathRecords[currentPathID].Clear();
				}
				else
				{
					for(int y = 0; y < Buttons.hButtons; y++)
					{
						for(int x = 0; x < Buttons.wButtons; x++)
						{
							if(buttons.pathPoints[x, y] != null)
							{
								buttons.pathPoints[x, y].Remove();
								buttons.pathPoints[x, y] = null;
							}
						}
					}
					pathControl.SetPath(levelPathRecords);
					pathControl.AddPoints();
				}

				PathRecordBuilding = !PathRecordBuilding;
			}

            // Each spawn key i adds function i at a random free cell on the current path.
            for (int i = 0; i < Calculator.spawnButton.Length; i++)
            {
                if (Input.GetKeyDown(Calculator.spawnButton[i]))
                {
                    while (!buttons.AddButton((Calculator.Function)i, new Vector2(UnityEngine.Random.Range(0, Buttons.wButtons),
                        UnityEngine.Random.Range(0, Buttons.hButtons)), currentPathID, false)) { }
                }
            }

			// A digit key sets the path ID, or with left Shift the number, as the digit minus one.
			for(int i = 0; i < 10; i++)
			{
				if(Input.GetKeyDown(KeyCode.Alpha0 + i))
				{
					if(Input.GetKey(KeyCode.LeftShift))
					{
						currentNumber = i - 1;
					}
					else
					{
						currentPathID = i - 1;
					}
				}
			}

			// The mouse position snapped to a grid cell by buttons.Fit.
			Vector2 mousePos = buttons.Fit(camera.ScreenToWorldPoint(Input.mousePosition));

			if(PathRecordBuilding)
			{
				buttons.highlightCoordinates = mousePos;
				if(Input.GetMouseButtonDown(0))
				{
					// Ctrl and Alt give PressFull, Ctrl alone Drag, Alt alone PressAny, neither
					// PressEmpty.
					PathPoint.PathPointTypes type = PathPoint.PathPointTypes.PressEmpty;
					if(Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt))
						type = PathPoint.PathPointTypes.PressFull;
					else if(Input.GetKey(KeyCode.LeftControl))
						type = PathPoint.PathPointTypes.Drag;
					else if(Input.GetKey(KeyCode.LeftAlt))
						type = PathPoint.PathPointTypes.PressAny;

					levelPathRecords[currentPathID].Add(new PathRecord((int)mousePos.x, (int)mousePos.y, type, currentNumber, currentPathID));
				}
			}

			string points = string.Empty;
			// The count is shown only for a valid path ID, since the '0' key gives -1.
			if(currentPathID >= 0 && currentPathID < PathControl.maxPaths)
			{
				points = "Points: " + levelPathRecords[currentPathID].Count;
			}

            lcd.Expression = "PathID: " + currentPathID + "\nNum: " + currentNumber + "\n" + points;
		}
	}

	/// <summary>
	/// Starts the editor: stops the menu loop, makes one empty record list per path, clears the
	/// first eight cells of row 0 where the menu buttons sit, and enters button-picking mode.
	/// </summary>
	void RunLevelEditor()
	{
		breakMenuCoroutine = true;
		LevelEditing = true;
		levelPathRecords = new List<List<PathRecord>>();
		for(int i = 0; i < PathControl.maxPaths; i++)
		{
			levelPathRecords.Add(new List<PathRecord>());
		}
		mode = GameMode.LevelEditor_PickingButtons;

		for(int i = 0; i < 8; i++)
		{
			thisobj.buttons.RemoveButton(new Vector2(i, 0));
		}

        levelEdit = new LevelData();
	}

	/// <summary>
	/// Scans the grid row by row, records each button with its function and path ID, adds the
	/// recorded paths and takes the target from Calculator.lastResult, then returns the encoded
	/// level wrapped in double quotes.
	/// </summary>
	string BuildLevelString()
	{
		List<ButtonRecord> all = new List<ButtonRecord>();
        for (int y = 0; y < Buttons.hButtons; y++)
		{
			for(int x = 0; x < Buttons.wButtons; x++)
			{
				if(buttons.buttons[x, y] != null)
				{
					all.Add(new ButtonRecord(x, y, buttons.buttons[x, y].func, buttons.buttons[x, y].pathID));
				}
			}
		}
        LevelData lvl = new LevelData();
        lvl.buttons = all;
        lvl.points = levelPathRecords;
        lvl.target = Calculator.lastResult;
		return "\"" + lvl.EncodeLevelData() + "\"";
    }

	/// <summary>
	/// Each LCD cue clears lcdGlowAnimDone, stops every cue, then starts its own by name. Unity
	/// stops a coroutine by name only when it was started by name, so all five use the string
	/// overloads.
	/// </summary>
	public static void ActionPrompt()
	{
        lcdGlowAnimDone = false;
        StopLCDAnims();
		thisobj.StartCoroutine("ActionPromptCoroutine");
	}

	public static void Wrong()
	{
        lcdGlowAnimDone = false;
        StopLCDAnims();
		thisobj.StartCoroutine("WrongCoroutine");
	}

	public static void Correct()
	{
        lcdGlowAnimDone = false;
        StopLCDAnims();
		thisobj.StartCoroutine("CorrectCoroutine");
	}

	public static void Notice()
	{
        lcdGlowAnimDone = false;
        StopLCDAnims();
		thisobj.StartCoroutine("NoticeCoroutine");
	}

	public static void Flicker()
	{
        lcdGlowAnimDone = false;
        StopLCDAnims();
        thisobj.StartCoroutine("FlickerCoroutine");
	}

    static void StopLCDAnims()
    {
        thisobj.StopCoroutine("ActionPromptCoroutine");
        thisobj.StopCoroutine("WrongCoroutine");
        thisobj.StopCoroutine("CorrectCoroutine");
        thisobj.StopCoroutine("NoticeCoroutine");
        thisobj.StopCoroutine("FlickerCoroutine");
    }

    /// <summary>
    /// Set when a cue finishes its glow; cleared when a new cue starts.
    /// </summary>
    public static bool lcdGlowAnimDone = false;
    /// <summary>
    /// Three 0.05 s flashes, then a 1 s hold, in cyan at 15% brightness.
    /// </summary>
    IEnumerator ActionPromptCoroutine()
    {
        audio.clip = sfx_Action;
        audio.Play();
        Color c = Color.Lerp(Color.cyan, Color.black, 0.85f);
        for (int i = 0; i < 3; i++)
        {
            lcd.Glow(c);
            yield return new WaitForSeconds(0.05f);
            lcd.StopGlow();
            yield return new WaitForSeconds(0.05f);
        }
        lcd.Glow(c);
        yield return new WaitForSeconds(1f);
        lcd.StopGlow();
        lcdGlowAnimDone = true;
    }

	/// <summary>
	/// Four red 0.05 s flashes, then a 1 s hold.
	/// </summary>
	IEnumerator WrongCoroutine()
	{
        audio.clip = sfx_Wrong;
        audio.Play();
		for(int i = 0; i < 4; i++)
		{
            lcd.Glow(Color.red);
			yield return new WaitForSeconds(0.05f);
            lcd.StopGlow();
			yield return new WaitForSeconds(0.05f);
		}
        lcd.Glow(Color.red);
		yield return new WaitForSeconds(1);
        lcd.StopGlow();
        lcdGlowAnimDone = true;
	}

	/// <summary>
	/// A dim green glow held for 2.5 s.
	/// </summary>
	IEnumerator CorrectCoroutine()
	{
        audio.clip = sfx_Correct;
        audio.Play();
        lcd.Glow(Color.Lerp(Color.green, Color.black, 0.8f));
		yield return new WaitForSeconds(2.5f);
		lcd.StopGlow();
        lcdGlowAnimDone = true;
	}

    /// <summary>
    /// Yellow flashes and a 4 s hold at pitch 0.8; the pitch returns to 1 when the cue ends.
    /// </summary>
    IEnumerator NoticeCoroutine()
    {
        audio.clip = sfx_Action;
        audio.pitch = 0.8f;
        audio.Play();
        Color c = Color.Lerp(Color.yellow, Color.black, 0.85f);
        for (int i = 0; i < 3; i++)
        {
            lcd.Glow(c);
            yield return new WaitForSeconds(0.05f);
            lcd.StopGlow();
            yield return new WaitForSeconds(0.05f);
        }
        lcd.Glow(c);
        yield return new WaitForSeconds(4f);
        lcd.StopGlow();
        audio.pitch = 1;
        lcdGlowAnimDone = true;
    }

    /// <summary>
    /// A silent cyan glow followed by two quick flickers.
    /// </summary>
    IEnumerator FlickerCoroutine()
    {
        Color c = Color.Lerp(Color.cyan, Color.black, 0.85f);
        lcd.Glow(c);
        yield return new WaitForSeconds(0.5f);
        lcd.StopGlow();
        yield return new WaitForSeconds(0.05f);
        lcd.Glow(c);
        yield return new WaitForSeconds(0.05f);
        lcd.StopGlow();
        yield return new WaitForSeconds(0.05f);
        lcd.Glow(c);
        yield return new WaitForSeconds(0.05f);
        lcd.StopGlow();
        lcdGlowAnimDone = true;
    }

    /// <summary>
    /// Set by SpecialButton in Message mode to end the congratulations loop.
    /// </summary>
    bool stopCongrats = false;
    IEnumerator CongratulationsCoroutine()
    {
		lcd.Reset();
        // Ten frames, each filling three rows of 31 copies of one digit from 0 to 9, with the
        // pitch rising from 1.0 to 1.9.
        for (int j = 0; j < 10; j++)
        {
            string text = string.Empty;
            for (int i = 0; i < 3; i++)
            {
                for (int k = 0; k < 31; k++)
                {
                    text += (char)('0' + j);
                }
                text += "\n";
            }
            audio.clip = sfx_Action;
            audio.pitch = 1 + j / 10f;
            audio.Play();
            lcd.Expression = text;
            yield return new WaitForSeconds(0.1f);
        }
        audio.clip = sfx_Correct;
        audio.pitch = 2f;
        audio.Play();
        float colorIndex = 0;
        string str = string.Empty;
        // A 31-character band of four stars and four spaces; the bottom band is its reverse.
        for (int i = 0; i < 31; i++)
        {
            str += ((i % 8 < 4) ? "*" : " ");
        }
        string bottom = string.Empty;
        string top = str;
        for (int i = str.Length - 1; i >= 0; i--)
        {
            bottom += str[i];
        }
        string middle = "CONGRATULATIONS!";
        // pad is 31 - 16 = 15. The text bounces between 0 and 14 in 0.25 steps, and the loop adds
        // one space per started unit, so 2.25 gives 3 spaces.
        int pad = 31 - middle.Length;
        float currentPad = 0;
        float padDir = 0.25f;

        HelpHUD.Show(HelpHUD.CasualDone);
        ParticleEffect.Gravity(true);

        stopCongrats = false;
        while (!stopCongrats)
        {
            // The top band turns right by one character per frame and the bottom band turns left.
            top = top[top.Length - 1] + top.Substring(0, top.Length - 1);
            bottom = bottom.Substring(1) + bottom[0];
            currentPad += padDir;
            if (currentPad >= pad - 1)
                padDir = -Mathf.Abs(padDir);
            if (currentPad <= 0)
                padDir = Mathf.Abs(padDir);
            string tempmiddle = middle;
            for (int i = 0; i < currentPad; i++)
                tempmiddle = " " + tempmiddle;
            lcd.Expression = top + "\n" + tempmiddle + "\n" + bottom;
            // The colour index grows by 0.8 per frame and is truncated, so the colour changes
            // every one or two frames.
            Color c = PathControl.GetPathColor((int)colorIndex);
            colorIndex += 0.8f;
            // A brightness from 0 to 1 following a sine at 3 radians per second; below 0.2 the
            // glow is off, otherwise it is squared.
            float animShine = (Mathf.Sin(Time.time * 3) + 1) / 2f;
            if (animShine < 0.2f)
            {
                lcd.StopGlow();
            }
            else
            {
                animShine *= animShine;
                lcd.Glow(new Color(c.r * animShine, c.g * animShine, c.b * animShine));
            }
            for (int i = 0; i < 10; i++)
            {
                ParticleEffect.EmitCircle(c, new Vector3(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-10f, 10f), -8f), 10);
            }
            // About 16 frames per second until stopCongrats is set.
            yield return new WaitForSeconds(0.06f);
        }
        audio.pitch = 1;
        lcd.StopGlow();
        ParticleEffect.Gravity(false);
    }
}
