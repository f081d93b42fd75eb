/*
 * Ruler settings for the timeline: a frame rate and an optional formatter that labels times and
 * suggests tick spacing.
 */
using System;

namespace Sony.RaldaVo.TextGen.WidgetLibrary.TimelineEditor
{
	public interface TimecodeFormatter
	{
		string Convert (double time, RulerFormat format, bool truncateDecimal);
		double Convert (string timecode, RulerFormat format);
		/// <summary>
		/// Gives the major spacing in seconds, the number of minor ticks per major, a frame quantum
		/// and whether to drop decimals from labels.
		/// </summary>
		void GetRecommendedRulerSpacing (RulerFormat format, double minimumTime, double timeToPixelScaler, out double major, out UInt32 minorTicks, out double fpsQuantize, out bool truncateDecimal);
	}

	public class RulerFormat
	{
		public double FrameRate;
		/// <summary>
		/// With no formatter, the editor draws ticks at its default spacing without labels.
		/// </summary>
		public TimecodeFormatter Formatter;

		public RulerFormat ()
		{
		}

		public RulerFormat (int format, uint sampleRate, double frameRate, double tempo, short beatValue, short beatsPerMeasure, int ticksPerBeat)
		{
			// The frame rate is what the editor snaps times to.
			FrameRate=frameRate;
		}
	}
}
