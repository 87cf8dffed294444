/*
 * Builds a random puzzle level by laying an arithmetic expression as a walk across the button
 * grid. GenerateLevel(int) gathers the weighted configurations allowed at a difficulty, tunes them
 * and draws one by weight. GenerateLevel(GenConfig) then picks operators and numbers and splits
 * the expression into single-character tokens. Each token goes on a fresh grid cell, Move steers
 * the walk, and each token is fed to the shared static Calculator so the target equals the
 * expression's value. A dead-end walk, too many iterations or a syntax error is caught, and
 * generation restarts with the same settings.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelGenerator {
		/// <summary>
		/// Eight headings in clockwise order from up. TERMINATOR is only the count used to draw and
		/// loop over directions.
		/// </summary>
		private enum Dir: int
		{
			u = 0,
			ur = 1,
			r = 2,
			dr = 3,
			d = 4,
			dl = 5,
			l = 6,
			ul = 7,
			TERMINATOR = 8
		}
	
		/// <summary>
		/// Settings for one kind of level. Entry i of digits is how many (i+1)-digit numbers the
		/// expression gets, so {2,1} means two one-digit numbers and one two-digit number.
		/// Repeating an operator in allowedOps raises its chance of being drawn.
		/// </summary>
		public class GenConfig
		{
			public GenConfig ()
			{
			}
			public int[] digits; //current number of digits
			public int maxPaths; //max number of paths
			public Calculator.Function[] allowedOps; // possible operations
			public float parenthesisProbability; // a chance that digits will be buried inside () -> more complex expression
			public bool reuse; //if path should reuse other path's plates
			public bool drag; //enable path drag
			public bool press; //enable path press (presses buttons)
			public float fakePointProbability; //a chance to add fake empty (no effect on button) path on an tile
			public int maxFakePoints; //maximum number of fake points
			public int maxFakeButtons; //maximum number of random functions
			public int maxParenthesis; // max number of parenthesis
		}
	
		// generates levels...
		public static LevelData GenerateLevel(int difficulty)
		{
			// config: 
			//	Tuple (Spawn Probability, GenConfig)
			List<KeyValuePair<int, GenConfig>> configs = new List<KeyValuePair<int, GenConfig>> ();
		
			// Each difficulty adds its configurations to those of all lower levels, so easy shapes
			// stay in the draw with smaller relative weight. Keys are draw weights, not
			// percentages.
			if (difficulty >= 0)
			{
				configs.Add (new KeyValuePair<int, GenConfig> (80, new GenConfig () {
					digits = new int[] {2,1},
					allowedOps = new Calculator.Function[] {Calculator.Function.add_op,Calculator.Function.sub_op},
				}));
				configs.Add (new KeyValuePair<int, GenConfig> (80, new GenConfig () {
					digits = new int[] {3},
					allowedOps = new Calculator.Function[] {Calculator.Function.add_op,Calculator.Function.sub_op},
				}));
				configs.Add (new KeyValuePair<int, GenConfig> (60, new GenConfig () {
					digits = new int[] {0,2},
					allowedOps = new Calculator.Function[] {Calculator.Function.add_op,Calculator.Function.sub_op},
				}));
				configs.Add (new KeyValuePair<int, GenConfig> (25, new GenConfig () {
					digits = new int[] {3},
					allowedOps = new Calculator.Function[] {
						Calculator.Function.mul_op,
						Calculator.Function.mul_op, 
						Calculator.Function.mul_op,
						Calculator.Function.add_op,
					},
				}));
			}
		
			if (difficulty >= 1) {
				configs.Add (new KeyValuePair<int, GenConfig> (150, new GenConfig () {
					digits = new int[] { 2, 1 },
					allowedOps = new Calculator.Function[] { 
						Calculator.Function.add_op, 
						Calculator.Function.sub_op, 
						Calculator.Function.mul_op, 
						Calculator.Function.div_op,
						Calculator.Function.mul_op,
						Calculator.Function.div_op,
					},
				}));
				configs.Add (new KeyValuePair<int, GenConfig> (150, new GenConfig () {
					digits = new int[] { 3, 1 },
					allowedOps = new Calculator.Function[] { Calculator.Function.add_op, Calculator.Function.sub_op },
				}));
			}
		
			if (difficulty >= 2) {
				configs.Add (new KeyValuePair<int, GenConfig> (150, new GenConfig () {
					digits = new int[] { 4 },
					allowedOps = new Calculator.Function[] { Calculator.Function.add_op, Calculator.Function.sub_op },
				}));
				configs.Add (new KeyValuePair<int, GenConfig> (150, new GenConfig () {
					digits = new int[] { 3, 1 },
					allowedOps = new Calculator.Function[] { Calculator.Function.add_op, Calculator.Function.sub_op, Calculator.Function.mul_op},
				}));
				configs.Add (new KeyValuePair<int, GenConfig> (150, new GenConfig () {
					digits = new int[] { 3, 1 },
					allowedOps = new Calculator.Function[] { Calculator.Function.add_op, Calculator.Function.sub_op, Calculator.Function.mul_op},
				}));
			}
		
			if (difficulty >= 3) {
				configs.Add (new KeyValuePair<int, GenConfig> (150, new GenConfig () {
					digits = new int[] { 4 },
					allowedOps = new Calculator.Function[] { 
						Calculator.Function.add_op, 
						Calculator.Function.sub_op, 
						Calculator.Function.mul_op, 
						Calculator.Function.div_op
						, Calculator.Function.mul_op
						, Calculator.Function.div_op
					},
				}));
				configs.Add (new KeyValuePair<int, GenConfig> (150, new GenConfig () {
					digits = new int[] { 3, 2},
					allowedOps = new Calculator.Function[] { Calculator.Function.add_op, Calculator.Function.sub_op, Calculator.Function.mul_op },
				}));
			}
		
			if (difficulty >= 4) {
				configs.Add (new KeyValuePair<int, GenConfig> (150, new GenConfig () {
					digits = new int[] { 3,3 },
					allowedOps = new Calculator.Function[] { 
						Calculator.Function.add_op, 
						Calculator.Function.sub_op, 
						Calculator.Function.mul_op, 
						Calculator.Function.div_op,
						Calculator.Function.mul_op,
						Calculator.Function.div_op
					},
				}));
			}
		
			// Difficulties 0 and 1 keep the GenConfig defaults of zero, so their levels get no
			// parentheses, fake points, fake buttons or extra path IDs. From difficulty 2 on,
			// every configuration gets the same tuning, with 4 having the largest limits.
			foreach (KeyValuePair<int, GenConfig> item in configs) {
				if (difficulty == 2) {
					item.Value.parenthesisProbability = 0.1f;
					item.Value.maxFakeButtons = 1;
					item.Value.maxFakePoints = 1;
					item.Value.maxParenthesis = 1;
					item.Value.fakePointProbability = 0.15f;
					item.Value.maxPaths = 1;
				}
			
				if (difficulty == 3) {
					item.Value.parenthesisProbability = 0.15f;
					item.Value.maxFakeButtons = 2;
					item.Value.maxFakePoints = 2;
					item.Value.maxParenthesis = 1;
					item.Value.fakePointProbability = 0.15f;
					item.Value.maxPaths = 3;
				}
				
				if (difficulty == 4) {
					item.Value.parenthesisProbability = 0.2f;
					item.Value.maxFakeButtons = 3;
					item.Value.maxFakePoints = 2;
					item.Value.maxParenthesis = 2;
					item.Value.fakePointProbability = 0.2f;
					item.Value.maxPaths = 5;
				}
			}
		
			// Weighted draw: rand lies in [0, sum), and the first configuration whose running
			// total exceeds it wins. At difficulty 0 the weights are 80, 80, 60 and 25 (sum 245).
			// A rand of 170 passes 80 and 160 and stops at 220, picking the third configuration.
			int sum = 0;
			foreach (KeyValuePair<int, GenConfig> item in configs) {
				sum += item.Key;
			}
		
			int rand = Random.Range(0, sum);
			int current = 0;
		
			foreach (KeyValuePair<int, GenConfig> item in configs) {
				current += item.Key;
			
				if (current > rand) {
					return GenerateLevel(item.Value);
				}
			}
		
			// Reached only when no configuration was added, as for a negative difficulty.
			return null;
		}

		//generates a new level
		public static LevelData GenerateLevel(GenConfig conf)
		{
			// clone it...
			{
				// Works on a field-by-field copy with its own arrays, and the retry in the catch
				// block passes this copy on.
				GenConfig original = conf;
				conf = new GenConfig ();
				conf.allowedOps = (Calculator.Function[])original.allowedOps.Clone ();
				conf.digits = (int[])original.digits.Clone ();
				conf.drag = original.drag;
				conf.fakePointProbability = original.fakePointProbability;
				conf.maxFakeButtons = original.maxFakeButtons;
				conf.maxFakePoints = original.maxFakePoints;
				conf.maxParenthesis = original.maxParenthesis;
				conf.maxPaths = original.maxPaths;
				conf.parenthesisProbability = original.parenthesisProbability;
				conf.press = original.press;
				conf.reuse = original.reuse;
				
			}
			
			try {
			
				// prepare buttons matrix and generate irregular polygon
				ButtonRecord[,] buttons = new ButtonRecord[Buttons.wButtons, Buttons.hButtons];
			
				List<PathRecord> path = new List<PathRecord> ();
				List<ButtonRecord> rec = new List<ButtonRecord> ();

				// Starts near the grid centre, at most three columns and one row off it, since the
				// int overload of Random.Range excludes its upper bound.
				int x = Buttons.wButtons / 2 + UnityEngine.Random.Range(-3, 4); 
				int y = Buttons.hButtons / 2 + UnityEngine.Random.Range(-1, 2); 
			
				Dir dir = (Dir)(Random.Range(0, (int)Dir.TERMINATOR));
			
				// Calculator is static and shared, so it is cleared before any token is fed.
				Calculator.Reset ();
			
				int[] digits = (int[])conf.digits.Clone ();
			
				bool digitPhase = true;
				string currentExpr = string.Empty;
				Calculator.Function currentRand = Calculator.Function.NONE;
				Calculator.Function prevFunction = Calculator.Function.NONE;
			
				float currentExprResult = 0f;
				float? justDivided = null;
			
				int currentParenthesisCounter = 0;
				int currentFakePointCounter = 0;
				int currentPathID = 0;
			
				int iter = 0;
			
			
				// Each pass emits exactly one token: either one character of the pending number
				// text, or the pending operator once that text is used up. The loop ends when all
				// digit counts are spent and the text is empty, so no operator follows the last
				// number.
				while (HasDigits(digits) || currentExpr != string.Empty) {
				
					iter++;
					// Bounds the whole attempt. The throw is caught below and restarts generation.
					if (iter > 200)
						throw new System.Exception("Over 200 interations");
					// Draws the operator that follows the next number before that number is made,
					// because the operator decides the number's length and, for division, its
					// value.
					if (currentRand == Calculator.Function.NONE) {
						do {
							iter++;
							if (iter > 200)
								throw new System.Exception("Over 200 interations inside pick operator");
						
							bool restart = true;
						
							currentRand = conf.allowedOps [Random.Range(0, conf.allowedOps.Length)];
						
							// restart stays true to accept the draw and break out. It is cleared,
							// forcing another draw, after two divisions or two multiplications in
							// a row, or for a multiplication once the running product exceeds 11.
							if (prevFunction == Calculator.Function.div_op && currentRand == Calculator.Function.div_op)
								restart = false;
							if (prevFunction == Calculator.Function.mul_op && currentRand == Calculator.Function.mul_op)
								restart = false;
							if (currentExprResult > 11 && currentRand == Calculator.Function.mul_op)
								restart = false;
						
							if (restart)
								break;
						
						} while(true);
					}
				
					if (digitPhase) {
						// PickDigits spends one count from digits. Next to a multiplication or
						// before a division, the number is still forced to one digit.
						int digitNum = PickDigits (digits);
						if (currentRand == Calculator.Function.div_op)
							digitNum = 1;
						if (currentRand == Calculator.Function.mul_op || prevFunction == Calculator.Function.mul_op)
							digitNum = 1;
					
						// One-digit numbers lie in 0..9 and n-digit ones in [10^(n-1), 10^n), so
						// two digits give 10..99. After a division, the stored divisor is used
						// instead of a random value.
						float digit = justDivided ?? UnityEngine.Random.Range(digitNum == 1 ? 0 : (int)Mathf.Pow(10, digitNum - 1), (int)Mathf.Pow(10, digitNum));
						justDivided = null;

						// Makes the dividend an exact multiple of the next divisor. With a drawn 7
						// and divisor 3, the text becomes 21, the next number is forced to 3, and
						// 21/3 gives 7.
						if (currentRand == Calculator.Function.div_op) {
							justDivided = UnityEngine.Random.Range (1, 10);
							digit *= justDivided ?? 1;
						}


					
						// currentExprResult tracks only the current run of multiplications and
						// divisions. It starts at the number before a * or /, is scaled by each
						// later factor, and is 0 otherwise. The operator draw reads it.
						if (prevFunction == Calculator.Function.mul_op)
							currentExprResult *= digit;
						else if (prevFunction == Calculator.Function.div_op)
							currentExprResult /= digit;
						else if (currentRand == Calculator.Function.mul_op || currentRand == Calculator.Function.div_op)
							currentExprResult = digit;
						else
							currentExprResult = 0;
					
					
						// Capped by maxParenthesis per level, this replaces the number with a
						// bracketed pair "a c b". In the *, / and + branches the pair evaluates to
						// the number itself.
						if (currentParenthesisCounter < conf.maxParenthesis && UnityEngine.Random.Range(0f, 1f) < conf.parenthesisProbability) {

							currentParenthesisCounter++;


						
							float chance = UnityEngine.Random.Range(0f, 1f);
						
							float a, b;
							char c;
						
							if (chance < 0.1f) {
								//mul
								c = '*';
								// b is a divisor from PickDivisor, or 1 when there is none, so
								// digit / b is whole. For example, 12 with b 4 gives (3*4), or
								// (4*3) after the coin flip.
								b = PickDivisor((int)digit);
								a = digit / b;
							
								if (UnityEngine.Random.Range(0, 2) == 0) {
									float t = a;
									a = b;
									b = t;
								}
							} else if (chance < 0.2f) {
								//div
								c = '/';
								// b is 1..10 and a is the number times b, so a / b returns the
								// number exactly. For example, 6 with b 4 gives (24/4).
								b = UnityEngine.Random.Range(1, 11);
								a = digit * b;
							} else if (chance < 0.7f) {
								//min
								c = '-';
								// b is a whole value in [0, 1.3 × number) and a = number + b. The
								// 30% branch writes the two operands in reverse order.
								b = (int)UnityEngine.Random.Range(0, digit * 1.3f);
								a = digit + b;
							
								if (UnityEngine.Random.Range(0f, 1f) < 0.3f) {
									float t = a;
									a = b;
									b = t;
								}
							} else {
								//plu
								c = '+';
								// b is a whole value below the number, so both operands stay
								// non-negative. For example, 9 with b 4 gives (5+4).
								b = (int)UnityEngine.Random.Range(0, digit);
								a = digit - b;
							}
						
							currentExpr = "(" + a + c + b + ")";
						
							Debug.Log ("GenDigit: " + currentExpr);
						
						} else
							currentExpr = digit.ToString ();
						
						digitPhase = false;
					}
				
					Calculator.Function inputFunc;
				
					// Each leading character maps to one calculator function and is cut off, so
					// text like (3*4) becomes five buttons in order.
					if (currentExpr != string.Empty) {
						if (currentExpr [0] == '+')
							inputFunc = Calculator.Function.add_op;
						else if (currentExpr [0] == '-')
							inputFunc = Calculator.Function.sub_op;
						else if (currentExpr [0] == '*')
							inputFunc = Calculator.Function.mul_op;
						else if (currentExpr [0] == '/')
							inputFunc = Calculator.Function.div_op;
						else if (currentExpr [0] == '(')
							inputFunc = Calculator.Function.leftP;
						else if (currentExpr [0] == ')')
							inputFunc = Calculator.Function.rightP;
						else {
						//0 -> func:1, 1->func:2;
							inputFunc = Calculator.Function.num0 + (currentExpr [0] - '0');
						}
						currentExpr = currentExpr.Substring (1);
					} else {
						// With the text used up, the operator drawn earlier is emitted. It becomes
						// prevFunction for the next number, and a new number is due.
						inputFunc = currentRand;
						prevFunction = currentRand;
						currentRand = Calculator.Function.NONE;
						digitPhase = true;
					}
				
					// Every token gets a path point on its cell, about one in five marked
					// PressEmpty and the rest PressFull.
					path.Add (new PathRecord (x, y, Random.Range (0f, 1f) < 0.2f ? 
					                          PathPoint.PathPointTypes.PressEmpty : PathPoint.PathPointTypes.PressFull, 0, currentPathID));
				
					int usePathID = -1;
				
					if (conf.maxPaths != 0 && Random.Range (0f, 1f) < 0.3f)
						usePathID = currentPathID;
						
					
					// The button's own coordinates stay -1, so the grid slot and the path record
					// hold where it sits.
					buttons [x, y] = new ButtonRecord (-1, -1, inputFunc, -1);
					rec.Add (buttons [x, y]);
					
					// Advances x, y and dir to a free neighbouring cell, where the next token or
					// fake point lands.
					Move (buttons, ref x, ref y, ref dir);
				
					// The Calculator receives the same token sequence the buttons spell out, so
					// its final result matches the expression on the board.
					Calculator.InputData (inputFunc);
				
					// Each step has a 15% chance to raise the path ID used for later points, up to
					// maxPaths itself.
					if (currentPathID < conf.maxPaths && Random.Range (0f, 1f) < 0.15f)
						currentPathID++;
				
				
					// Adds an optional decoy cell: a NONE button plus a PressEmpty point, then a
					// further move, so the next token sits one cell beyond it.
					if (currentFakePointCounter < conf.maxFakePoints && Random.Range (0f, 1f) < conf.fakePointProbability) {
						buttons [x, y] = new ButtonRecord (-1, -1, Calculator.Function.NONE, -1);
						path.Add (new PathRecord (x, y, PathPoint.PathPointTypes.PressEmpty, 0, currentPathID));
						Move (buttons, ref x, ref y, ref dir);
						currentFakePointCounter++;
					}
				
				
				}

				// Finish yields the target text. A result containing "Syntax" sends the attempt
				// into the retry.
				string sol = Calculator.Finish ();

				if (sol.Contains ("Syntax"))
					throw new System.Exception("Syntax Error in generated expression!\n" + Calculator.displayText);


				// The upper bound is exclusive and negatives clamp to 0. With maxFakeButtons 3,
				// the draw of -10..2 adds one or two decoys in 2 of 13 cases and none otherwise;
				// with 0 it adds none.
				int falseButtons = Mathf.Max(0, UnityEngine.Random.Range(-10, conf.maxFakeButtons));
			
				// Decoy functions come from the ten digit functions plus the level's operators,
				// with duplicates in allowedOps counted again.
				List<Calculator.Function> allowedOps2 = new List<Calculator.Function>();
			
				for (int i = 0; i < 10; i++)
					allowedOps2.Add(Calculator.Function.num0 + i);
			
				allowedOps2.AddRange(conf.allowedOps);
			
				for (int i = 0; i < falseButtons; i++) {
					//pick random position
					rec.Add(new ButtonRecord (-1, -1, allowedOps2[Random.Range(0, allowedOps2.Count)], -1));
				}
			
			
				LevelData dat = new LevelData ();
				dat.buttons = rec;
				// All path points go into list 0, whatever path IDs they carry.
				dat.points [0] = path;
				dat.target = sol;
			
				Debug.Log ("Generated solution: " + Calculator.displayText);
				Debug.Log ("Generated in " + iter + " iterations");
				return dat;
			}
		catch(System.Exception ex) {
				Debug.Log("LevelGenError: "+ex.ToString());
				// Retries with the copied configuration. Each failure adds one level of recursion
				// until an attempt succeeds.
				return GenerateLevel(conf);
				}
		}
	
		/// <summary>
		/// Draws random indices until one still has a count left, spends it, and returns index + 1
		/// as the digit length. If no count is above 0, the loop never ends.
		/// </summary>
		private static int PickDigits (int[] digits)
	{
		int x = 0;
		do {
			x = Random.Range (0, digits.Length);
		} while(digits[x] == 0);
		digits [x]--;
		return x + 1;
	}
	
		/// <summary>
		/// True while any length still has a number to place.
		/// </summary>
		private static bool HasDigits (int[] digits)
	{
		for (int i = 0; i < digits.Length; i++) {
			if (digits [i] > 0) {
				return true;
			}
		}
		return false;
	}

	    /// <summary>
	    /// Moves one cell from (x, y). Candidates are all directions except straight back that stay
	    /// on the grid and land on an empty cell. The current heading is kept when possible, with a
	    /// 25% chance of a random turn. With no candidate it throws, which ends the attempt.
	    /// </summary>
	    private static void Move (ButtonRecord[,] buttons, ref int x, ref int y, ref Dir dir)
	{
		Dir inverseDir = InverseDir (dir);
	
		List<Dir> possibleMoves = new List<Dir> ();
	
		for (int i = 0; i < (int)Dir.TERMINATOR; i++) {
			if (i == (int)inverseDir)
				continue;
		
		
			int nextX = x + DirX ((Dir)i);
			int nextY = y + DirY ((Dir)i);
		
		
			if (nextX < 0 || nextX >= Buttons.wButtons)
				continue;
			if (nextY < 0 || nextY >= Buttons.hButtons)
				continue;
				
			if (buttons[nextX, nextY] != null)
				continue;
		
			possibleMoves.Add ((Dir)i);
		}
	
		if (possibleMoves.Count == 0) {
			throw new System.Exception ("Can't move anywhere!");
		}
	
		if (!possibleMoves.Contains (dir) || Random.Range(0f, 1f) < 0.25f) {
			dir = possibleMoves [Random.Range (0, possibleMoves.Count)];
		}
	
		x += DirX (dir);
		y += DirY (dir);
	}
	
		//pick divisors in range [2, num/2]
		private static int PickDivisor (int num)
	{
		// Collects divisors from 2 to num/2, so 12 gives 2, 3, 4 and 6. Primes, 0 and values below
		// 4 have none, so 1 is returned.
		List<int> ls = new List<int> ();
	
		for (int i = 2; i < num / 2 + 1; i++) {
			if (num % i == 0) {
				ls.Add (i);
			}
		}
		if (ls.Count == 0)
			return 1;
		return ls [Random.Range (0, ls.Count)];
	}

		/// <summary>
		/// Returns the opposite heading, which Move uses to bar stepping straight back. TERMINATOR
		/// has no opposite and throws.
		/// </summary>
		private static Dir InverseDir (Dir dir)
		{
			switch (dir) {
				case Dir.dl:
					return Dir.ur;
				case Dir.d:
					return Dir.u;
				case Dir.dr:
					return Dir.ul;
				case Dir.l:
					return Dir.r;
				case Dir.r:
					return Dir.l;
				case Dir.u:
					return Dir.d;
				case Dir.ul:
					return Dir.dr;
				case Dir.ur:
					return Dir.dl;
				default:
					throw new System.Exception ("InverseDir Wrong argument!");
			}
		}

		/// <summary>
		/// Gives the column offset: +1 for any rightward heading, -1 for leftward, and 0 for
		/// straight up or down.
		/// </summary>
		private static int DirX (Dir dir)
		{
			switch (dir) {
				case Dir.ur:
				case Dir.r:
				case Dir.dr:
					return 1;
				case Dir.dl:
				case Dir.l:
				case Dir.ul:
					return -1;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Gives the row offset: +1 for downward headings and -1 for upward, so row numbers grow
		/// downwards.
		/// </summary>
		private static int DirY (Dir dir)
		{
			switch (dir) {
				case Dir.dr:
				case Dir.d:
				case Dir.dl:
					return 1;
				case Dir.ul:
				case Dir.u:
				case Dir.ur:
					return -1;
				default:
					return 0;
			}
		}
}
