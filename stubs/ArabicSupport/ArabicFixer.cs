// Stand-in for ArabicSupport's ArabicFixer: turns Arabic letters into their joined presentation forms
// (isolated, initial, medial, final; lam-alef ligatures) and reverses each line for left-to-right display,
// keeping runs of Latin letters and digits in their reading order. Other characters are left as they are.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
	public static class ArabicFixer
	{
		// Presentation forms per letter of U+0621..U+063A and U+0641..U+064A, in Unicode order from U+FE80:
		// 1 = isolated only (no joining), 2 = isolated and final (joins the previous letter only),
		// 4 = isolated, final, initial, medial (joins both sides).
		const string k_formCounts = "122224242444442222444444444444444224";
		static readonly Dictionary<char, int> s_firstForm = new Dictionary<char, int>();
		static readonly Dictionary<char, int> s_formCount = new Dictionary<char, int>();

		static ArabicFixer()
		{
			int form = 0xFE80;
			for (int i = 0; i < k_formCounts.Length; i++)
			{
				char letter = (char)(i < 26 ? 0x0621 + i : 0x0641 + i - 26);
				s_firstForm[letter] = form;
				s_formCount[letter] = k_formCounts[i] - '0';
				form += s_formCount[letter];
			}
		}

		public static string Fix(string str)
		{
			if (string.IsNullOrEmpty(str)) return str;
			string[] lines = str.Split('\n');
			for (int i = 0; i < lines.Length; i++)
				lines[i] = Reverse(Shape(lines[i]));
			return string.Join("\n", lines);
		}

		// Harakat and other marks sit on a letter and do not break the joining.
		static bool IsTransparent(char c) { return (c >= 0x064B && c <= 0x065F) || c == 0x0670; }
		static int Forms(char c) { int n; return s_formCount.TryGetValue(c, out n) ? n : c == 0x0640 ? 4 : 0; }
		static bool JoinsNext(char c) { return Forms(c) == 4; }
		static bool JoinsPrevious(char c) { return Forms(c) >= 2; }

		static char Neighbour(string s, int i, int step)
		{
			for (i += step; i >= 0 && i < s.Length; i += step)
				if (!IsTransparent(s[i])) return s[i];
			return '\0';
		}

		static string Shape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (!s_firstForm.ContainsKey(c))
				{
					sb.Append(c);
					continue;
				}
				bool joinsPrevious = JoinsPrevious(c) && JoinsNext(Neighbour(s, i, -1));
				int alef = -1;
				if (c == 0x0644)
				{
					int j = i + 1;
					while (j < s.Length && IsTransparent(s[j])) j++;
					if (j < s.Length) alef = "\u0622\u0623\u0625\u0627".IndexOf(s[j]);
					if (alef >= 0)
					{
						// Lam and the alef after it become one ligature that joins only the previous letter.
						sb.Append((char)(0xFEF5 + alef * 2 + (joinsPrevious ? 1 : 0)));
						sb.Append(s, i + 1, j - i - 1);
						i = j;
						continue;
					}
				}
				bool joinsNext = JoinsNext(c) && JoinsPrevious(Neighbour(s, i, 1));
				int offset = joinsPrevious ? (joinsNext ? 3 : 1) : (joinsNext ? 2 : 0);
				sb.Append((char)(s_firstForm[c] + offset));
			}
			return sb.ToString();
		}

		static bool IsLeftToRight(char c)
		{
			bool arabic = (c >= 0x0600 && c <= 0x06FF) || (c >= 0xFB50 && c <= 0xFDFF) || (c >= 0xFE70 && c <= 0xFEFF);
			bool arabicDigit = (c >= 0x0660 && c <= 0x0669) || (c >= 0x06F0 && c <= 0x06F9);
			return char.IsLetterOrDigit(c) && (!arabic || arabicDigit);
		}

		static bool IsArabicLetter(char c) { return !IsLeftToRight(c) && char.IsLetter(c); }

		// The line read right to left: every character reversed except left-to-right runs, which keep their order
		// (from one Latin letter or digit to the last one before the next Arabic letter).
		static string Reverse(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			int i = s.Length - 1;
			while (i >= 0)
			{
				if (!IsLeftToRight(s[i]))
				{
					int mirror = "()[]{}".IndexOf(s[i]);
					sb.Append(mirror >= 0 ? ")(][}{"[mirror] : s[i]);
					i--;
					continue;
				}
				int start = i;
				for (int k = i - 1; k >= 0 && !IsArabicLetter(s[k]); k--)
					if (IsLeftToRight(s[k])) start = k;
				sb.Append(s, start, i - start + 1);
				i = start - 1;
			}
			return sb.ToString();
		}
	}
}
