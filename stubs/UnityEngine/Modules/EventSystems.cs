// Stand-in for UnityEngine.EventSystems: UIBehaviour, the EventSystem (current = the first enabled one)
// and the pointer-down handler interface with its event data. There is no pointer raycasting: whether
// the pointer is over UI is what the host says through EventSystem.PointerOverUI.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        /// <summary>Stand-in setting for the host: what IsPointerOverGameObject answers (false by default).</summary>
        public static bool PointerOverUI { get; set; }

        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
            set
            {
                if (value == null) return;
                s_Systems.Remove(value);
                s_Systems.Insert(0, value);
            }
        }

        protected void OnEnable() { if (!s_Systems.Contains(this)) s_Systems.Add(this); }
        protected void OnDisable() => s_Systems.Remove(this);

        public bool IsPointerOverGameObject(int pointerId) => PointerOverUI;

        internal static void Reset()
        {
            s_Systems.Clear();
            PointerOverUI = false;
        }
    }

    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler
    {
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}
