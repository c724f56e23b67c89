// Stand-in for the FMOD plug-in's FMODUnity.StudioEventEmitter (headless: nothing is heard, the event's state is kept).
using System.Collections.Generic;
using UnityEngine;

namespace FMODUnity
{
	public class StudioEventEmitter : MonoBehaviour
	{
		// The event's path, e.g. "event:/Radio/radio_01".
		public string Event = "";

		// Event lengths in seconds by path, as the sound banks would give them; the start program fills it. An event
		// with no length plays until it is stopped.
		public static readonly Dictionary<string, float> Lengths = new Dictionary<string, float>();

		internal string m_LookedUp;
		internal bool m_Playing;
		internal int m_TimelinePosition;
		// Game time at which the timeline stood at m_TimelinePosition.
		internal float m_PositionSetAt;
		internal float m_Volume = 1f;
		internal readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();

		public void Lookup() { m_LookedUp = Event; }

		// Starts the event anew from the top of its timeline.
		public void Play()
		{
			if (m_LookedUp == null) Lookup();
			m_Playing = true;
			SetTimelinePosition(0);
		}

		public void Stop() { m_Playing = false; }

		// The timeline runs on game time; the event ends once it passes the event's length.
		public bool IsPlaying()
		{
			float length;
			if (m_Playing && Lengths.TryGetValue(m_LookedUp, out length) && m_TimelinePosition + (Time.time - m_PositionSetAt) * 1000f > length * 1000f)
				m_Playing = false;
			return m_Playing;
		}

		public void SetParameter(string name, float value) { m_Parameters[name] = value; }
		public void SetTimelinePosition(int position) { m_TimelinePosition = position; m_PositionSetAt = Time.time; }
		public void SetVolume(float volume) { m_Volume = volume; }
	}
}
