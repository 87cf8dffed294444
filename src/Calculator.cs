/*
 * Builds the typed expression from key functions, keeping a display string with × and ÷ beside an
 * evaluable one with * and /, and in Finish turns the evaluable one into a result string through
 * Parser.Evaluate. It also maps functions to labels and to the keyboard keys that spawn them.
 * Reset clears both strings but keeps Ans.
 */
using UnityEngine;

public static class Calculator
{
	/// <summary>
	/// num0 to num9 and swap_h to rotate_ccw must stay consecutive, since Label and the key table
	/// use arithmetic on them; TERMINATOR sizes the key table.
	/// </summary>
	public enum Function
	{
		NONE = 0,
		num0 = 1,
		num1,
		num2,
		num3,
		num4,
		num5,
		num6,
		num7,
		num8,
		num9,
		add_op = 12,
		sub_op,
		mul_op,
		div_op,
		leftP = 22,
		rightP,
		swap_h = 44,
		swap_v,
		swap_hv,
		rotate_cw,
		rotate_ccw,
		special_OK,
		special_back,
		special_left,
		special_right,
		special_up,
		special_down,
		special_help,
		TERMINATOR
	}

	public static string displayText = string.Empty;
	static string expression = string.Empty;
	public static double? Ans, M, X, Y, Z;
	public static string lastResult;
	public static KeyCode[] spawnButton = SpawnButtons();

	static KeyCode[] SpawnButtons()
	{
		// Functions with no key keep KeyCode.None, the default 0.
		KeyCode[] keys = new KeyCode[(int)Function.TERMINATOR];
		for (int i = 0; i < 10; i++)
			keys[(int)Function.num0 + i] = KeyCode.Keypad0 + i;
		keys[(int)Function.add_op] = KeyCode.KeypadPlus;
		keys[(int)Function.sub_op] = KeyCode.KeypadMinus;
		keys[(int)Function.mul_op] = KeyCode.KeypadMultiply;
		keys[(int)Function.div_op] = KeyCode.KeypadDivide;
		keys[(int)Function.leftP] = KeyCode.LeftBracket;
		keys[(int)Function.rightP] = KeyCode.RightBracket;
		keys[(int)Function.swap_h] = KeyCode.H;
		keys[(int)Function.swap_v] = KeyCode.V;
		keys[(int)Function.swap_hv] = KeyCode.X;
		keys[(int)Function.rotate_cw] = KeyCode.R;
		keys[(int)Function.rotate_ccw] = KeyCode.L;
		return keys;
	}

	public static string Label(Function func)
	{
		if (func >= Function.num0 && func <= Function.num9)
			return (func - Function.num0).ToString();
		switch (func)
		{
			case Function.add_op:
				return "+";
			case Function.sub_op:
				return "-";
			case Function.mul_op:
				return "×";
			case Function.div_op:
				return "÷";
			case Function.leftP:
				return "(";
			case Function.rightP:
				return ")";
		}
		// Other functions return their own name, which InputData treats as having no label.
		return func.ToString();
	}

	public static void Reset()
	{
		displayText = string.Empty;
		expression = string.Empty;
	}

	public static void InputData(Function func)
	{
		string text = Label(func);
		if (text == func.ToString()) //no label: the function enters nothing
			return;
		displayText += text;
		// Pressing 2, ×, 3 gives display "2×3" and expression "2*3".
		expression += text == "×" ? "*" : text == "÷" ? "/" : text;
	}

	public static string Finish()
	{
		string result;
		if (expression.Length == 0)
		{
			result = "No Input";
		}
		else
		{
			try
			{
				result = Parser.Evaluate(expression);
			}
			catch (System.Exception)
			{
				result = "Syntax Error!";
			}
		}
		lastResult = result;
		double value;
		// Ans changes only when the result parses as a number, so "No Input" and "Syntax Error!"
		// keep the previous Ans.
		if (double.TryParse(result, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
			Ans = value;
		return result;
	}
}
