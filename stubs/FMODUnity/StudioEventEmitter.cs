// Stand-in for the FMOD plug-in's FMODUnity.StudioEventEmitter (headless: nothing is heard, the event's state is kept).
using System.Collections.Generic;
using UnityEngine;

namespace FMODUnity
{
	public class StudioEventEmitter : MonoBehaviour
	{
		// The event's path, e.g. "event:/Radio/radio_01".
		public string Event = "";

		internal string m_LookedUp;
		internal bool m_Playing;
		internal int m_TimelinePosition;
		internal float m_Volume = 1f;
		internal readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();

		public void Lookup() { m_LookedUp = Event; }

		// Starts the event anew from the top of its timeline.
		public void Play()
		{
			if (m_LookedUp == null) Lookup();
			m_Playing = true;
			m_TimelinePosition = 0;
		}

		public void Stop() { m_Playing = false; }
		public bool IsPlaying() { return m_Playing; }
		public void SetParameter(string name, float value) { m_Parameters[name] = value; }
		public void SetTimelinePosition(int position) { m_TimelinePosition = position; }
		public void SetVolume(float volume) { m_Volume = volume; }
	}
}
