/*
 * Slides a helper character and a speech text into view on request, and holds the tutorial hint
 * strings indexed by level. The static Show and Hide act on the single instance saved in Awake.
 * Each frame, Update eases both objects between their placed and hidden positions. Show does
 * nothing while the Hints setting is off.
 */
using UnityEngine;
using System.Collections.Generic;

public class HelpHUD : MonoBehaviour
{
	private Transform characterObj;
	private Transform textObj;
		
	private Vector3 characterBasePos;
	private Vector3 textBasePos;
	
	/// <summary>
	/// Set in Awake, so the static members need an instance to have awoken first or they
	/// dereference null.
	/// </summary>
	private static HelpHUD thisobj;
	
	/// <summary>
	/// Slide progress from 0 (hidden) to 1 (shown). It moves at 1.25 per second, so a full slide
	/// takes 0.8 seconds.
	/// </summary>
	private float showLerp = 0;
	private bool show = false;
	
	/// <summary>
	/// Keyed by level index; only the listed levels have a hint.
	/// </summary>
	public static Dictionary<int, string> LevelHelp = new Dictionary<int, string>()
		{
			{0, "Hi there! I'm LEDie and I'm here to help you with this game!\n" +
				"If you don't know what to do, press the <color=#88f>?</color> button.\n" +
				"Drag the buttons to the colored circles so the sequence\n" +
				"results in the number displayed on the display.\n" +
				"Press the <color=#00ff00>✓</color> button when you're ready."},
				
			{3, "<color=#ffff00>Tip:</color> If you drag a button over another button, they swap!"},
				
			{5, "Great, you handle the basics well!\n" +
				"Numbers don't always have to be single digit though.\n" +
				"Try putting more digits in a sequence!"},
				
			{10, "Doing good!\n" +
				 "Let's try adding multiplication and division to the mix!\n" +
				 "Remember the order of operations!\n" +
				 "× and ÷ go first, then + and -, evaluted from left to right."},
				
			{15, "Let's make things a bit more difficult!\n" +
				 "The sequence points don't have to be used just once!\n" +
				 "Pay attention to the order so you can use certain buttons\n" +
				 "more than once!"},
				
			{17, "<color=#ffff00>Tip:</color> Use the blue buttons with arrows to adjust\n" +
				 "the speed of the button presses."},
				
			{20, "Until now, you've encountered empty circles.\n" +
				 "These don't require buttons placed in them.\n" +
				 "The filled ones are not so benevolent though.\n" +
				 "You don't need to use all buttons to solve this puzzle,\n" +
				 "so feel free to leave the empty circles empty if needed!"},
				 
			{25, "Good progress! Let's make things a bit more difficult.\n" +
				 "Notice the new buttons with arrows.\n" +
				 "These swap surrounding buttons when pressed.\n" +
				 "Use it to move buttons around in mid-progress!"},
			
			{28, "<color=#ffff00>Tip:</color> Buttons don't have to be placed in the path at the\n" +
				 "beginning, they can be moved there by the swap buttons."},
			
			{30, "You seem to handle the button swaps well!\n" +
				 "This new button functions essentially the same, however\n" +
				 "it swaps buttons horizontally and vertically at once!"},
			
			{35, "Introducing the rotation button!\n" +
				"This one works similarly like the position swap buttons,\n" +
				"however it repositions surrounding buttons\n" +
				"in circular manner. Try it!"},
				
			{40, "Yay! What a clever boy! Or a girl! Or a tree! Or multiform...\n" +
				 "See the square path point with number in it?\n" +
				 "It allows you to press indicated number of buttons of\n" +
				 "your choice when encountered.\n" +
				 "Make the choice a wise one! ;)"},
				
			{45, "Awesome you made it so far!\n" +
				 "The rhombus path point works similarly to the square one.\n" +
				 "It allows you to drag a number of buttons of your choice\n" +
				 "when triggered. Again, use it wisely. And good luck!"},
				
			{47, "<color=#00ffff>Hint:</color> Dragging button on another one to swap them\n" +
				 "counts as one drag!"},
		};
		
	public static string BetaInfo = "Welcome to DeCalc beta and thank you for your interest!\n" +
									"All game modes work now, so you can try them out.\n" + 
									"Make sure you read the included README file\n" + 
									"for instructions and things to look for when\n" + 
									"providing feedback. I hope you'll have fun";
		
	public static string MainMenuInfo = "Welcome to DeCalc!\n" +
										"If you're playing for the first time, try the Casual Mode.\n" + 
										"It allows you to learn the game and solve puzzles\n" +
										"at your own pace.\n" + 
										"If you feel up to a challenge, try the Arcade Mode";
										
	public static string CasualDone = "You finished the first batch of levels in this game.\n"+
									  "I hope you enjoyed it and gave your brain a proper tease.\n"+ 
									  "While the new levels and features are cooked,\n" +
									  "try out the Endless/Arcade mode for more smart fun!\n" +
									  "Thanks for playing!";
	
	
	void Awake()
	{
		thisobj = this;
		// The children must be named Character and Text, and their positions at load become the
		// fully shown positions.
		this.characterObj = transform.Find("Character");
		this.textObj = transform.Find("Text");
		this.characterBasePos = characterObj.position;
		this.textBasePos = textObj.position;
	}
	
	void Update()
	{
		// SmoothStep eases the slide. The offset factor is 1 when hidden and 0 when shown, so at
		// full hide the character sits 6 units left and the text 8 units down. At showLerp 0.5
		// both objects sit halfway.
		float smoothShortSlideIn = 1 - Mathf.SmoothStep(0,1,showLerp);
		
		characterObj.position = characterBasePos + Vector3.left * 6 * smoothShortSlideIn;
		textObj.position = textBasePos + Vector3.down * 8 * smoothShortSlideIn;

		
		// Clamping keeps progress within 0–1, and the new value takes effect on the next frame's
		// positions.
		showLerp = Mathf.Clamp01(showLerp + Time.deltaTime * (show?1.25f:-1.25f));	
	}
	
	public static void Show(string str)
	{
		if(!DataManager.Hints)
			return;
		
		// Random.Range with ints excludes the upper bound, so one of path colors 0–7 is picked.
		LEDie.lightColor = PathControl.GetPathColor(UnityEngine.Random.Range(0, PathControl.maxPaths));
		thisobj.textObj.GetComponent<TextMesh>().text = str;
		thisobj.show = true;
	}
	
	public static void Hide()
	{
		thisobj.show = false;
	}
	
	/// <summary>
	/// Reports the requested state, not whether the slide has finished.
	/// </summary>
	public static bool Shown
	{
		get
		{
			return thisobj.show;
		}
	}
}
