/*
 * Evaluates a text arithmetic expression and returns the number as an invariant-culture string.
 * First, bracketed variable names are replaced with their values. Next, each top-level
 * parenthesised group is evaluated recursively and spliced back in as a plain number. The
 * remaining text is split into number, word and single-character tokens, and operators are
 * collapsed by precedence level until one number token remains. Malformed input ends in an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public static class Parser
{
    /// <summary>
    /// Holds either a number, or an operator or function name whose Level decides when it is
    /// applied: 0 for negation "_", 1 for functions and "^", 2 for "*" and "/", and 3 for "+" and
    /// "-". Names outside the switch keep level 0.
    /// </summary>
    private class Token
    {
        public Token(string val)
        {
            this.val = val.Trim();
            switch (val)
            {
                case "_":
                    Level = 0;
                    break;
                case "Abs":
                case "Sin":
                case "Cos":
                case "Sqrt":
                case "^":
                    Level = 1;
                    break;
                case "*":
                case "/":
                    Level = 2;
                    break;
                case "+":
                case "-":
                    Level = 3;
                    break;
            }
        }
        public Token(double num)
        {
            Number = true;
            NumValue = num;
        }

        public int Level { get; private set; }
        string val;

        public bool Number { get; private set; }
        /// <summary>
        /// Set by NeedBoth or NeedRight during Perform, these flags tell Evaluate which neighbours
        /// the result replaces.
        /// </summary>
        public bool TakeLeft { get; private set; }
        public bool TakeRight { get; private set; }
        double numValue;
        public double NumValue
        {
            get
            {
                if (!Number)
                    throw new Exception("Not a number token!");
                return numValue;
            }
            private set
            {
                if (!Number)
                    throw new Exception("Not a number token!");
                numValue = value;
            }
        }

        /// <summary>
        /// Both neighbours must exist and be numbers, or a syntax error is thrown.
        /// </summary>
        public void NeedBoth(Token left, Token right)
        {
            if (left == null || right == null)
                throw new Exception("Syntax Error!");
            if (!left.Number || !right.Number)
                throw new Exception("Syntax Error!");
            TakeLeft = true;
            TakeRight = true;
        }

        public void NeedRight(Token right)
        {
            if (right == null)
                throw new Exception("Syntax Error!");
            if (!right.Number)
                throw new Exception("Syntax error!");
            TakeRight = true;
        }

        /// <summary>
        /// Computes this operator from its neighbouring tokens. "+" and "-" act as unary signs when
        /// there is no left neighbour, so "-3" gives -3.
        /// </summary>
        public double Perform(Token left, Token right)
        {
            switch (val)
            {
                case "_":
                    NeedRight(right);
                    return -right.NumValue;
                case "*":
                    NeedBoth(left, right);
                    return left.NumValue * right.NumValue;
                case "/":
                    NeedBoth(left, right);
                    return left.NumValue / right.NumValue;
                case "+":
                    if (left == null)
                    {
                        NeedRight(right);
                        return right.NumValue;
                    }
                    else
                    {
                        NeedBoth(left, right);
                        return left.NumValue + right.NumValue;
                    }
                case "-":
                    if (left == null)
                    {
                        NeedRight(right);
                        return -right.NumValue;
                    }
                    else
                    {
                        NeedBoth(left, right);
                        return left.NumValue - right.NumValue;
                    }
                case "^":
                    NeedBoth(left, right);
                    return Math.Pow(left.NumValue, right.NumValue);
                case "Abs":
                    NeedRight(right);
                    return Math.Abs(right.NumValue);
                case "Sqrt":
                    NeedRight(right);
                    return Math.Sqrt(right.NumValue);
                case "Sin":
                    NeedRight(right);
                    return Math.Sin(right.NumValue);
                case "Cos":
                    NeedRight(right);
                    return Math.Cos(right.NumValue);
                default:
                    throw new Exception("Syntax error!");

            }
        }
    }


    public static string Evaluate(string expression, Dictionary<string, string> variables = null)
    {
        // Each "[name]" is replaced by its value as raw text. For example, "[x]*2" with x = "5"
        // becomes "5*2".
        if (variables != null)
            foreach (var kvp in variables)
                expression = expression.Replace("[" + kvp.Key + "]", kvp.Value);
        string expr = string.Empty;
        int parenth = 0;
        int start = 0;
        // Depth counter: only characters at depth 0 are copied. A closing bracket that returns to
        // depth 0 evaluates the enclosed text recursively, and a depth below 0 means an unmatched
        // ")".
        for (int i = 0; i < expression.Length; i++)
        {
            if (expression[i] == '(')
            {
                if (parenth == 0)
                    start = i;
                parenth++;
            }
            else if (expression[i] == ')')
            {
                parenth--;
                // The result is written in fixed-point so the tokenizer sees only digits and a
                // dot. A leading "-" becomes "_" so it is read as negation, and the surrounding
                // spaces keep it apart from its neighbours.
                if (parenth == 0)
                    expr += " " + double.Parse(Evaluate(expression.Substring(start + 1, i - start - 1)), CultureInfo.InvariantCulture).ToString("F99", CultureInfo.InvariantCulture).Replace('-', '_') + " ";
                else if (parenth < 0)
                    throw new Exception("Syntax Error!");
            }
            else
            {
                if (parenth == 0)
                    expr += expression[i];
            }
        }
        List<Token> tokens = new List<Token>();
        bool number = false;
        bool text = false;
        string word = string.Empty;
        // A trailing space ends any number or word still being read at the end of the string.
        expr += " ";
        for (int i = 0; i < expr.Length; i++)
        {
            char ch = expr[i];
            // At a token boundary, the current character starts a number, a word, or, if it is any
            // other non-space character, a one-character operator token.
            if (!text && !number)
            {
                word = string.Empty;
                if (char.IsDigit(ch))
                    number = true;
                else if (char.IsLetter(ch))
                    text = true;
                else if (ch != ' ')
                    tokens.Add(new Token(ch.ToString()));
            }
            if (number)
            {
                if (char.IsDigit(ch) || ch == '.')
                    word += ch;
                else
                {
                    tokens.Add(new Token(double.Parse(word, CultureInfo.InvariantCulture)));
                    number = false;
                    // Stepping back re-reads the character that ended the number, so it can start
                    // the next token.
                    i--;
                }
            }
            if (text)
            {
                if (char.IsLetter(ch))
                    word += ch;
                else
                {
                    tokens.Add(new Token(word));
                    text = false;
                    i--;
                }
            }
        }
        // Applies operators one precedence level at a time, lowest level first. For "2+3*4" the
        // tokens are 2,+,3,*,4. At level 2, "*" becomes 12 and takes both neighbours, leaving
        // 2,+,12. At level 3, "+" gives 14.
        int level = 0;
        while (tokens.Count > 1)
        {
            int operators = 0;
            for (int i = 0; i < tokens.Count; i++)
            {
                if (!tokens[i].Number)
                    operators++;
                if (!tokens[i].Number && tokens[i].Level == level)
                {
                    Token left = null, right = null;
                    if (i > 0)
                        left = tokens[i - 1];
                    if (i < tokens.Count - 1)
                        right = tokens[i + 1];
                    Token cur = tokens[i];
                    // The operator is replaced in place by its result, the consumed neighbours are
                    // removed, and the scan restarts.
                    tokens[i] = new Token(cur.Perform(left, right));
                    if (cur.TakeLeft)
                        tokens.Remove(left);
                    if (cur.TakeRight)
                        tokens.Remove(right);
                    i = 0;
                }
            }
            // More than one token left with no operators means adjacent numbers that no level can
            // combine.
            if (operators == 0 && tokens.Count > 1)
                throw new Exception("Syntax Error");
            level++;
        }
        // Formatting with the invariant culture keeps the decimal separator a dot.
        return tokens[0].NumValue.ToString(CultureInfo.InvariantCulture);
    }
}
