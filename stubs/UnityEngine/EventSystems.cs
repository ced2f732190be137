// Stand-in for UnityEngine.EventSystems: EventSystem.current, RaycastAll against the active UI graphics with a
// raycast target under the point (topmost first), ExecuteEvents calling the handler interfaces, and the input
// module's part: pointer enter, exit, down, up, click and drags from the mouse, once per frame.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

	public class UIBehaviour : MonoBehaviour { }

	public abstract class AbstractEventData { }

	public class BaseEventData : AbstractEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		/// <summary>
		/// Nothing here sends submit events; Unity's standalone input module sends them when the
		/// submit button is pressed.
		/// </summary>
		public static EventFunction<ISubmitHandler> submitHandler { get { return (h, d) => h.OnSubmit(d); } }
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, d) => h.OnPointerClick((PointerEventData)d); } }
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return (h, d) => h.OnPointerDown((PointerEventData)d); } }
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return (h, d) => h.OnPointerUp((PointerEventData)d); } }
		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get { return (h, d) => h.OnPointerEnter((PointerEventData)d); } }
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get { return (h, d) => h.OnPointerExit((PointerEventData)d); } }
		public static EventFunction<IBeginDragHandler> beginDragHandler { get { return (h, d) => h.OnBeginDrag((PointerEventData)d); } }
		public static EventFunction<IDragHandler> dragHandler { get { return (h, d) => h.OnDrag((PointerEventData)d); } }
		public static EventFunction<IEndDragHandler> endDragHandler { get { return (h, d) => h.OnEndDrag((PointerEventData)d); } }

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null) return false;
			T[] handlers = target.GetComponents<T>();
			foreach (T h in handlers)
				if (!(h is Behaviour b) || b.isActiveAndEnabled) functor(h, eventData);
			return handlers.Length > 0;
		}

		/// <summary>The object itself or its nearest parent that handles T.</summary>
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
				if (t.gameObject.GetComponents<T>().Length > 0) return t.gameObject;
			return null;
		}
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		GameObject hovered, pressed, dragged;
		bool dragging;
		Vector2 lastPosition, pressPosition;

		void OnEnable() { current = this; }
		void OnDisable() { if (current == this) current = null; }
		void Update() { processPointer(); }

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			List<GameObject> hits = new List<GameObject>();
			foreach (Canvas canvas in Object.FindObjectsOfType(typeof(Canvas)))
				if (canvas.transform.parent == null || canvas.transform.parent.GetComponentInParent<Canvas>() == null)
					collect(canvas.transform, eventData.position, hits);
			// Graphics are gathered canvas by canvas in hierarchy order and then reversed, so the
			// last drawn comes first; Unity's raycasters also sort by canvas sorting order and
			// depth, which is not looked at here.
			hits.Reverse();
			foreach (GameObject go in hits) raycastResults.Add(new RaycastResult { gameObject = go });
		}

		static void collect(Transform t, Vector2 point, List<GameObject> hits)
		{
			if (!t.gameObject.activeInHierarchy) return;
			CanvasGroup group = t.GetComponent<CanvasGroup>();
			if (group != null && !group.blocksRaycasts) return;
			Graphic g = t.GetComponent<Graphic>();
			if (g != null && g.raycastTarget && g.isActiveAndEnabled && t is RectTransform rt && rt.screenRect().Contains(point)) hits.Add(t.gameObject);
			foreach (Transform child in t.children.ToArray()) collect(child, point, hits);
		}

		void processPointer()
		{
			Vector2 position = Input.mousePosition;
			PointerEventData data = new PointerEventData(this) { position = position, delta = position - lastPosition };
			lastPosition = position;
			List<RaycastResult> results = new List<RaycastResult>();
			RaycastAll(data, results);
			GameObject top = results.Count > 0 ? results[0].gameObject : null;
			if (top != hovered)
			{
				ExecuteEvents.Execute(ExecuteEvents.GetEventHandler<IPointerExitHandler>(hovered), data, ExecuteEvents.pointerExitHandler);
				hovered = top;
				// Exit and enter reach only the nearest handler of the old and the new object,
				// while Unity sends them to every parent up to the ancestor the two share.
				ExecuteEvents.Execute(ExecuteEvents.GetEventHandler<IPointerEnterHandler>(hovered), data, ExecuteEvents.pointerEnterHandler);
			}
			if (Input.GetMouseButtonDown(0))
			{
				pressPosition = position;
				GameObject down = ExecuteEvents.GetEventHandler<IPointerDownHandler>(top);
				ExecuteEvents.Execute(down, data, ExecuteEvents.pointerDownHandler);
				pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(top) ?? down;
				dragged = ExecuteEvents.GetEventHandler<IDragHandler>(top);
				dragging = false;
			}
			else if (Input.GetMouseButton(0) && dragged != null)
			{
				if (!dragging && (position - pressPosition).sqrMagnitude > 100f)
				{
					dragging = true;
					ExecuteEvents.Execute(ExecuteEvents.GetEventHandler<IBeginDragHandler>(dragged), data, ExecuteEvents.beginDragHandler);
				}
				if (dragging) ExecuteEvents.Execute(dragged, data, ExecuteEvents.dragHandler);
			}
			if (Input.GetMouseButtonUp(0))
			{
				ExecuteEvents.Execute(ExecuteEvents.GetEventHandler<IPointerUpHandler>(pressed), data, ExecuteEvents.pointerUpHandler);
				if (pressed != null && pressed == ExecuteEvents.GetEventHandler<IPointerClickHandler>(top))
					ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerClickHandler);
				if (dragging) ExecuteEvents.Execute(ExecuteEvents.GetEventHandler<IEndDragHandler>(dragged), data, ExecuteEvents.endDragHandler);
				pressed = dragged = null;
				dragging = false;
			}
		}
	}
}
