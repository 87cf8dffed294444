using Xunit;
using F = Calculator.Function;

public class CalculatorTests
{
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
	public void MultiplyAndDivideShowAsSigns()
	{
		Assert.Equal("4", Enter(F.num8, F.mul_op, F.num2, F.div_op, F.num4));
		Assert.Equal("8×2÷4", Calculator.displayText);
	}
}
