/*
 * Evaluates an arithmetic string to a float and returns 0 if anything throws. Max(a,b),
 * Random(a,b) and Min(a,b) calls are first replaced by their numeric results, working from the
 * inside out. The remaining expression is then rewritten as XPath syntax and evaluated by the
 * XPath engine.
 */
using System;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using System.IO;
using UnityEngine;

public class EquationParser
{
	public static float parseMathString(string mathString)
	{
		try{
			mathString = ReplaceLogic(mathString, "Max");
			mathString = ReplaceLogic(mathString, "Random");
			mathString = ReplaceLogic(mathString, "Min");

			// Puts spaces around +, - and *, and rewrites / and % as XPath's div and mod
			// operators. For example, "2*3/4" becomes "number(2 * 3 div 4)", which evaluates to
			// 1.5.
			string result = String.Format("number({0})", new Regex(@"([\+\-\*])").Replace(mathString, " $1 ").Replace("/", " div ").Replace("%", " mod "));
			// The expression is evaluated against a one-element dummy document, because only its
			// arithmetic matters. Syntax errors throw and fall into the catch below.
			double value = (double)new XPathDocument(new StringReader("<r/>")).CreateNavigator().Evaluate(result);
			return (float)value;
		}catch{
			return 0.0f;
		}
	}

	/// <summary>
	/// Repeatedly finds the first "operation(" and locates its closing parenthesis. It then expands
	/// nested calls inside the arguments, evaluates both comma-separated arguments through
	/// parseMathString, and splices the numeric result back in place of the whole call.
	/// </summary>
	private static string ReplaceLogic(string source, string operation)
	{
		string mathOperation = operation + "(";
		string result = string.Copy(source);
		
		while(result.IndexOf(mathOperation) != -1)
		{
			int startPos = result.IndexOf(mathOperation) + mathOperation.Length;
			int finishPos = result.IndexOf(')', startPos) - 1;
			int length = finishPos - startPos + 1;
			int i = 0;
			string parseLine = result.Substring(startPos, length);
			// Extends the capture past one more ')' for each '(' inside it. For "Max(Min(1,2),3)",
			// the first capture is "Min(1,2"; one '(' moves the capture to "Min(1,2),3".
			while(parseLine.Split ('(').Length-1 > i){
				i++;
				finishPos = result.IndexOf(')',finishPos + 2) - 1;
				length = finishPos - startPos + 1;
				parseLine =result.Substring(startPos, length);
			}
			
			// Nested calls must be reduced before the split on ',', otherwise their inner commas
			// would break the argument list. In the example above, this step turns the capture
			// into "1,3".
			parseLine = ReplaceLogic(parseLine, "Random");
			parseLine = ReplaceLogic(parseLine, "Max");
			parseLine = ReplaceLogic(parseLine, "Min");
			
			string[] parseLines = parseLine.Split(',');
			
			float parsedResult = 0;
			if(operation == "Max")
			{
				parsedResult = Mathf.Max(EquationParser.parseMathString(parseLines[0]), EquationParser.parseMathString(parseLines[1]));
			}
			else if(operation == "Min")
			{
				parsedResult = Mathf.Min(EquationParser.parseMathString(parseLines[0]), EquationParser.parseMathString(parseLines[1]));
			}
			else if(operation == "Random")
			{
				parsedResult = UnityEngine.Random.Range(EquationParser.parseMathString(parseLines[0]), EquationParser.parseMathString(parseLines[1]));
			}
			// The result is formatted with the invariant culture, so it always uses '.' as the
			// decimal point, which the XPath number parser requires.
			result = result.Substring(0, startPos - mathOperation.Length) + parsedResult.ToString(System.Globalization.CultureInfo.InvariantCulture) + result.Substring(finishPos + 2, result.Length - finishPos -2);
		}
		return result;
	}
}
