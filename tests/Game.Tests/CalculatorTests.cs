/*
 * Checks the shared static Calculator: results, the expression it shows, error texts and output
 * that does not depend on culture.
 */
using System.Globalization;
using Xunit;
using F = Calculator.Function;

public class CalculatorTests
{
	/// <summary>
	/// Starts from Reset so that no earlier test's input remains, then feeds the functions in order
	/// and returns Finish's text.
	/// </summary>
	static string Enter(params F[] functions)
	{
		Calculator.Reset();
		foreach (F function in functions)
			Calculator.InputData(function);
		return Calculator.Finish();
	}

	[Fact]
	public void LevelSolutionGivesItsTarget()
	{
		LevelData level = new LevelData(Levels.levels[14]);
		Assert.Equal("-7", Enter(level.buttons.ConvertAll(b => b.function).ToArray()));
		// Division binds first: 24÷6 gives 4, and 5-4-8 gives -7.
		Assert.Equal("5-24÷6-8", Calculator.displayText);
		Assert.Equal(level.target, Calculator.lastResult);
	}

	[Fact]
	public void NothingEnteredGivesNoInput()
	{
		Assert.Equal("No Input", Enter(F.swap_h));
	}

	[Theory]
	[InlineData(F.num3, F.add_op, F.mul_op, F.num2)]
	[InlineData(F.num3, F.rightP)]
	public void SyntaxErrorIsReported(params F[] functions)
	{
		Assert.Equal("Syntax Error!", Enter(functions));
	}

	[Fact]
	public void DecimalResultsReadTheSameInACommaCulture()
	{
		// German culture writes 1.5 as 1,5, so this checks that both the text and Ans keep the
		// point.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Assert.Equal("1.5", Enter(F.leftP, F.num1, F.div_op, F.num2, F.rightP, F.add_op, F.num1));
			Assert.Equal(1.5, Calculator.Ans);
		}
		finally
		{
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		}
	}

	[Fact]
	public void MultiplyAndDivideShowAsSigns()
	{
		Assert.Equal("4", Enter(F.num8, F.mul_op, F.num2, F.div_op, F.num4));
		Assert.Equal("8×2÷4", Calculator.displayText);
	}
}
