// Stand-in for the engine's UnityEngine.EventSystems.EventSystem, UIBehaviour and input modules: selection and event delivery.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public abstract class BaseInputModule : UIBehaviour
	{
		protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }
		public abstract void Process();
	}

	public class StandaloneInputModule : BaseInputModule
	{
		// The start program delivers input through EventSystem's static methods, so this module reads nothing itself.
		public override void Process() { }
	}

	// Delivery API for the start program (each returns false and delivers nothing when there is no target, or it is inactive):
	//   EventSystem.Click(GameObject target)              a tap at the centre of target's rect on screen
	//   EventSystem.Click(GameObject target, Vector2 pos) a tap at screen position pos on target; both: pointer down to the
	//       first handler from target upwards (a Selectable there is selected, a changed selection is cleared first),
	//       pointer up to the pressed object, click to it when it is also the first click handler from target upwards;
	//       refused when a CanvasGroup above target blocks no raycasts (the engine's raycast would miss it)
	//   EventSystem.Submit(GameObject target = null)      submit to target (null: the current selection)
	//   EventSystem.Cancel(GameObject target = null)      cancel to target (null: the current selection)
	//   EventSystem.Move(MoveDirection dir)               move to the current selection
	//   EventSystem.Drag(GameObject target, Vector2 pos)  a drag from target to screen position pos: drag to the first
	//       drag handler from target upwards (refused as Click is)
	//   EventSystem.Select(GameObject target)             select target (null clears): deselect to the old, select to the new
	// Handlers are all active and enabled components of the object that implement the interface. Button and Toggle act only
	// when active and interactable (their own interactable and every CanvasGroup above them); an exception in a handler
	// is reported and delivery goes on, as in the engine.
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_Systems = new List<EventSystem>();
		GameObject m_CurrentSelected;
		bool m_SelectionGuard;

		public static EventSystem current
		{
			get { s_Systems.RemoveAll(s => !s || !s.isActiveAndEnabled); return s_Systems.Count > 0 ? s_Systems[0] : null; }
		}

		public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
		public bool alreadySelecting { get { return m_SelectionGuard; } }

		void OnEnable() { s_Systems.Remove(this); s_Systems.Add(this); }
		void OnDisable() { s_Systems.Remove(this); }
		void Update()
		{
			if (current != this) return;
			var module = GetComponents<BaseInputModule>().FirstOrDefault(m => m.isActiveAndEnabled);
			if (module != null) module.Process();
		}

		public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
				return;
			}
			m_SelectionGuard = true;
			if (selected != m_CurrentSelected)
			{
				Execute<IDeselectHandler>(m_CurrentSelected, h => h.OnDeselect(pointer));
				m_CurrentSelected = selected;
				Execute<ISelectHandler>(m_CurrentSelected, h => h.OnSelect(pointer));
			}
			m_SelectionGuard = false;
		}

		internal static List<T> Handlers<T>(GameObject go) where T : class
		{
			var list = new List<T>();
			if (go == null || !go.activeInHierarchy) return list;
			foreach (var c in go.GetComponents<Component>())
				if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(h);
			return list;
		}

		internal static bool Execute<T>(GameObject go, Action<T> call) where T : class
		{
			var list = Handlers<T>(go);
			foreach (var h in list)
			{
				try { call(h); }
				catch (Exception e) { Engine.Report(e); }
			}
			return list.Count > 0;
		}

		// The first object from go upwards with a handler of T.
		internal static GameObject HandlerUp<T>(GameObject go) where T : class
		{
			for (var t = go == null ? null : go.transform; t != null; t = t.parent)
				if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
			return null;
		}

		static Vector2 CentreOnScreen(GameObject target)
		{
			if (!(target.transform is RectTransform rt)) return new Vector2(target.transform.position.x, target.transform.position.y);
			Rect r = rt.rect;
			Vector3 p = rt.TransformPoint(new Vector3(r.x + r.width * 0.5f, r.y + r.height * 0.5f, 0f));
			return new Vector2(p.x, p.y);
		}

		public static bool Click(GameObject target) { return target != null && Click(target, CentreOnScreen(target)); }
		public static bool Click(GameObject target, Vector2 screenPosition)
		{
			if (target == null || !target.activeInHierarchy || !CanvasGroup.Allow(target.transform, g => g.blocksRaycasts)) return false;
			var system = current;
			var data = new PointerEventData(system) { position = screenPosition, button = PointerEventData.InputButton.Left };
			if (system != null && HandlerUp<ISelectHandler>(target) != system.m_CurrentSelected) system.SetSelectedGameObject(null, data);
			var pressed = HandlerUp<IPointerDownHandler>(target);
			Execute<IPointerDownHandler>(pressed, h => h.OnPointerDown(data));
			if (pressed == null) pressed = HandlerUp<IPointerClickHandler>(target);
			data.pointerPress = pressed;
			Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
			if (pressed != null && pressed == HandlerUp<IPointerClickHandler>(target)) Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
			return true;
		}

		public static bool Drag(GameObject target, Vector2 screenPosition)
		{
			if (target == null || !target.activeInHierarchy || !CanvasGroup.Allow(target.transform, g => g.blocksRaycasts)) return false;
			var data = new PointerEventData(current) { position = screenPosition, button = PointerEventData.InputButton.Left };
			Execute<IDragHandler>(HandlerUp<IDragHandler>(target), h => h.OnDrag(data));
			return true;
		}

		static GameObject Target(GameObject target)
		{
			if (target == null && current != null) target = current.m_CurrentSelected;
			return target != null && target.activeInHierarchy ? target : null;
		}

		public static bool Submit(GameObject target = null)
		{
			target = Target(target);
			if (target == null) return false;
			var data = new BaseEventData(current);
			Execute<ISubmitHandler>(target, h => h.OnSubmit(data));
			return true;
		}

		public static bool Cancel(GameObject target = null)
		{
			target = Target(target);
			if (target == null) return false;
			var data = new BaseEventData(current);
			Execute<ICancelHandler>(target, h => h.OnCancel(data));
			return true;
		}

		public static bool Move(MoveDirection dir)
		{
			var target = Target(null);
			if (target == null) return false;
			var data = new AxisEventData(current) { moveDir = dir };
			Execute<IMoveHandler>(target, h => h.OnMove(data));
			return true;
		}

		public static bool Select(GameObject target)
		{
			var system = current;
			if (system == null || target != null && !target.activeInHierarchy) return false;
			system.SetSelectedGameObject(target);
			return true;
		}
	}
}
