using System;

namespace BrameVan.Portable.GridAPI
{
	/// <summary>
	/// Enum for the available historical data period
	/// </summary>
	public enum HistoricalDataPeriod
	{
		/// <summary>
		/// Individual ticks, with no aggregation.
		/// </summary>
		TICK,
		MIN,
		MIN5,
		MIN15,
		MIN30,
		HOUR,
		HOUR4,
		DAY,
		WEEK,
		MONTH,
		YEAR,
		// A ten-minute period the historic chart groups by minute; the chart view offers none.
		MIN10,
		// Other names the upper parts use for the members above.
		Tick = TICK,
		OneMinute = MIN,
		FiveMinutes = MIN5,
		FifteenMinutes = MIN15,
		OneHour = HOUR,
		FourHours = HOUR4,
		OneDay = DAY,
		OneWeek = WEEK,
		MIN1 = MIN,
		HOUR1 = HOUR,
		WEEK1 = WEEK,
		MON1 = MONTH
	}
}
