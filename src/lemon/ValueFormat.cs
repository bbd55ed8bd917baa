namespace lemon
{
	/// <summary>
	/// Turns a value into the text shown for it.
	/// </summary>
	public static class ValueFormat
	{
		public enum Mode { Number, Integer, TimeDHMS }

		/// <summary>
		/// TimeDHMS reads the value as seconds, e.g. 93784 gives "1d 2h 3m 4s"; leading zero
		/// units are left out.
		/// </summary>
		public static string Format(float value, Mode mode)
		{
			switch (mode)
			{
				case Mode.Integer:
					return ((long)System.Math.Round(value)).ToString();
				case Mode.TimeDHMS:
					long seconds = (long)value;
					long days = seconds / 86400, hours = seconds / 3600 % 24, minutes = seconds / 60 % 60;
					string text = "";
					if (days > 0) text += days + "d ";
					if (days > 0 || hours > 0) text += hours + "h ";
					if (days > 0 || hours > 0 || minutes > 0) text += minutes + "m ";
					return text + seconds % 60 + "s";
				default:
					return value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
			}
		}
	}
}
