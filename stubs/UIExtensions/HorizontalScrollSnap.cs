// Stand-in for the UI extensions' UnityEngine.UI.Extensions.HorizontalScrollSnap: pages under a content object, one shown at a time.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
	public class HorizontalScrollSnap : MonoBehaviour
	{
		[Serializable]
		public class SelectionPageChangedEventHandler : UnityEvent<int> { }

		// The object whose children are the pages (this object when not set).
		public Transform _screensContainer;
		public int StartingScreen;
		public SelectionPageChangedEventHandler OnSelectionPageChangedEvent = new SelectionPageChangedEventHandler();

		int m_Page;

		Transform Container { get { return _screensContainer != null ? _screensContainer : transform; } }
		public int CurrentPage { get { return m_Page; } }

		void Start() { m_Page = Mathf.Clamp(StartingScreen, 0, Mathf.Max(0, Container.childCount - 1)); }

		// Parents the page under the content, after the others.
		public void AddChild(GameObject go) { go.transform.SetParent(Container, false); }

		public void GoToScreen(int screenIndex)
		{
			if (screenIndex < 0 || screenIndex >= Container.childCount || screenIndex == m_Page) return;
			m_Page = screenIndex;
			OnSelectionPageChangedEvent.Invoke(m_Page);
		}

		public void NextScreen() { GoToScreen(m_Page + 1); }
		public void PreviousScreen() { GoToScreen(m_Page - 1); }
	}
}
