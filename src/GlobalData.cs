using System;

public static class GlobalData
{
	/// <summary>
	/// The world map popup that ends its turn with AreaManager.StepEnd((int)step). The other
	/// callers pass 0, and PanelPopupReady 9.
	/// </summary>
	public enum NewStepDefine
	{
		NONE = 0,
		READY = 9,
		BILLION_SELECTOR,
	}

	public static string GetMoneyString(int money)
	{
		return string.Format("{0:#,0}", money);
	}

	/// <summary>
	/// Puts the time left into format's {0}: as hh:mm:ss when is_clock, otherwise in its largest
	/// unit ("2d", "5h", "12m", "40s"). Callers pass is_short as !is_clock, so it is not read.
	/// </summary>
	public static string GetLeftTime(string format, TimeSpan time, bool is_clock, bool is_short)
	{
		if (time.Ticks < 0)
			time = TimeSpan.Zero;

		string text;
		if (is_clock)
			text = string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
		else if (time.Days > 0)
			text = time.Days + "d";
		else if (time.Hours > 0)
			text = time.Hours + "h";
		else if (time.Minutes > 0)
			text = time.Minutes + "m";
		else
			text = time.Seconds + "s";

		return string.Format(format, text);
	}
}
