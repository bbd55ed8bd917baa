using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace lemon
{
	/// <summary>
	/// Text formatting helpers.
	/// </summary>
	public static class StringUtils
	{
		/// <summary>
		/// Seconds as minutes:seconds.hundredths, e.g. 75.5 gives "01:15.50".
		/// </summary>
		public static void SecondsToStopwatchResult(float seconds, StringBuilder output)
		{
			int hundredths = Mathf.Max(0, Mathf.FloorToInt(seconds * 100f));
			int minutes = hundredths / 6000;
			int secs = (hundredths / 100) % 60;
			int cents = hundredths % 100;
			output.Append(minutes.ToString("00")).Append(':').Append(secs.ToString("00")).Append('.').Append(cents.ToString("00"));
		}

		public static void SecondsToStopwatchResult(float seconds, out string result)
		{
			StringBuilder sb = new StringBuilder(8);
			SecondsToStopwatchResult(seconds, sb);
			result = sb.ToString();
		}

		/// <summary>
		/// "NotFoundText" gives "Not Found Text".
		/// </summary>
		public static string CamelToText(string camel)
		{
			StringBuilder sb = new StringBuilder(camel.Length + 8);
			for (int i = 0; i < camel.Length; ++i)
			{
				if (i > 0 && char.IsUpper(camel[i]) && !char.IsUpper(camel[i - 1]))
					sb.Append(' ');
				sb.Append(camel[i]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Puts the text in the text mesh with line breaks between words so no line is wider than
		/// maxWidth in world units, measured on the mesh's renderer. With richText, markup tags
		/// take no width.
		/// </summary>
		public static void WordWrapTextMesh(TextMesh textMesh, string text, float maxWidth, bool richText, out int numLines)
		{
			Renderer renderer = textMesh.GetComponent<Renderer>();
			string[] words = text.Split(' ');
			StringBuilder result = new StringBuilder(text.Length + 8);
			string line = string.Empty;
			numLines = 1;
			for (int i = 0; i < words.Length; ++i)
			{
				string candidate = line.Length == 0 ? words[i] : line + " " + words[i];
				if (line.Length > 0 && renderer != null && Measure(textMesh, renderer, candidate, richText) > maxWidth)
				{
					result.Append(line).Append('\n');
					++numLines;
					line = words[i];
				}
				else
				{
					line = candidate;
				}
			}
			result.Append(line);
			textMesh.text = result.ToString();
		}

		private static float Measure(TextMesh textMesh, Renderer renderer, string line, bool richText)
		{
			textMesh.text = richText ? Regex.Replace(line, "<[^>]*>", string.Empty) : line;
			return renderer.bounds.size.x;
		}
	}
}
